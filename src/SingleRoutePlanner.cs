/*
 * Animates one route along a graph path. A line is filled edge by edge up to a fraction of the
 * path length, and a head marker rides the front of the line. SetGoal computes the path and resets
 * progress. Callers drive progress through SetFill and must call Start before Update does
 * anything. Update applies the fade-out, blink or going-back color to the line, then redraws it.
 * FillRoute walks the path's node pairs in order, looks up the edge objects joining them and trims
 * the last reached edge. When the goal lies partway along an edge, the remainder is placed on that
 * final edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingleRoutePlanner
{
    private MapWeightedGraph graph;
    private List<List<RouteEdgeObject>> edgeMap;
    private RouteHead head;
    private Color goBackColor;
    private Color originalColor;
    private Color color;
    private bool isBlinking;
    private float goingBackTimer;
    private float? finishTimer;
    private float routeFill;
    private float blinkTimer;

    /// <summary>
    /// Length tolerance for counting the fill target as reached.
    /// </summary>
    private float epsilonDistance = 1;

    private PathFindingResults results = new PathFindingResults();

    public SingleRoutePlanner(MapWeightedGraph graph, List<List<RouteEdgeObject>> edgeMap, RouteHead head, Color actionColor, Color goBackColor, float epsilonDistance)
    {
        this.graph = graph;
        this.edgeMap = edgeMap;
        this.head = head;
        this.head.gameObject.SetActive(false);
        this.goBackColor = goBackColor;
        this.epsilonDistance = epsilonDistance;
    }

    public float TravelDuration { get; private set; }

    public bool IsStarted { get; private set; }
    public bool IsFinished { get; private set; }
    public bool IsGoingBack { get; private set; }

    public void SetGoal(Vector3 goal, bool onCanvas = false)
    {
        if (!onCanvas)
        {
            // World points are mapped onto the map canvas first, unless the caller says the goal
            // is already there.
            goal = MapRoutePlanner.GetPositionOnMapCanvas(goal);
        }
        graph.CalculatePath(goal, results);

        this.IsGoingBack = false;
        this.IsFinished = false;
        this.IsStarted = false;
        this.routeFill = 0;
        this.finishTimer = null;

        head.Show(graph.StartPosition);
        // Duration scales with path length: a length of 5 at a travel speed of 50 gives 5 × 100 /
        // 50 = 10.
        TravelDuration = results.Length * 100f / GameParametersDatabase.Instance.CallTravelSpeed;
    }

    public void SetColor(Color color)
    {
        originalColor = this.color = color;
        head.Show(graph.StartPosition);
    }

    public void Start()
    {
        IsStarted = true;
    }

    public void Blink()
    {
        isBlinking = true;
    }

    public void GoBack()
    {
        if (IsGoingBack)
        {
            return;
        }

        isBlinking = false;
        IsGoingBack = true;
        routeFill = 1;
        goingBackTimer = 1;
    }

    public void Finish()
    {
        // The one-second fade starts only once.
        if (finishTimer != null)
        {
            return;
        }

        head.Hide();
        this.finishTimer = 1;
    }

    public void SetFill(float fill)
    {
        this.routeFill = Mathf.Clamp01(fill);
        // Emptying the line while returning is what ends a going-back route.
        if (routeFill == 0 && IsGoingBack)
        {
            head.Hide();
            IsFinished = true;
        }
    }

    public void Update(float deltaTime)
    {
        if (!IsStarted || IsFinished)
        {
            return;
        }

        // The fade, blink and return effects are exclusive, in that order of precedence.
        if (finishTimer != null)
        {
            finishTimer -= deltaTime;
            finishTimer = Mathf.Clamp01(finishTimer.Value);
            // Alpha follows the timer from 1 down to 0, and the route finishes when it reaches 0.
            color.a = finishTimer.Value;
            if (finishTimer.Value == 0)
            {
                IsFinished = true;
            }
        }
        else if (isBlinking)
        {
            blinkTimer += Time.deltaTime;
            // t swings between 0 and 0.5, so the color pulses at most halfway to white.
            var t = (Mathf.Sin(blinkTimer * 5) * 0.25f + 0.25f);
            this.color = Color.Lerp(originalColor, Color.white, t);
        }
        else if (IsGoingBack)
        {
            goingBackTimer -= deltaTime;
            goingBackTimer = Mathf.Clamp01(goingBackTimer);
            // The timer runs from 1 to 0, so the color moves from the original to the go-back
            // color over one second.
            this.color = Color.Lerp(goBackColor, originalColor, goingBackTimer);
        }

        UpdateRoute();
    }

    private void UpdateRoute()
    {
        if (routeFill == 0 && IsGoingBack)
        {
            head.Hide();
            return;
        }

        // This pass redraws the mesh only when returning; when advancing it is only used to place
        // the head.
        FillRoute(out Vector3 edgeStart, out Vector3 headPosition, routeFill, IsGoingBack);
        if (finishTimer == null && routeFill > 0)
        {
            head.Show(headPosition);
            if (IsGoingBack)
            {
                // When returning, the head is oriented with the edge's start point. When
                // advancing, it gets the start point mirrored through the head, which lies ahead
                // along the edge.
                head.SetPosition(headPosition, edgeStart, IsGoingBack);
            }
            else
            {
                head.SetPosition(headPosition, 2 * headPosition - edgeStart, IsGoingBack);
            }
        }

        if (!IsGoingBack)
        {
            if (GameManager.State.Day == 1)
            {
                FillRoute(out Vector3 _, out Vector3 _, routeFill, true);
            }
            else
            {
                // The drawn line trails the head by 0.1 length units: with length 5 and fill 0.5,
                // the head sits at 2.5 and the line ends at 2.4. On day 1 there is no gap.
                FillRoute(out Vector3 _, out Vector3 _, routeFill - 0.1f / results.Length, true);
            }
        }
    }

    private void FillRoute(out Vector3 edgeStart, out Vector3 headPosition, float routeFill, bool updateMesh)
    {
        // Fill 0.8 of a path made of edges of length 3 and 2 targets 4. The first edge trims fully
        // (3), the second at 0.5, and the head lands at that edge's midpoint.
        float expectedLength = results.Length * routeFill;
        float accumulatedLength = 0;
        edgeStart = Vector3.zero;
        headPosition = Vector3.zero;

        for (int i = 1; i < results.PathIndices.Count; i++)
        {
            var first = results.PathIndices[i - 1];
            var second = results.PathIndices[i];

            var edges = edgeMap[first];
            for (int j = 0; j < edges.Count; j++)
            {
                var edge = edges[j];
                if (edge.Connects(second))
                {
                    // This is the fraction of this edge still needed, clamped so that edges fully
                    // passed fill completely.
                    var trimRatio = Mathf.Clamp01((expectedLength - accumulatedLength) / edge.Length);
                    if (updateMesh)
                    {
                        edge.FillTowards(second, trimRatio, color);
                    }

                    accumulatedLength += edge.Length * trimRatio;

                    // The head is set only on the edge where the target is reached.
                    if (accumulatedLength >= expectedLength - epsilonDistance)
                    {
                        edgeStart = edge.GetPositionOnEdge(second, 0);
                        headPosition = edge.GetPositionOnEdge(second, trimRatio);
                    }

                    break;
                }
            }

            if (accumulatedLength >= expectedLength - epsilonDistance)
            {
                break;
            }
        }

        // If the path's own edges fall short, the rest lies on the final partial edge toward
        // LastEdgeOtherNodeIndex. Its ratio is not clamped.
        if (accumulatedLength < expectedLength - epsilonDistance)
        {
            var lastEdges = edgeMap[results.PathIndices[results.PathIndices.Count - 1]];
            for (int i = 0; i < lastEdges.Count; i++)
            {
                var edge = lastEdges[i];
                if (edge.Connects(results.LastEdgeOtherNodeIndex))
                {
                    var trimRatio = ((expectedLength - accumulatedLength) / edge.Length);


                    if (updateMesh)
                    {
                        edge.FillTowards(results.LastEdgeOtherNodeIndex, trimRatio, color);
                    }

                    edgeStart = edge.GetPositionOnEdge(results.LastEdgeOtherNodeIndex, 0);
                    headPosition = edge.GetPositionOnEdge(results.LastEdgeOtherNodeIndex, trimRatio);

                    break;
                }
            }
        }


    }

}
