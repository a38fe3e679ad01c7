/*
 * Keeps one scene-wide instance that owns a weighted node graph, the route edge objects linking
 * its nodes, and a pool of single-route planners, each with its own route head. Start waits for
 * game initialization, builds the graph, maps each node index to the edges touching it, and then
 * sets Initialized. On each unpaused frame it clears every edge's fills and then updates each
 * planner in list order with scaled time. Static helpers convert location positions to map canvas,
 * 2D pin canvas and 3D map coordinates through the location calculator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapRoutePlanner : MonoBehaviour
{
    public static bool Initialized { get; private set; }

    [SerializeField] private Transform StartNode;
    [SerializeField] private Transform NodesRoot;
    [SerializeField] private Transform RoutesRoot;
    [SerializeField] private Transform HeadsRoot;
    [SerializeField] private RouteHead HeadPrefab;

    [SerializeField] private Transform PinsRoot;

    [SerializeField] private Mp3DLocationCalculator LocationCalculator;

    [Space(20)]
    public RouteConnection[] Connections;
    [Space]
    public Color CrimeColor;
    public Color InvestigationColor;
    public Color FriendsColor;
    public Color SideQuestColor;
    public Color ActionColor;
    public Color GoingBackColor;
    public Color Map2DColor;

    [SerializeField] private float EpsilonDistance = 1.0f;

    private static MapRoutePlanner instance;
    private MapWeightedGraph graph;
    private List<SingleRoutePlanner> planners = new List<SingleRoutePlanner>();
    private List<RouteEdgeObject> edges = new List<RouteEdgeObject>();
    private List<List<RouteEdgeObject>> edgeMap = new List<List<RouteEdgeObject>>();

    /// <summary>
    /// Like the other static helpers, this reads the instance field, so it works only while a
    /// planner object is alive after Awake.
    /// </summary>
    public static Vector2 GetPositionOnMapCanvas(Vector3 locationPosition)
    {
        return instance.LocationCalculator.GetPosition(locationPosition);
    }

    /// <summary>
    /// Index 0 leaves the position unshifted, and indices 1 to 4 shift it 30 units along each
    /// diagonal, so offsetIndex must be in the range 0 to 4.
    /// </summary>
    private static readonly Vector2[] offsets = new Vector2[]
    {
        Vector2.zero,
        new Vector2(30.0f, 30.0f),
        new Vector2(-30.0f, -30.0f),
        new Vector2(30.0f, -30.0f),
        new Vector2(-30.0f, 30.0f),
    };

    /// <summary>
    /// Get position on 2D pin canvas, shifted by the offset with the given index
    /// </summary>
    public static Vector2 GetPositionOn2DPinCanvas(Vector3 locationPosition, int offsetIndex)
    {
        return instance.LocationCalculator.GetPosition2D(locationPosition) + offsets[offsetIndex];
    }

    /// <summary>
    /// Converts a position on current location to 3D map world position
    /// </summary>
    public static Vector3 GetPositionOn3DMap(Vector2 locationPosition)
    {
        return instance.LocationCalculator.GetPosition3D(locationPosition);
    }

    public static SingleRoutePlanner GetRoutePlanner(Assignment assignment)
    {
        return instance.GetRoutePlannerInternal(instance.GetColor(assignment));
    }

    public static SingleRoutePlanner GetRoutePlanner(Color color)
    {
        return instance.GetRoutePlannerInternal(color);
    }

    /// <summary>
    /// Day 1 uses the 2D map color; on other days the assignment's type picks the color, and any
    /// unmatched type gets the crime color.
    /// </summary>
    private Color GetColor(Assignment assignment)
    {
        if (GameManager.State.Day == 1)
        {
            return Map2DColor;
        }

        if (assignment is InvestigationAssignment || assignment is InvestigationArrest)
        {
            return InvestigationColor;
        }

        if (assignment is SideQuest)
        {
            return SideQuestColor;
        }

        if (assignment is FriendAssignment)
        {
            return FriendsColor;
        }

        return CrimeColor;
    }

    /// <summary>
    /// Moving the planner to the end of the list makes it update after the others each frame.
    /// </summary>
    public static void BringToTop(SingleRoutePlanner planner)
    {
        instance.planners.Remove(planner);
        instance.planners.Add(planner);
    }

    /// <summary>
    /// Reuses the first finished planner and moves it to the end; if none is finished, it creates
    /// one with a new head and appends it. In both cases the requested color is applied before
    /// returning.
    /// </summary>
    private SingleRoutePlanner GetRoutePlannerInternal(Color color)
    {
        SingleRoutePlanner planner = null;

        for (int i = 0; i < planners.Count; i++)
        {
            if (planners[i].IsFinished)
            {
                planner = planners[i];
                BringToTop(planner);
                break;
            }
        }

        if (planner == null)
        {
            planner = new SingleRoutePlanner(graph, edgeMap, InstantiateNewHead(),
                ActionColor, GoingBackColor, EpsilonDistance);

            planners.Add(planner);
        }

        planner.SetColor(color);

        return planner;
    }

    /// <summary>
    /// Only the first instance registers; a later one leaves the static field alone, and its
    /// OnDestroy does not clear it.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            Initialized = false;
        }
    }

    private IEnumerator Start()
    {
        yield return new WaitUntil(() => GameManager.GameInitialized);

        if (GameManager.State.Day == 1)
        {
            GoingBackColor = Map2DColor;
        }

        graph = new MapWeightedGraph(NodesRoot, StartNode, Connections);

        // One empty edge list per node child, so edgeMap is indexed by node index, matching the
        // connection indices.
        for (int i = 0; i < NodesRoot.childCount; i++)
        {
            if (GameManager.State.Day == 1)
            {
                NodesRoot.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(0.16f, 0.16f);
            }

            edgeMap.Add(new List<RouteEdgeObject>());
        }

        // Edge child i pairs with Connections[i], so Connections needs at least as many entries as
        // RoutesRoot has children, and each index must name a child of NodesRoot.
        for (int i = 0; i < RoutesRoot.childCount; i++)
        {
            RouteEdgeObject edge = RoutesRoot.GetChild(i).GetComponent<RouteEdgeObject>();

            if (GameManager.State.Day == 1)
            {
                edge.Lines[0].gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(1.0f, 0.16f);
            }

            edges.Add(edge);

            RouteConnection connection = Connections[i];
            edge.SetConnection(connection.NodeIndex1, NodesRoot.GetChild(connection.NodeIndex1),
                connection.NodeIndex2, NodesRoot.GetChild(connection.NodeIndex2));

            // Each edge is listed under both of its end nodes.
            edgeMap[connection.NodeIndex1].Add(edge);
            edgeMap[connection.NodeIndex2].Add(edge);
        }

        // Fills are cleared once before any planner runs, and Update repeats this every frame
        // before the planners update.
        ClearRoutes();

        Initialized = true;
    }

    private RouteHead InstantiateNewHead()
    {
        RouteHead head = Instantiate(HeadPrefab, HeadsRoot, false);
        return head;
    }

    private void Update()
    {
        if (GameManager.IsPaused || !GameManager.GameInitialized)
        {
            return;
        }

        ClearRoutes();

        for (int i = 0; i < planners.Count; i++)
        {
            // Planner time is frame time scaled by GameManager.TimeScale.
            planners[i].Update(Time.deltaTime * GameManager.TimeScale);
        }
    }

    private void ClearRoutes()
    {
        for (int i = 0; i < edges.Count; i++)
        {
            edges[i].ClearFills();
        }
    }
}
