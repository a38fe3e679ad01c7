/*
 * Holds serialized references to the tactics screen UI, the tutorial and the tutorial hint, and
 * exposes each through a read-only property so other code can reach them from one object.
 */
using UnityEngine;

/// <summary>
/// Utility class for accessing tactics UI instances.
/// </summary>
public class TacticsUIHandler : MonoBehaviour
{
    [SerializeField]
    private TacticsScreenUI tacticsUI;

    public TacticsScreenUI TacticsUI { get { return tacticsUI; } }

    [SerializeField]
    private TacticsTutorial tacticsTutorial;

    public TacticsTutorial TacticsTutorial { get { return tacticsTutorial; } }

    [SerializeField]
    private TacticsTutorialHint tacticsTutorialHint;

    public TacticsTutorialHint TacticsTutorialHint { get { return tacticsTutorialHint; } }
}
