/*
 * Lets the player pick a single cop for an assault wiretap and reports the choice through a
 * callback when the window closes. Show resets the state and opens the window. The send button is
 * enabled only while exactly one resource is held. Send marks the choice before closing, so
 * OnClose passes that employee, or null when the window closed any other way.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class AssaultWiretapDispatchWindow : BaseCopSelectionWindowSingleton<AssaultWiretapDispatchWindow>
{
    [SerializeField]
    GameObject RemoveHint;

    [SerializeField]
    Button SendButton;

    [SerializeField]
    Image LocationImage;


    Action<Employee> callback;
    bool sent;

    public void Show(AssaultEntry assaultEntry, Action<Employee> callback)
    {
        this.callback = callback;
        SendButton.interactable = false;
        LocationImage.sprite = LocationDatabase.GetLocationImage(assaultEntry.Assault.LocationId, false, 1);
        sent = false;
        EnableRemoveHint();
        Open();
    }

    public void Send()
    {
        Animator.SetBool(AnimationHashes.Sent, true);
        sent = true;
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // The callback is cleared before it is called, so it runs at most once per Show.
        var localCallback = callback;
        callback = null;

        if (localCallback != null)
        {
            if (sent)
            {
                localCallback(this.Resources[0] as Employee);
            }
            else
            {
                localCallback(null);
            }
        }
    }

    void EnableRemoveHint()
    {
        if (RemoveHint != null)
        {
            RemoveHint.SetActive(Resources.Count > 0);
        }
    }

    protected override void OnResourcesChanged()
    {
        SendButton.interactable = Resources.Count == 1;
        EnableRemoveHint();
    }
}
