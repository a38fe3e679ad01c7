/*
 * Builds one flat mesh that outlines a set of marked grid cells, and fades it in or out. Generate
 * visits every corner point of the cell window. At each corner, GetArrangement reads the four
 * cells that meet there and sorts them into a CellPattern, GetUVs picks a rotated tile from a
 * texture atlas built in Awake, and AddCellQuad emits one quad. The vertex, uv and triangle lists
 * are buffers that Clear empties and each Generate refills. Update drives alpha into a
 * per-instance material copy, and clears a hidden mesh once its alpha reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridMeshVisualizer : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer MeshRenderer;

    [SerializeField]
    private MeshFilter MeshFilter;

    [SerializeField]
    private float MaxAlpha = 1.0f;

    /// <summary>
    /// Flags in UL, UR, DR, DL order for the current corner. GetArrangement writes them and GetUVs
    /// reads them, so the two must run back to back for the same corner.
    /// </summary>
    private bool[] arrangement = new bool[4];
    private bool isVisible;
    /// <summary>
    /// Index [i, j] is the tile at (centerX - range + i, centerY - range + j); only the first
    /// 2*range+1 entries on each axis are read.
    /// </summary>
    private bool[,] cells;
    private int centerX;
    private int centerY;
    private int range;
    private AreConnected connectedFunc;
    
    /// <summary>
    /// Set once any quad has been added since the last Clear; Update does nothing while it is
    /// false.
    /// </summary>
    private bool hasMesh;
    private List<Vector3> vertices = new List<Vector3>();
    private List<Vector2> uvs = new List<Vector2>();
    private List<int> triangles = new List<int>();
    /// <summary>
    /// First vertex index of the next quad; it grows by 4 per quad so the triangle indices point
    /// into the vertex list.
    /// </summary>
    private int quadStartIndex = 0;
    private Mesh mesh;
    private Material materialInstance;
    
    /// <summary>
    /// Values 0 to 5 are the first index into arrangementUVs; None marks an empty corner and never
    /// reaches GetUVs.
    /// </summary>
    private enum CellPattern
    {
        One = 0,
        Two = 1,
        DiagonalConnected = 2,
        DiagonalDisconncted = 3,
        Three = 4,
        Full = 5,
        None = 6,
    }

    /// <summary>
    /// previousAlpha holds the last value sent to the material, so frames where alpha is unchanged
    /// skip SetFloat.
    /// </summary>
    private float alpha;
    private float previousAlpha;
    private static int AlphaShaderId = -1;
    /// <summary>
    /// Rates per second: a full fade in takes 0.2 s and a full fade out about 0.33 s.
    /// </summary>
    private float FadeInSpeed = 5.0f;
    private float FadeOutSpeed = 3.0f;


    /// <summary>
    /// Only starts the fade out; the geometry stays until Update brings alpha to zero and calls
    /// Clear.
    /// </summary>
    public void Hide()
    {
        isVisible = false;
    }

    /// <summary>
    /// Needs Awake to have run, since it uses mesh and arrangementUVs. Alpha is not reset, so
    /// regenerating while shown redraws at the current alpha with no new fade in.
    /// </summary>
    public void Generate(bool[,] cells, int centerX, int centerY, int range, AreConnected connectedFunc)
    {
        Clear();

        isVisible = true;
        this.cells = cells;
        this.centerX = centerX;
        this.centerY = centerY;
        this.range = range;
        this.connectedFunc = connectedFunc;

        // Offsets run one past range so that corners on the far edges are visited too: with range
        // 1, x and y run from -1 to 2, giving 16 corners for a 3-by-3 window.
        for (int x = -range; x <= range + 1; ++x)
        {
            for (int y = -range; y <= range + 1; ++y)
            {
                AddCell(x, y);
            }
        }

        // If no corner produced a quad, the renderer stays disabled from Clear and the mesh keeps
        // its old data unseen.
        if (hasMesh)
        {
            // Clearing first stops the old triangle list from pointing past the end of a shorter
            // new vertex list.
            mesh.Clear();
            mesh.SetVertices(vertices);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(triangles, 0, true);
            MeshRenderer.enabled = true;
        }
    }

    private void AddCell(int offsetX, int offsetY)
    {
        CellPattern pattern;
        GetArrangement(offsetX, offsetY, out pattern);

        if (pattern == CellPattern.None)
            return;

        // UVs go in before the quad, and each step adds four entries, so uvs and vertices stay the
        // same length and in matching order.
        AddCellUVS(pattern);
        AddCellQuad(offsetX, offsetY);

        hasMesh = true;
    }

    private void AddCellUVS(CellPattern pattern)
    {
        Vector2[] uv = GetUVs(pattern);
        uvs.AddRange(uv);
    }

    private void AddCellQuad(int offsetX, int offsetY)
    {
        // The quad spans from half a cell below to half a cell above each tile coordinate times
        // CellSize, at height 0: with CellSize 1, centerX 5 and offsetX 0 it covers x 4.5 to 5.5.
        float posX = (centerX + offsetX - 0.5f) * CellData.CellSize;
        float posZ = (centerY + offsetY - 0.5f) * CellData.CellSize;
        
        // Vertices go top-left, top-right, bottom-right, bottom-left by Z, the same order as the
        // uv sets built in InitializeData.
        vertices.Add(new Vector3(posX, 0, posZ + CellData.CellSize));
        vertices.Add(new Vector3(posX + CellData.CellSize, 0, posZ + CellData.CellSize));
        vertices.Add(new Vector3(posX + CellData.CellSize, 0, posZ));
        vertices.Add(new Vector3(posX, 0, posZ));

        // Triangles (0,1,3) and (3,1,2) wind clockwise when seen from +Y, which Unity treats as
        // the front face.
        triangles.Add(quadStartIndex);
        triangles.Add(quadStartIndex + 1);
        triangles.Add(quadStartIndex + 3);

        triangles.Add(quadStartIndex + 3);
        triangles.Add(quadStartIndex + 1);
        triangles.Add(quadStartIndex + 2);
        
        quadStartIndex += 4;
    }

    /// <summary>
    /// Turns the offset into array indices and reads the four cells touching this corner. The bound
    /// checks count any cell outside the array as unset: with range 1 and offset (-1,-1), posX =
    /// posY = 0, so only UR, cells[0,0], can be read.
    /// </summary>
    private void GetArrangement(int offsetX, int offsetY, out CellPattern pattern)
    {
        int cellCount = range * 2 + 1;
        int posX = offsetX + range;
        int posY = offsetY + range;

        for (int i = 0; i < 4; i++)
        {
            // The array is reused for every corner, so it is reset first.
            arrangement[i] = false;
        }

        // UL
        if (posX > 0 && posY < cellCount)
        {
            arrangement[0] = cells[posX - 1, posY];
        }

        // UR
        if (posX < cellCount && posY < cellCount)
        {
            arrangement[1] = cells[posX, posY];
        }

        // DR
        if (posX < cellCount && posY > 0)
        {
            arrangement[2] = cells[posX, posY - 1];
        }

        // DL
        if (posX > 0 && posY > 0)
        {
            arrangement[3] = cells[posX - 1, posY - 1];
        }

        int activeCount = 0;

        for (int i = 0; i < 4; i++)
        {
            if (arrangement[i])
                activeCount++;
        }

        // Two set cells on a diagonal, UL+DR or UR+DL, ask connectedFunc whether those two tiles
        // are linked. Side-by-side pairs give Two.
        switch (activeCount)
        {
            case 0:
                pattern = CellPattern.None;
                return;

            case 1:
                pattern = CellPattern.One;
                return;

            case 2:

                int tileX = centerX + offsetX;
                int tileY = centerY + offsetY;

                if (arrangement[0] && arrangement[2])
                {
                    // Grid coordinates of the UL and DR cells read above.
                    bool connected = connectedFunc.Invoke(tileX - 1, tileY, tileX, tileY - 1);
                    pattern = connected ? CellPattern.DiagonalConnected : CellPattern.DiagonalDisconncted;
                }
                else if (arrangement[1] && arrangement[3])
                {
                    bool connected = connectedFunc.Invoke(tileX, tileY, tileX - 1, tileY - 1);
                    pattern = connected ? CellPattern.DiagonalConnected : CellPattern.DiagonalDisconncted;
                }
                else
                {
                    pattern = CellPattern.Two;
                }

                return;

            case 3:
                pattern = CellPattern.Three;
                return;

            case 4:
                pattern = CellPattern.Full;
                return;

            default:
                throw new System.Exception("too many cells");
        }
    }

    // 6 patterns x 4 rotations = 24 uv arrangements
    private Vector2[][][] arrangementUVs;
    private const float textureUScale = 0.5f;
    private const float textureVScale = 0.25f;

    /// <summary>
    /// The pattern's set cells choose the rotation. For One, UL, UR, DR and DL give rotations 3, 0,
    /// 1 and 2. For Two, the pairs UL+UR, UR+DR, DR+DL and DL+UL give 0 to 3. For Three, a missing
    /// DL, UL, UR or DR gives 0 to 3.
    /// </summary>
    private Vector2[] GetUVs(CellPattern pattern)
    {
        switch (pattern)
        {
            case CellPattern.One:

                if (arrangement[0])
                    return arrangementUVs[0][3];

                if (arrangement[1])
                    return arrangementUVs[0][0];
                
                if (arrangement[2])
                    return arrangementUVs[0][1];
                
                return arrangementUVs[0][2];

            case CellPattern.Two:

                if (arrangement[0] && arrangement[1])
                    return arrangementUVs[1][0];

                if (arrangement[1] && arrangement[2])
                    return arrangementUVs[1][1];

                if (arrangement[2] && arrangement[3])
                    return arrangementUVs[1][2];

                return arrangementUVs[1][3];

            case CellPattern.DiagonalConnected:

                // Only diagonal pairs get here, so UL set means UL+DR and otherwise UR+DL. The
                // disconnected case below uses the opposite rotation indices for the same pair.
                if (arrangement[0])
                    return arrangementUVs[2][0];

                return arrangementUVs[2][1];

            case CellPattern.DiagonalDisconncted:

                if (arrangement[0])
                    return arrangementUVs[3][1];
                
                return arrangementUVs[3][0];

            case CellPattern.Three:

                if (!arrangement[3])
                    return arrangementUVs[4][0];

                if (!arrangement[0])
                    return arrangementUVs[4][1];

                if (!arrangement[1])
                    return arrangementUVs[4][2];

                return arrangementUVs[4][3];

            default:
                return arrangementUVs[5][0];
        }
    }
    
    /// <summary>
    /// Empties the buffers and hides the renderer, but leaves the mesh data and alpha as they are.
    /// </summary>
    private void Clear()
    {
        hasMesh = false;
        MeshRenderer.enabled = false;
        vertices.Clear();
        uvs.Clear();
        triangles.Clear();
        quadStartIndex = 0;
    }

    void Awake()
    {
        if (AlphaShaderId == -1)
            AlphaShaderId = Shader.PropertyToID("_Alpha");

        alpha = 0;

        // The copy keeps this instance's alpha from changing other renderers that share the asset;
        // it starts fully transparent.
        materialInstance = new Material(MeshRenderer.sharedMaterial);
        materialInstance.SetFloat(AlphaShaderId, 0);
        MeshRenderer.sharedMaterial = materialInstance;

        mesh = new Mesh();
        MeshFilter.sharedMesh = mesh;

        InitializeData();
    }

    void Update()
    {
        if (!hasMesh)
            return;

        if (isVisible)
        {
            alpha = Mathf.Clamp01(alpha + Time.deltaTime * FadeInSpeed);
        }
        else
        {
            alpha = Mathf.Clamp01(alpha - Time.deltaTime * FadeOutSpeed);

            // The exact compare holds because Clamp01 returns 0 for any negative input.
            if (alpha == 0)
            {
                Clear();
            }
        }

        // MaxAlpha scales only the value written to the material, so the stored fade always runs
        // between 0 and 1.
        if (alpha != previousAlpha)
        {
            previousAlpha = alpha;
            materialInstance.SetFloat(AlphaShaderId, alpha * MaxAlpha);
        }
    }

    /// <summary>
    /// Each later array starts one corner earlier in the same cycle. So rotation090 lays the
    /// texture's top edge along the quad's right edge, rotation180 turns it upside down, and
    /// rotation270 lays the top along the left edge.
    /// </summary>
    private void InitializeData()
    {
        // TopLeft, TopRight, BottomRight, BottomLeft
        Vector2[] rotation000 = new Vector2[] {
            new Vector2(0, 1), 
            new Vector2(1, 1), 
            new Vector2(1, 0), 
            new Vector2(0, 0),
        };

        // bottomLeft, topLeft, topRight, bottomRight
        Vector2[] rotation090 = new Vector2[] 
        {
            rotation000[3],
            rotation000[0],
            rotation000[1],
            rotation000[2],
        };

        // bottomRight, bottomLeft, topLeft, topRight
        Vector2[] rotation180 = new Vector2[] 
        {
            rotation000[2],
            rotation000[3],
            rotation000[0],
            rotation000[1],
        };

        // topRight, bottomRight, bottomLeft, topLeft
        Vector2[] rotation270 = new Vector2[] 
        {
            rotation000[1],
            rotation000[2],
            rotation000[3],
            rotation000[0],
        };

        arrangementUVs = new Vector2[6][][];
        
        // Arguments are pattern index, atlas column and atlas row.
        FillRotations(0, 0, 2, rotation000, rotation090, rotation180, rotation270);
        FillRotations(1, 1, 2, rotation000, rotation090, rotation180, rotation270);
        FillRotations(2, 0, 0, rotation000, rotation090, rotation180, rotation270);
        FillRotations(3, 1, 0, rotation000, rotation090, rotation180, rotation270);
        FillRotations(4, 0, 3, rotation000, rotation090, rotation180, rotation270);
        FillRotations(5, 1, 3, rotation000, rotation090, rotation180, rotation270);
    }

    private void FillRotations(
        int index, 
        int x, 
        int y, 
        Vector2[] rotation000, 
        Vector2[] rotation090, 
        Vector2[] rotation180,
        Vector2[] rotation270)
    {
        // Each rotation is copied into a fresh array before it is transformed, so the shared
        // rotation arrays stay in unit space for the next call.
        arrangementUVs[index] = new Vector2[4][];
        arrangementUVs[index][0] = new Vector2[4];
        rotation000.CopyTo(arrangementUVs[index][0], 0);

        arrangementUVs[index][1] = new Vector2[4];
        rotation090.CopyTo(arrangementUVs[index][1], 0);

        arrangementUVs[index][2] = new Vector2[4];
        rotation180.CopyTo(arrangementUVs[index][2], 0);

        arrangementUVs[index][3] = new Vector2[4];
        rotation270.CopyTo(arrangementUVs[index][3], 0);

        for (int c = 0; c < 4; ++c)
        {
            for (int uv = 0; uv < 4; ++uv)
            {
                arrangementUVs[index][c][uv] = TransformUV(arrangementUVs[index][c][uv], x, y);
            }
        }
    }

    /// <summary>
    /// Maps a unit uv into atlas cell (x, y) of a 2-column, 4-row grid: u*0.5 + x*0.5, v*0.25 +
    /// y*0.25. For (1,1) in cell (1,2) this gives (1.0, 0.75).
    /// </summary>
    private Vector2 TransformUV(Vector2 value, int x, int y)
    {
        value.x *= textureUScale;
        value.x += x * textureUScale;

        value.y *= textureVScale;
        value.y += y * textureVScale;

        return value;
    }

}
