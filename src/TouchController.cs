/*
 * Turns single-finger touch gestures into input on the touch-tagged Rewired custom controller of
 * player 0, pushed on each Rewired input source update. One finger is tracked at a time, from its
 * Began phase until it ends or is canceled. While it moves, a frame delta longer than
 * SwipeMinDistance sets a unit swipe on the dominant axis; on release, total travel under that
 * distance is a tap, otherwise the dominant axis of the whole swipe gives the direction. Values
 * start at zero on every update, so a gesture lasts one update.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
    private enum ControllerIds
    {
        Horizontal,
        Vertical,
        Tap,
    }

    Rewired.CustomController controller;
    int? previousTouch;
    Vector2 startTouchPos;

    [SerializeField] float SwipeMinDistance = 10;

    private void Start()
    {
        controller = Rewired.ReInput.players.GetPlayer(0).controllers.GetControllerWithTag<Rewired.CustomController> ("touch");
        Rewired.ReInput.InputSourceUpdateEvent += RewiredInputSourceUpdateEvent;
    }

    void RewiredInputSourceUpdateEvent()
    {
        if (controller == null) {
            Debug.LogError("Controller is null");
            return;
        }
        float horizontal = 0;
        float vertical = 0;
        bool tap = false;

        foreach (var t in GetTouches())
        {
            if (previousTouch != null)
            {
                if (t.fingerId == previousTouch.Value)
                {
                    if (t.phase == TouchPhase.Ended)
                    {
                        var moveDistance = t.position - startTouchPos;
                        // Example with minimum 10: start (100,100), end (130,110) travels about
                        // 31.6 with |30| > |10|, so horizontal = 1; ending at (103,104) travels 5
                        // and is a tap.
                        if (moveDistance == Vector2.zero || moveDistance.magnitude < SwipeMinDistance)
                        {
                            // click
                            tap = true;
                        }
                        else if (Mathf.Abs(moveDistance.x) > Mathf.Abs(moveDistance.y))
                        {
                            horizontal = moveDistance.x > 0 ? 1 : -1;
                        }
                        else
                        {
                            vertical = moveDistance.y > 0 ? 1 : -1;
                        }
                        previousTouch = null;
                    }
                    else if (t.phase == TouchPhase.Canceled)
                    {
                        previousTouch = null;
                    }
                    else if (t.phase == TouchPhase.Moved)
                    {
                        var delta = t.deltaPosition;
                        if (delta.magnitude > SwipeMinDistance)
                        {
                            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                            {
                                horizontal = delta.x > 0 ? 1 : -1;
                            }
                            else
                            {
                                vertical = delta.y > 0 ? 1 : -1;
                            }
                        }
                    }
                }
            }
            else
            {
                // A new finger is picked up only while no touch is tracked; other fingers are
                // ignored meanwhile.
                if (t.phase == TouchPhase.Began)
                {
                    previousTouch = t.fingerId;
                    startTouchPos = t.position;
                }
            }
        }

        controller.SetAxisValueById(0, horizontal);
        controller.SetAxisValueById(1, vertical);
        controller.SetButtonValueById(2, tap);
    }

    private Touch[] GetTouches()
    {
        return Input.touches;
    }
}
