/*
 * Card instance that shows the front sprite named after its DeckCards value and tracks its enter
 * and exit animation state. Initialize must be called first: it sets the sprite, stores the
 * callback and marks the card as entering. OnShowAnimationFinished clears that flag and fires the
 * callback at most once, and OnExitAnimationFinished hides and destroys the object after Exit has
 * triggered an up or down exit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

// Card prefab to show a rendered front sprite on player and cop card lists
public class BlackJackCard : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private LayoutElement Layout;
    [SerializeField]
    private Image Front;

    private Action<BlackJackCard> callback;

    public DeckCards CardType { get; private set; }

    public float Width
    {
        get
        {
            return Layout.preferredWidth;
        }
    }

    public bool IsEntering { get; private set; }
    public bool IsExiting { get; private set; }

    public void Initialize(DeckCards cardType, Action<BlackJackCard> callback)
    {
        this.CardType = cardType;
        this.callback = callback;

        Front.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.BlackJack, cardType.ToString());
        IsEntering = true;
    }

    public void OnShowAnimationFinished()
    {
        IsEntering = false;

        callback?.Invoke(this);
        // Cleared after invoking so a repeated show-finished call cannot report the same card
        // twice.
        callback = null;
    }

    public void Exit(bool up)
    {
        Animator.SetTrigger(up ? "ExitUp" : "ExitDown");
        IsExiting = true;
    }

    public void OnExitAnimationFinished()
    {
        IsExiting = false;
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
