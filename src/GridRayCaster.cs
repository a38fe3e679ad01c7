/*
 * Finds which grid edges a straight line between two cells crosses and writes their indices into a
 * list the caller owns. RayCast stores its arguments in fields. DoRayCasting then walks every
 * vertical grid line (W edges) and horizontal grid line (S edges) between the two cells, adding
 * each crossed edge that GetValidEdge keeps. Crossings that land within 0.01 of a cell from a grid
 * corner are set aside as intersections. ProcessIntersectionHits then decides, from the edges
 * meeting at each corner and the ray's diagonal direction, which single edge of each blocking pair
 * is reported. All per-call state lives in fields, and each call overwrites it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridRayCaster {

    private BattleGrid grid;

    private void DoRayCasting() {
        
        var cell1World = CellData.GetCellWorldPos2D(x1, y1);
        var cell2World = CellData.GetCellWorldPos2D(x2, y2);
        var direction = cell2World - cell1World;

        if (x1 != x2) {
            //
            //First do W direction crossings
            //
            var slope = direction.y / direction.x;
            // Change in y for each whole column crossed; moving 3 columns right and 1 row up gives
            // a slope of 1/3, so each crossing sits a third of a cell higher than the one before.
            var hitYDelta = slope * CellData.CellSize;

            if (direction.x > 0) {
                // Moving right, the first line crossed is the W edge of cell x1+1 and the last is
                // the W edge of x2; x1=0, x2=3 adds the W edges of columns 1, 2 and 3.
                var hitX = cell1World.x + CellData.CellSizeHalf;
                var hitY = cell1World.y + slope * CellData.CellSizeHalf;
                AddHitW(x1 + 1, hitY);
                for (int x = x1 + 2; x <= x2; x++) {
                    hitX += CellData.CellSize;
                    hitY += hitYDelta;

                    AddHitW(x, hitY);
                }
            }
            else {
                var hitX = cell1World.x - CellData.CellSizeHalf;
                var hitY = cell1World.y - slope * CellData.CellSizeHalf;
                // Moving left, the first line crossed is x1's own W edge, and the loop stops
                // before x2 because x2's W edge lies beyond the end cell.
                AddHitW(x1, hitY);
                for (int x = x1 - 1; x > x2; x--) {
                    hitX -= CellData.CellSize;
                    hitY -= hitYDelta;

                    AddHitW(x, hitY);
                }
            }
        }

        // Same walk over the horizontal lines, adding the S edges of the rows between y1 and y2.
        if (y1 != y2) {
            //
            //Next do S direction crossings
            //
            var slope = direction.x / direction.y;
            var hitXDelta = slope * CellData.CellSize;

            if (direction.y > 0) {
                var hitX = cell1World.x + CellData.CellSizeHalf;
                var hitY = cell1World.x + slope * CellData.CellSizeHalf;
                AddHitS(y1 + 1, hitY);
                for (int y = y1 + 2; y <= y2; y++) {
                    hitX += CellData.CellSize;
                    hitY += hitXDelta;
                    AddHitS(y, hitY);
                }
            }
            else {
                var hitX = cell1World.y - CellData.CellSizeHalf;
                var hitY = cell1World.x - slope * CellData.CellSizeHalf;
                AddHitS(y1, hitY);
                for (int y = y1 - 1; y > y2; y--) {
                    hitX -= CellData.CellSize;
                    hitY -= hitXDelta;
                    AddHitS(y, hitY);
                }
            }
        }
    }

    private void AddHitW(int xIndex, float hitY) {
        // Turns the world y into a fractional row index whose whole numbers are row centres, so a
        // fraction of 0.5 falls on a grid corner. Values outside 0 to gridSizeY-1 are off the grid
        // and ignored.
        var positionY = (hitY - CellData.CellSizeHalf) / CellData.CellSize;
        if (positionY < 0 || positionY > grid.gridSizeY - 1)
            return;

        var floatIndex = positionY % 1;
        // A crossing this close to a corner is left out of the W pass; corners are handled only
        // through the intersections that the S pass records.
        if (Mathf.Abs(floatIndex - 0.5f)< 0.01f) {
            return;
        }
        var yIndex = Mathf.RoundToInt(positionY);
        AddHit(xIndex, yIndex, EdgeDirection.W);
    }

    private void AddHitS(int yIndex, float hitX) {
        var positionX = (hitX - CellData.CellSizeHalf) / CellData.CellSize;
        if (positionX < 0 || positionX > grid.gridSizeX - 1)
            return;

        var floatIndex = positionX % 1;
        // A corner crossing is stored with the columns on both sides of it (the floor and ceiling
        // of the fractional index) instead of as one edge. Corners on line yIndex 0 are dropped.
        if (Mathf.Abs(floatIndex - 0.5f) < 0.01f) {
            if (yIndex > 0) {
                var xIndex1 = Mathf.FloorToInt(positionX);
                var xIndex2 = Mathf.CeilToInt(positionX);
                intersectionHits.Add(new Intersection {
                    X1 = xIndex1,
                    X2 = xIndex2,
                    Y = yIndex
                });
            }
            return;
        }

        // Otherwise the crossing lies inside one column's S edge, found by rounding; for example
        // 2.2 rounds to column 2.
        var xIndex = Mathf.RoundToInt(positionX);
        AddHit(xIndex, yIndex, EdgeDirection.S);
    }

    private void AddHit(int xIndex, int yIndex, EdgeDirection direction) {
        // Only edges that pass the filters in GetValidEdge are recorded.
        var edgeIndex = grid.GetEdgeIndex(xIndex, yIndex, direction);
        if (GetValidEdge(edgeIndex) != EdgeTypes.None)
            hitEdges.Add(edgeIndex);
    }

    /// <summary>
    /// A grid corner hit by the ray: the corner between columns X1 and X2 on the S line of row Y.
    /// </summary>
    private struct Intersection {
        public int X1;
        public int X2;
        public int Y;
    }

    private List<Intersection> intersectionHits = new List<Intersection>();

    private struct IntersectionEdge {
        public int X;
        public int Y;
        public int Index;
        public EdgeDirection Direction;
        public EdgeTypes EdgeType;
    }

    private List<IntersectionEdge> intersectionEdges = new List<IntersectionEdge>();

    private int x1;
    private int y1;
    private int x2;
    private int y2;
    /// <summary>
    /// The caller's output list; it is cleared at the start of RayCast and the reference is dropped
    /// at the end.
    /// </summary>
    private List<int> hitEdges;
    /// <summary>
    /// When true, the higher-priority edge of a blocking pair is reported instead of the lower one.
    /// </summary>
    private bool reversePriority = false;

    public GridRayCaster(BattleGrid grid) {
        this.grid = grid;
    }

    /// <summary>
    /// The include flags decide which edge types count as hits; every call sets them again, so they
    /// apply only to that cast.
    /// </summary>
    public void RayCast(int x1, int y1, int x2, int y2, 
        List<int> hitEdges, 
        bool includeLowCover = true,
        bool includeFences = true,
        bool includeOpenDoors = true,
        bool reversePriority = false) {

        this.includeLowCover = includeLowCover;
        this.includeFences = includeFences;
        this.includeOpenDoors = includeOpenDoors;
        this.reversePriority = reversePriority;

        this.hitEdges = hitEdges;
        this.hitEdges.Clear();
        // Both lists are emptied here so that hits and corners from an earlier cast do not carry
        // over.
        this.intersectionHits.Clear();

        this.x1 = x1;
        this.y1 = y1;
        this.x2 = x2;
        this.y2 = y2;

        DoRayCasting();

        // Runs after the walk because it works on the corners that the walk collected.
        ProcessIntersectionHits();

        this.hitEdges = null;
    }

    /// <summary>
    /// Sign of the product of the ray's x and y extents: positive when the ray runs up-right or
    /// down-left, negative when it runs up-left or down-right.
    /// </summary>
    private int dxdy;

    private void ProcessIntersectionHits() {
        dxdy = (x2 - x1) * (y2 - y1);
        for(int i=0; i<intersectionHits.Count; i++) {
            ProcessIntersection(intersectionHits[i]);
        }
    }

    private void ProcessIntersection(Intersection intersection) {
        
        //
        //Get all edge hits that are not EdgeTypes.None
        //
        intersectionEdges.Clear();
        // Gathers up to four edges meeting at the corner: the S edges to its left and right
        // (columns X1 and X2) and the W edges of column X2 above and below it (rows Y and Y-1).
        var edgeIndex = grid.GetEdgeIndex(intersection.X1, intersection.Y, EdgeDirection.S);
        EdgeTypes edgeType = GetValidEdge(edgeIndex);
        if(edgeType != EdgeTypes.None) {
            intersectionEdges.Add(new IntersectionEdge {
                X = intersection.X1,
                Y = intersection.Y,
                Index = edgeIndex,
                Direction = EdgeDirection.S,
                EdgeType = edgeType
            });
        }

        edgeIndex = grid.GetEdgeIndex(intersection.X2, intersection.Y, EdgeDirection.S);
        edgeType = GetValidEdge(edgeIndex);
        if (edgeType != EdgeTypes.None) {
            intersectionEdges.Add(new IntersectionEdge {
                X = intersection.X2,
                Y = intersection.Y,
                Index = edgeIndex,
                Direction = EdgeDirection.S,
                EdgeType = edgeType
            });
        }

        edgeIndex = grid.GetEdgeIndex(intersection.X2, intersection.Y, EdgeDirection.W);
        edgeType = GetValidEdge(edgeIndex);
        if (edgeType != EdgeTypes.None) {
            intersectionEdges.Add(new IntersectionEdge {
                X = intersection.X2,
                Y = intersection.Y,
                Index = edgeIndex,
                Direction = EdgeDirection.W,
                EdgeType = edgeType
            });
        }

        edgeIndex = grid.GetEdgeIndex(intersection.X2, intersection.Y - 1, EdgeDirection.W);
        edgeType = GetValidEdge(edgeIndex);
        if (edgeType != EdgeTypes.None) {
            intersectionEdges.Add(new IntersectionEdge {
                X = intersection.X2,
                Y = intersection.Y - 1,
                Index = edgeIndex,
                Direction = EdgeDirection.W,
                EdgeType = edgeType
            });
        }

        // With at most one edge at the corner the ray slips past it, so nothing is added.
        if (intersectionEdges.Count <= 1)
            return;

        // Every pair is tested, so four edges give six pairs, and the same edge index can be added
        // to hitEdges more than once.
        for (int i = 0; i < intersectionEdges.Count; i++) {
            for (int j = i + 1; j < intersectionEdges.Count; j++) {
                ProcessInterectionEdgePair(intersectionEdges[i], intersectionEdges[j]);
            }
        }
    }

    private void ProcessInterectionEdgePair(IntersectionEdge edge1, IntersectionEdge edge2) {

        //
        // If only one line is up (going but not exactly to the cell center)
        // handle both walls
        //
        if ((edge1.Direction == EdgeDirection.W && edge2.Direction == EdgeDirection.W) ||
            (edge1.Direction == EdgeDirection.S && edge2.Direction == EdgeDirection.S)) {
            // Two collinear edges form a straight wall through the corner, so the pair is reported
            // whatever the ray's direction.
            AddIntersectionEdgeWithPriority(edge1, edge2);
            return;
        }

        if (dxdy > 0) {
            //
            //dxdy = + so either coliding in the horizontal or vertical
            //
            if ((edge1.X == edge2.X && edge1.Y == edge2.Y) ||
            (edge1.X != edge2.X && edge1.Y != edge2.Y)) {
          
               // With a positive dxdy, a perpendicular pair counts when both edges belong to the
               // same cell (S and W of column X2, row Y) or sit diagonally apart (S of X1 with W
               // of X2 at row Y-1).
               AddIntersectionEdgeWithPriority(edge1, edge2);
            }
            return;
        }

        //
        // dxdy = - so colliding in a 45 angle. 
        // Handle if colliding in W direction on top or X==X+1 or if colliding in S direction on top of X+1
        //
        if ((edge1.X == edge2.X && edge1.Y != edge2.Y) ||
            (edge1.X != edge2.X && edge1.Y == edge2.Y)) {
           
            // Otherwise a perpendicular pair counts when its edges share exactly one coordinate,
            // which is the mirrored pair of L shapes.
            AddIntersectionEdgeWithPriority(edge1, edge2);                
        }
    }

    /// <summary>
    /// Reports one edge of the pair: the lower priority by default, or the higher when
    /// reversePriority is set. On equal priority edge2 is chosen in both modes. For example, Wall
    /// (12) and LowFence (2) report LowFence normally and Wall when reversed.
    /// </summary>
    private void AddIntersectionEdgeWithPriority(IntersectionEdge edge1, IntersectionEdge edge2) {
        if (!reversePriority) {
            if (edge1.EdgeType.GetPriority() < edge2.EdgeType.GetPriority()) {
                hitEdges.Add(edge1.Index);
            }
            else {
                hitEdges.Add(edge2.Index);
            }
            return;
        }

        if (edge1.EdgeType.GetPriority() > edge2.EdgeType.GetPriority()) {
            hitEdges.Add(edge1.Index);
        }
        else {
            hitEdges.Add(edge2.Index);
        }
    }

    private bool includeLowCover = true;
    private bool includeFences = true;
    private bool includeOpenDoors = true;

    /// <summary>
    /// Returns None for indices outside the edge array, for open doors when includeOpenDoors is
    /// false, and for half-cover edges when includeLowCover is false. Otherwise it returns the
    /// stored type.
    /// </summary>
    private EdgeTypes GetValidEdge(int edgeIndex) {
        if (edgeIndex < 0 || edgeIndex >= grid.Edges.Length)
            return EdgeTypes.None;

        var edge = grid.Edges[edgeIndex];
        if (!includeOpenDoors && edge == EdgeTypes.DoorOpen)
            return EdgeTypes.None;

        if(!includeLowCover && grid.GetCoverOnEdge(edgeIndex) == CoverTypes.Half)
            return EdgeTypes.None;

        // Only LowFence and HighFence are dropped here; MidFence and WindowFence still count as
        // hits.
        if (!includeFences) {
            if (edge == EdgeTypes.LowFence || edge == EdgeTypes.HighFence) {
                return EdgeTypes.None;
            }
        }

        return edge;
    }
}
