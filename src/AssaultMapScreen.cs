/*
 * Shows the active assault's blueprint as a map, with its title, and runs a one-shot close
 * callback when the window closes. Show needs an active assault, whose blueprint prefab is placed
 * under BlueprintRoot.
 */
using System;
using UnityEngine;
using TMPro;

public class AssaultMapScreen : BaseWindowSingleton<AssaultMapScreen>
{
    [SerializeField] public RectTransform BlueprintRoot;

    [SerializeField] TextMeshProUGUI Title;

    Action closeCallback;
    AssaultBlueprint blueprint;
    string blueprintAssaultId;

    public void Show(Action closeCallback)
    {
        this.closeCallback = closeCallback;

        this.Open();

        var assault = GameManager.State.Assaults.ActiveAssault;

        Title.text = assault.Title;

        // Blueprint is instantiated once per assault id and reused while the id stays the same.
        if (blueprint == null || blueprintAssaultId != assault.Id)
        {
            if (blueprint != null)
            {
                // The previous assault's blueprint is destroyed before a new one takes its place.
                Destroy(blueprint.gameObject);
            }
            blueprint = Instantiate<AssaultBlueprint>(AssaultDatabase.GetBlueprint(assault.Id));
            blueprintAssaultId = assault.Id;
            // Passing false keeps the prefab's local layout instead of its world position when it
            // is parented.
            blueprint.transform.SetParent(BlueprintRoot, false);
        }

        // Initialize runs on every Show, even for a reused blueprint, so the map reflects the
        // assault's current state.
        blueprint.Initialize(assault);
        blueprint.SetToMapBlueprint();
    }

    protected override void OnClose()
    {
        Action tmp = closeCallback;
        closeCallback = null;

        if (tmp != null)
        {
            tmp();
        }
    }

    [ContextMenu("Test")]
    void Test()
    {
        // Editor context-menu entry that opens the screen with no close callback.
        Show(null);
    }
}
