/*
 * Represents a single option inside an OptionsList: a TextMeshPro label plus an Animator whose
 * triggers show, hide, or slide the option left and right. Each trigger method does nothing while
 * the object is inactive in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsListItem : MonoBehaviour
{
    [SerializeField]
    public Animator Animator;

    [SerializeField]
    private TMPro.TextMeshProUGUI TextMesh;

    /// <summary>
    /// The hashes are computed once per class. The trigger names must match the parameters in the
    /// animator controller.
    /// </summary>
    private static int HideParam = Animator.StringToHash("Hide");
    private static int ShowParam = Animator.StringToHash("Show");
    private static int GoToLeftParam = Animator.StringToHash("GoToLeft");
    private static int GoToRightParam = Animator.StringToHash("GoToRight");
    private static int ComeFromLeftParam = Animator.StringToHash("ComeFromLeft");
    private static int ComeFromRightParam = Animator.StringToHash("ComeFromRight");

    public string Text
    {
        get
        {
            return TextMesh.text;
        }
        set
        {
            TextMesh.text = value;
        }
    }

    public bool IsInTransition
    {
        get
        {
            // Only layer 0 is checked. OptionsList reads this to block changes while a slide is
            // running.
            return Animator.IsInTransition(0);
        }
    }

    public void GoToLeft()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Animator.SetTrigger(GoToLeftParam);
    }

    public void GoToRight()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Animator.SetTrigger(GoToRightParam);
    }

    public void Show()
    {
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        Animator.SetTrigger(ShowParam);
    }

    public void Hide()
    {
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        Animator.SetTrigger(HideParam);
    }

    public void ComeFromLeft()
    {
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        Animator.SetTrigger(ComeFromLeftParam);
    }

    public void ComeFromRight()
    {
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        Animator.SetTrigger(ComeFromRightParam);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It fills both
    /// references from the same object.
    /// </summary>
    private void Reset()
    {
        Animator = GetComponent<Animator>();
        TextMesh = GetComponent<TMPro.TextMeshProUGUI>();
    }
}
