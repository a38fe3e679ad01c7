/*
 * An animated panel with a speaker's name and answer. The first Show sets the text and raises both
 * animator flags. While the panel is already visible, ShowNewText hides only the text, waits 0.3
 * s, swaps it in and shows it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class GangInterrogationAnswerItem : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI Name, Answer;

    Animator animator;
    bool isVisible = false;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Show(string name, string answer)
    {
        if (isVisible)
        {
            StartCoroutine(ShowNewText(name, answer));
        }
        else
        {
            Name.text = name;
            Answer.text = answer;
            animator.SetBool("TextIsVisible", true);
            animator.SetBool("IsVisible", true);
            isVisible = true;
        }
    }

    /// <summary>
    /// Clearing isVisible makes the next Show set the text at once instead of cross-fading it.
    /// </summary>
    public void Hide()
    {
        isVisible = false;
        animator.SetBool("IsVisible", false);
    }

    IEnumerator ShowNewText(string name, string answer)
    {
        animator.SetBool("TextIsVisible", false);

        yield return new WaitForSeconds(0.3f);

        Name.text = name;
        Answer.text = answer;
        animator.SetBool("TextIsVisible", true);
    }
}
