/*
 * A story panel that reads and writes its sprite on the sibling Image component and passes
 * visibility to the animator's IsVisible flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GangStoryFrame : MonoBehaviour
{
    /// <summary>
    /// Hashed once and shared by all instances, so the setter does not look up the string on each
    /// call.
    /// </summary>
    static int IsVisibleHash = Animator.StringToHash("IsVisible");

    bool isVisible;

    Animator animator;

    public Sprite Image
    {
        get => GetComponent<Image>().sprite;
        set => GetComponent<Image>().sprite = value;
    }

    public bool IsVisible
    {
        get => isVisible;

        set
        {
            isVisible = value;
            animator.SetBool(IsVisibleHash, value);
        }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }
}
