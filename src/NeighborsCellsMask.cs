/*
 * Precomputes, for each of the eight cells around a cell, the offset to it, the centre-to-centre
 * distance and the grid edges that a move to it touches. The static constructor fills a 3x3 table
 * indexed by offset plus one, and GetNeighborMask looks up the entry for a pair of cells.
 * NeighborMask then turns its relative edge offsets into absolute edge positions for a given cell.
 * Orthogonal neighbours list one edge; diagonal neighbours list the four edges that meet at the
 * corner the two cells share.
 */
using UnityEngine;

public class NeighborsCellsMask 
    {        
        static NeighborsCellsMask()
        {
            Mask = new NeighborMask[3, 3];

            // Edge offsets are relative to the current cell. An S edge is a cell's bottom and a W
            // edge its left side, so a top or right border is written as the S or W edge of the
            // cell above or to the right.
            var tc = new NeighborMask(0, 1, new[]
            {
                //Middle top crossing
                new EdgePosition(0, 1, EdgeDirection.S), //top         
            });

            var bc = new NeighborMask(0, -1, new[]
            {
                //Middle bottom crossing
                new EdgePosition(0, 0, EdgeDirection.S), //bottom         
            });

            var rc = new NeighborMask(1, 0, new[]
            {
                //middle right crossing
                new EdgePosition(1, 0, EdgeDirection.W), //right        
            });

            var lc = new NeighborMask(-1, 0, new[]
            {
                 //middle left crossing
                 new EdgePosition(0, 0, EdgeDirection.W), //left         
            });

            var tlc = new NeighborMask(-1, 1, new[] {
                 //top left crossing
                 new EdgePosition(-1, 1, EdgeDirection.S), //top crossing
                 new EdgePosition(0, 1, EdgeDirection.W), //left crossing
            
                 new EdgePosition(0, 0, EdgeDirection.W),
                 new EdgePosition(0, 1, EdgeDirection.S)
             });

            var trc = new NeighborMask(1, 1, new[] {
                 //top right crossing
                 new EdgePosition(1, 1, EdgeDirection.S),//top crossing
                 new EdgePosition(1, 1, EdgeDirection.W), //right cossing
            
                 new EdgePosition(0, 1, EdgeDirection.S),
                new EdgePosition(1, 0, EdgeDirection.W)
            });

            var blc = new NeighborMask(-1, -1, new[] {
            
                 //bottom left crossing
                 new EdgePosition(-1, 0, EdgeDirection.S), //bottom crossing
                 new EdgePosition(0, -1, EdgeDirection.W), //right cossing
            
                 new EdgePosition(0, 0, EdgeDirection.W),
                 new EdgePosition(0, 0, EdgeDirection.S)
             });

            var brc = new NeighborMask(1, -1, new[] {
            //bottom right crossing
                 new EdgePosition(1, 0, EdgeDirection.S), //bottom crossing
                 new EdgePosition(1, -1, EdgeDirection.W), //right cossing
            
                new EdgePosition(0, 0, EdgeDirection.S),
                new EdgePosition(1, 0, EdgeDirection.W)
             });

        
            // The centre slot, Mask[1,1], stays null, so asking for a cell's own position returns
            // null.
            Mask = new NeighborMask[3, 3];
            Mask[1, 2] = tc;
            Mask[1, 0] = bc;
            Mask[2, 1] = rc;
            Mask[0, 1] = lc;
            Mask[0, 2] = tlc;
            Mask[2, 2] = trc;
            Mask[0, 0] = blc;
            Mask[2, 0] = brc;
        }

        public static NeighborMask[,] Mask;
        public static NeighborMask GetNeighborMask(
            int currentX, int currentY,
            int neighborX, int neighborY) {

            // For example, current (4,4) and neighbour (3,5) give offsets (-1,1) and slot [0,2],
            // the top-left mask. Offsets outside -1 to 1 fall outside the table and throw.
            var xIndex = neighborX - currentX;
            var yIndex = neighborY - currentY;

            return Mask[xIndex + 1, yIndex + 1];
        }

    }

    public class NeighborMask {
        private int neighborOffsetX;
        private int neighborOffsetY;
        private EdgePosition[] edgesOffsets;
        public float Distance;
        
        public NeighborMask(
            int neighborOffsetX,
            int neighborOffsetY,
            EdgePosition[] edgesOffsets) {

            this.neighborOffsetX = neighborOffsetX;
            this.neighborOffsetY = neighborOffsetY;
            this.edgesOffsets = edgesOffsets;

            // Squared length of the offset in world units. A diagonal gives 2·CellSize², so
            // Distance is CellSize·√2; an orthogonal step gives exactly CellSize.
            var maxOf = Mathf.Abs(neighborOffsetX) * 
                CellData.CellSize * CellData.CellSize  
                + Mathf.Abs(neighborOffsetY) * 
                CellData.CellSize * CellData.CellSize;
            
            this.Distance = Mathf.Pow(maxOf, 0.5f);
        }


        public void GetNeighborCellPosition(int x, int y, out int neighborX, out int neighborY) {
            neighborX = x + neighborOffsetX;
            neighborY = y + neighborOffsetY;
        }

        /// <summary>
        /// The edges array must hold at least as many entries as this mask lists (one or four). The
        /// method returns how many it wrote, and entries past that count are left as they were.
        /// </summary>
        public int GetAdjacentEdges(int x, int y, EdgePosition[] edges) {
            for (int i = 0; i < edgesOffsets.Length; i++) {
                var edgeOffset = edgesOffsets[i];
                edges[i] = new EdgePosition(x + edgeOffset.X, y + edgeOffset.Y, edgeOffset.Direction);
            }
            return edgesOffsets.Length;
        }
    }
