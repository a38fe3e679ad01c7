/*
 * Keeps the activation state in a field and mirrors each assignment into the Animator's
 * IsActivated bool through a cached hash.
 */
using UnityEngine;

public class MapListTitle : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;

    private static int IsActivatedHash = Animator.StringToHash("IsActivated");

    public bool IsActivated
    {
        get
        {
            return isActivated;
        }
        set
        {
            isActivated = value;
            Animator.SetBool(IsActivatedHash, value);
        }
    }

    private bool isActivated;
}
