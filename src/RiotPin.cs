/*
 * A pin on a map panel for one assignment. It is placed from the assignment's position and
 * animates according to its state. Each frame it shows whether the call is critical. Once officers
 * are sent or the call should be removed, it plays its exit animation and destroys itself a second
 * later.
 */
using UnityEngine;

public class RiotPin : MonoBehaviour
{
    private Assignment call;
    private Animator animator;
    private static int EndingParameter = Animator.StringToHash("Ending");
    private static int ExitParameter = Animator.StringToHash("Exit");

    public void Initialize(Assignment call)
    {
        this.call = call;

        SetPosition(call.Location.Position);
    }

    private bool removing;

    private void SetPosition(Vector3 position)
    {
        // The position is converted to the parent's rect, with the centre at the origin and Y
        // flipped. For example, (2000, 800) gives x 0 and y 0.25. In an 800 by 640 rect, that is
        // the point (0, 160).
        float x = position.x / 4000f - 0.5f;
        float y = 0.5f - position.y / 3200f;
        var rect = transform.parent.GetComponent<RectTransform>().rect;
        float xWidth = x * rect.width;
        float yWidth = y * rect.height;
        GetComponent<RectTransform>().anchoredPosition = new Vector2(xWidth, yWidth);
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
        animator.SetBool(EndingParameter, call.IsCritical);
        RemoveIfNeeded();
    }

    private void RemoveIfNeeded()
    {
        // The flag keeps the exit animation and destroy from running again on later frames.
        if (removing) return;

        if (call.OfficersSent || call.ShouldRemoveCall)
        {
            removing = true;
            GetComponent<Animator>().SetBool(ExitParameter, true);
            Destroy(gameObject, 1f);
        }
    }
}
