/*
 * Runs a selection window with a fixed set of resource slots that cards are dropped into, and
 * opens the overlay card list alongside it. Awake subscribes to every slot's change event. While
 * the window is completely open, each change rebuilds Resources from the occupied slots in slot
 * order and then calls the OnResourcesChanged hook for subclasses. OnClose hands every slotted
 * card back to the overlay list. The generic subclass keeps one static instance per concrete type,
 * which is either preloaded or created on first access through a WindowLoadable.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseCopSelectionWindow : BaseWindow
{
    [SerializeField]
    protected ResourceSlot[] Slots;

    public List<Resource> Resources { get; private set; }

    /// <summary>
    /// Set before base.Open so it is already valid when OnOpen runs, and cleared at the end of
    /// Close; being static, it is shared by every subclass and tracks only the last opened window.
    /// </summary>
    public static BaseCopSelectionWindow CurrentWindow { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Resources = new List<Resource>();
        for (int index = 0; index < Slots.Length; index++)
        {
            Slots[index].OnCardChanged += OnCardsChanged;
        }
    }


    public override void Open()
    {
        CurrentWindow = this;
        base.Open();
    }

    protected override void OnOpen()
    {
        OverlayCardList.Instance.Open(true);
        OverlayCardList.Instance.ActivateList();
    }

    public override void Close()
    {
        base.Close();
        if (OverlayCardList.Instance != null)
        {
            OverlayCardList.Instance.Close();
        }
        CurrentWindow = null;
    }


    protected override void OnClose()
    {
        PutBackAllCards();
    }

    /// <summary>
    /// Scans slots in array order and puts the card in the first empty slot that accepts it;
    /// returns false when every slot is full or refuses the card, leaving the card with the caller.
    /// </summary>
    public virtual bool AddResource(ResourceCard card)
    {
        for (int index = 0; index < Slots.Length; index++)
        {
            var slot = Slots[index];
            if (slot.Card == null && slot.CanAccept(card))
            {
                slot.PutCard(card);
                return true;
            }
        }
        return false;
    }

    public void PutBackAllCards()
    {
        for (int index = 0; index < Slots.Length; index++)
        {
            var slot = Slots[index];
            if (slot.Card != null)
            {
                // ClearCard empties the slot, and the card it returns goes back to the overlay
                // list along with whether this window is completely open.
                OverlayCardList.Instance.PutBack(slot.ClearCard(), CompletelyOpen);
            }
        }
		// When cleared while still fully open rather than during closing, the overlay list is
		// reactivated through InvokeAction with a 0.5 second delay.
		if(CompletelyOpen)
		{
			this.InvokeAction(OverlayCardList.Instance.ActivateList, 0.5f);
		}
    }

    private void OnCardsChanged()
    {
        // Slot changes made while the window is opening or closing leave Resources and the hook
        // untouched.
        if (!CompletelyOpen)
        {
            return;
        }
        Resources.Clear();
        for (int index = 0; index < Slots.Length; index++)
        {
            if (Slots[index].Card != null)
            {
                Resources.Add(Slots[index].Card.Resource);
            }
        }
        OnResourcesChanged();
    }

    /// <summary>
    /// Empty hook for subclasses; Resources has already been rebuilt when it runs.
    /// </summary>
    protected virtual void OnResourcesChanged()
    {

    }

}


public class BaseCopSelectionWindowSingleton<T> : BaseCopSelectionWindow
    where T : BaseCopSelectionWindowSingleton<T>
{
    private static T instance;
    private static WindowLoadable<T> loadable;

    /// <summary>
    /// Returns the cached instance when there is one; otherwise it takes the instance from the
    /// loadable, creating that loadable first if PreloadWindow never ran, then drops the loadable
    /// reference. Awake also assigns instance.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                if (loadable == null)
                {
                    loadable = new WindowLoadable<T>();
                }
                instance = loadable.Instance;
                loadable = null;
            }
            return instance;
        }
    }

    /// <summary>
    /// True once the instance exists or a pending preload has finished loading.
    /// </summary>
    public static bool IsLoaded
    {
        get
        {
            return instance != null
              || (loadable != null
              && loadable.IsLoaded);
        }
    }

    /// <summary>
    /// Does nothing once an instance exists; otherwise it reuses or creates the loadable and starts
    /// its preload so that a later Instance access picks it up.
    /// </summary>
    public static void PreloadWindow()
    {
        if (instance != null)
        {
            return;
        }
        if (loadable == null)
        {
            loadable = new WindowLoadable<T>();
        }
        loadable.Preload();
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this as T;
    }

    /// <summary>
    /// Clearing the static reference makes the next Instance access load a fresh window; a loadable
    /// still pending is destroyed as well.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        if (loadable != null)
        {
            loadable.Destroy();
        }
    }


}
