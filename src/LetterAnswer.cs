/*
 * Answer item for the letter scene that sets its label, uses the regular font when one is
 * available, plays a dissolve and mirrors IsChosen into its Animator. In LateUpdate it writes
 * BlurAmount as outline softness on its own copy of the font material and lowers the text alpha to
 * match.
 */
using TMPro;
using UnityEngine;

public class LetterAnswer : UIListItem
{
    [SerializeField] private Animator Animator;
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField, Range(0f, 1f)] private float BlurAmount;
    [SerializeField] private TextDissolveAnimation DissolveAnimation;

    private bool isChosen;

    private Material textMaterial;
    private Color textColor;
    private float lastBlurAmount = -1f;

    private static int BlurShaderId = -1;

    public bool IsChosen
    {
        get { return isChosen; }
        set
        {
            isChosen = value;

            // An inactive object keeps isChosen but its Animator parameter is not updated.
            if (gameObject.activeInHierarchy)
            {
                Animator.SetBool("IsChosen", value);
            }
        }
    }

    public void SetText(string text)
    {
        Text.text = text;
    }

    public void Dissolve(float direction)
    {
        // direction scales only the horizontal part: 1 gives (1000, 300) and -1 gives (-1000,
        // 300).
        StartCoroutine(DissolveAnimation.PlayAnimation(new Vector2(direction * 1000f, 300f), 150f, new Vector3(10f, 10f, 45f)));
    }

    private void OnEnable()
    {
        TMP_FontAsset regularFont = LetterToChildren.GetRegularFont();

        if (regularFont != null)
        {
            Text.font = regularFont;
        }
    }

    private void LateUpdate()
    {
        UpdateTextBlur();
    }

    private void OnValidate()
    {
        UpdateTextBlur();
    }

    private void UpdateTextBlur()
    {
        // Work is skipped unless BlurAmount changed; lastBlurAmount starting at -1 forces the
        // first call through.
        if (Text == null || BlurAmount == lastBlurAmount)
        {
            return;
        }

        lastBlurAmount = BlurAmount;

        // The copy keeps softness changes off the shared font material, and a new copy is made if
        // fontMaterial was replaced elsewhere.
        if (textMaterial == null || textMaterial != Text.fontMaterial)
        {
            textMaterial = new Material(Text.fontMaterial);
            Text.fontMaterial = textMaterial;
            textColor = Text.color;
        }

        if (BlurShaderId == -1)
        {
            BlurShaderId = Shader.PropertyToID("_OutlineSoftness");
        }

        textMaterial.SetFloat(BlurShaderId, BlurAmount);

        // Blur 0 keeps full alpha and blur 1 halves it to 0.5.
        textColor.a = 1f - BlurAmount * 0.5f;

        Text.color = textColor;
    }
}
