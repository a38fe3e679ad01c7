using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Read-only map of the active assault's blueprint.
/// </summary>
public class AssaultMapScreen : BaseWindowSingleton<AssaultMapScreen>
{
    [SerializeField] public RectTransform BlueprintRoot;

    [SerializeField] TextMeshProUGUI Title;

    Action closeCallback;
    AssaultBlueprint blueprint;

    public void Show(Action closeCallback)
    {
        this.closeCallback = closeCallback;

        this.Open();

        var assault = GameManager.State.Assaults.ActiveAssault;

        Title.text = assault.Title;

        // Blueprint is created once and reused, so it always matches the first assault shown.
        if (blueprint == null)
        {
            blueprint = Instantiate<AssaultBlueprint>(AssaultDatabase.GetBlueprint(assault.Id));
            blueprint.transform.SetParent(BlueprintRoot, false);
        }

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
        Show(null);
    }
}
