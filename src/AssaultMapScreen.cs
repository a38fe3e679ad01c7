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
    AssaultBlueprint blueprintPrefab;

    public void Show(Action closeCallback)
    {
        this.closeCallback = closeCallback;

        this.Open();

        var assault = GameManager.State.Assaults.ActiveAssault;

        Title.text = assault.Title;

        // Blueprint is reused while the active assault keeps the same layout.
        var prefab = AssaultDatabase.GetBlueprint(assault.Id);
        if (blueprint == null || blueprintPrefab != prefab)
        {
            if (blueprint != null)
            {
                Destroy(blueprint.gameObject);
            }
            blueprint = Instantiate<AssaultBlueprint>(prefab);
            blueprintPrefab = prefab;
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
