/*
 * Setting IsVisible to a new value activates the object when showing and passes the flag to the
 * animator. Hiding only clears the animator flag.
 */
using UnityEngine;

public class SirenAnimation : MonoBehaviour {

    [SerializeField] Animator Animator;

    private static int IsVisibleHash = Animator.StringToHash("IsVisible");
    
    private bool isVisible;
    public bool IsVisible { get { return isVisible; }  set { if (isVisible != value) { isVisible = value; SetVisibility(); } } }

    void Reset()
    {
        Animator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        // The flag is reset without updating the animator, so the next true always passes through.
        isVisible = false;
    }

    void SetVisibility()
    {
        if (isVisible)
        {
            gameObject.SetActive(true);
        }
        Animator.SetBool(IsVisibleHash, isVisible);
    }
}
