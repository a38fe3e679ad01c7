/*
 * Displays a professionalism score together with its pending change. InitializeAnimation stores
 * the starting score and the delta, then fills both texts. PlayAnimation reveals the change label
 * and starts the animator. OnChangeProfessionalism switches the score text to the new total. Awake
 * hides the label and disables the animator, so nothing moves until PlayAnimation runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfessionalismAnimation : MonoBehaviour
{
    [SerializeField] private Animator Animator;
    [SerializeField] private TextMeshProUGUI ProfessionalismText;
    [SerializeField] private TextMeshProUGUI ProfessionalismChangeText;
    [SerializeField] private Color PositiveColor = Color.yellow;
    [SerializeField] private Color NegativeColor = Color.red;

    private int originalProfessionalism;
    private int professionalismChange;

    public void InitializeAnimation(int originalProfessionalism, int professionalismChange)
    {
        this.originalProfessionalism = originalProfessionalism;
        this.professionalismChange = professionalismChange;

        ProfessionalismText.text = originalProfessionalism.ToString();
        SetProfessionalismTexts();
    }

    public void PlayAnimation()
    {
        // With a zero change the label stays hidden from Awake, the animator stays off, and the
        // score keeps showing the original value.
        if (professionalismChange == 0)
            return;

        ProfessionalismChangeText.gameObject.SetActive(true);
        Animator.enabled = true;
        Animator.SetBool("Play", true);
    }

    public void OnChangeProfessionalism()
    {
       ProfessionalismText.text = (originalProfessionalism + professionalismChange).ToString();
    }

    void SetProfessionalismTexts()
    {
        string starsText = string.Empty;

        // Zero takes the else branch, so it shows "0" in NegativeColor. A change of 3 gives "+3"
        // in PositiveColor; a change of -2 gives "-2", where the minus sign comes from ToString.
        if (professionalismChange > 0)
        {
            starsText += "+";
            ProfessionalismChangeText.color = PositiveColor;
        }
        else
        {
            ProfessionalismChangeText.color = NegativeColor;
        }

        starsText += professionalismChange.ToString();

        ProfessionalismChangeText.text = starsText;
        ProfessionalismText.text = originalProfessionalism.ToString();
    }

    void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, which fills the
        // animator from the same object.
        Animator = GetComponent<Animator>();
    }

    private void Awake()
    {
        Animator.enabled = false;
        ProfessionalismChangeText.gameObject.SetActive(false);
    }
}
