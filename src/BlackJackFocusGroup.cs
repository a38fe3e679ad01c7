using UnityEngine;

// BlackJack focus group
// Blocks all inputs from the game when user is playing Black Jack because we show a separate window
public class BlackJackFocusGroup : UIFocusGroup
{
    [SerializeField]
    private UIFocusGroup BlackJackWindow;
    [SerializeField]
    private BaseWindow ResultWindow;

    // BlackJack has focus when main window has focus or result window
    public override bool HasFocus
    {
        get
        {
            // Focus is kept while the result window is still closing, so game input stays blocked
            // until it is fully closed.
            return BlackJackWindow.HasFocus
            || ResultWindow.HasFocus
            || (ResultWindow.IsOpen && !ResultWindow.CompletelyClosed);
        }
        // Focus is derived from the two windows, so assignments are ignored.
        set
        { }
    }
}
