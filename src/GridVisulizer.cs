/*
 * Draws the same corner-based outline as the mesh version, but with one pooled SpriteRenderer
 * child for each non-empty corner. Generate visits each corner of the window and GetArrangement
 * sorts its four surrounding cells into a pattern. AddCell then takes the next pool entry, picks
 * the sprite by pattern and a quarter-turn rotation from GetRotation. Fading moves the colour
 * alpha of one copied material. Once a hidden outline reaches 0, Clear deactivates the pooled
 * objects, which are kept for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class GridVisulizer : MonoBehaviour
{
    /// <summary>
    /// Indexed by the numeric CellPattern value, so the order must follow the enum.
    /// </summary>
    [FormerlySerializedAs("GridCells")]
    [Tooltip(
        "0: UL  1: UL+UR  2: Diagonal Connected  3: Diagonal Disconnected  4: UL+UR+DR  5: Full"
    )]
    [SerializeField]
    private Sprite[] CellImages;

    [SerializeField]
    private Material CellMaterial;

    [SerializeField]
    private float MaxAlpha = 1;

    private bool isVisible;
    /// <summary>
    /// UL, UR, DR, DL flags for the corner being handled; the array is reused for every corner.
    /// </summary>
    private bool[] cellArrangement = new bool[4];
    private bool[,] cells;
    private int centerX;
    private int centerY;
    private int range;
    private AreConnected connectedFunc;
    private List<SpriteRenderer> sprites = new List<SpriteRenderer>();
    /// <summary>
    /// Last pool entry in use, or -1 when nothing is shown; Update skips all work at -1.
    /// </summary>
    private int lastUsedSpriteIndex = -1;
    private Material materialInstance;
    /// <summary>
    /// Unscaled fade colour: its alpha runs 0 to 1, and MaxAlpha is applied only to the copy sent
    /// to the material.
    /// </summary>
    private Color color;

    enum CellPattern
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
    /// The 90 degree X turn lays each sprite flat in the XZ plane; the Y angle then spins it by
    /// quarter turns.
    /// </summary>
    private readonly Quaternion Rotation0 = Quaternion.Euler(90, 0, 0);
    private readonly Quaternion Rotation90 = Quaternion.Euler(90, 90, 0);
    private readonly Quaternion Rotation180 = Quaternion.Euler(90, 180, 0);
    private readonly Quaternion Rotation270 = Quaternion.Euler(90, 270, 0);


    public void Hide()
    {
        isVisible = false;
    }

    /// <summary>
    /// Entries from the previous call are deactivated first, then reactivated one by one as corners
    /// need them. Needs Awake to have created materialInstance.
    /// </summary>
    public void Generate(
        bool[,] cells, 
        int centerX, 
        int centerY, 
        int range, 
        AreConnected connectedFunc)
    {
        Clear();

        isVisible = true;
        this.cells = cells;
        this.centerX = centerX;
        this.centerY = centerY;
        this.range = range;
        this.connectedFunc = connectedFunc;

        // Runs to range + 1 so that corners on the far edge of the (2*range+1)-cell window are
        // included.
        for (int x = -range; x <= range + 1; ++x)
        {
            for (int y = -range; y <= range + 1; ++y)
            {
                AddCell(x, y);
            }
        }
    }

    private void AddCell(int offsetX, int offsetY)
    {
        CellPattern pattern;
        GetArrangement(offsetX, offsetY, cellArrangement, out pattern);

        if (pattern == CellPattern.None)
            return;

        lastUsedSpriteIndex++;

        SpriteRenderer spriteRenderer;

        // Reuses an existing child while the pool is large enough. Otherwise a new child takes
        // this object's layer, gets materialInstance and is scaled to one cell.
        if (sprites.Count > lastUsedSpriteIndex)
        {
            spriteRenderer = sprites[lastUsedSpriteIndex];
        }
        else
        {
            GameObject go = new GameObject("GridCell");
            go.layer = gameObject.layer;
            spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.material = materialInstance;
            spriteRenderer.transform.SetParent(transform);
            spriteRenderer.transform.localScale = new Vector3(CellData.CellSize, CellData.CellSize, CellData.CellSize);
            sprites.Add(spriteRenderer);
        }

        spriteRenderer.transform.localRotation = GetRotation(cellArrangement, pattern);
        spriteRenderer.sprite = CellImages[(int)pattern];

        // Placed half a cell toward -X and -Z from the position CellData gives for this tile.
        var cellWorldPos3D = CellData.GetCellWorldPos3D(centerX + offsetX, centerY + offsetY);
        var adjustOffset = new Vector3(0.5f * CellData.CellSize, 0, 0.5f * CellData.CellSize);

        spriteRenderer.transform.localPosition = cellWorldPos3D - adjustOffset;
        spriteRenderer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Any cell outside 0..2*range counts as unset. A diagonal pair asks connectedFunc whether its
    /// two tiles are linked, as in the mesh version.
    /// </summary>
    private void GetArrangement(int offsetX, int offsetY, bool[] arranement, out CellPattern pattern)
    {
        int cellCount = range * 2 + 1;
        int posX = offsetX + range;
        int posY = offsetY + range;

        for (int i = 0; i < 4; i++)
        {
            arranement[i] = false;
        }

        // UL
        if (posX > 0 && posY < cellCount)
        {
            arranement[0] = cells[posX - 1, posY];
        }

        // UR
        if (posX < cellCount && posY < cellCount)
        {
            arranement[1] = cells[posX, posY];
        }

        // DR
        if (posX < cellCount && posY > 0)
        {
            arranement[2] = cells[posX, posY - 1];
        }

        // DL
        if (posX > 0 && posY > 0)
        {
            arranement[3] = cells[posX - 1, posY - 1];
        }

        int activeCount = 0;

        for (int i = 0; i < 4; i++)
        {
            if (arranement[i])
                activeCount++;
        }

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

                if (arranement[0] && arranement[2])
                {
                    bool connected = connectedFunc.Invoke(tileX - 1, tileY, tileX, tileY - 1);
                    pattern = connected ? CellPattern.DiagonalConnected : CellPattern.DiagonalDisconncted;
                }
                else if (arranement[1] && arranement[3])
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

    /// <summary>
    /// For One, a set UL, UR, DR or DL gives 0, 90, 180 or 270 degrees; for Three, a missing DL,
    /// UL, UR or DR gives the same. Both diagonal patterns share rotations and differ only in
    /// sprite.
    /// </summary>
    private Quaternion GetRotation(bool[] arrangement, CellPattern pattern)
    {
        switch (pattern)
        {
            case CellPattern.One:

                if (arrangement[0])
                    return Rotation0;

                if (arrangement[1])
                    return Rotation90;

                if (arrangement[2])
                    return Rotation180;

                return Rotation270;

            case CellPattern.Two:

                if (arrangement[0] && arrangement[1])
                    return Rotation0;

                if (arrangement[1] && arrangement[2])
                    return Rotation90;

                if (arrangement[2] && arrangement[3])
                    return Rotation180;

                return Rotation270;

            case CellPattern.DiagonalConnected:
            case CellPattern.DiagonalDisconncted:

                if (arrangement[0])
                    return Rotation0;

                // arrangement[1]
                return Rotation90;

            case CellPattern.Three:

                if (!arrangement[3])
                    return Rotation0;

                if (!arrangement[0])
                    return Rotation90;

                if (!arrangement[1])
                    return Rotation180;

                return Rotation270;

            default:
                return Rotation0;
        }
    }

    void Awake()
    {
        // The copy keeps the fade from changing the material asset; it starts transparent.
        materialInstance = new Material(CellMaterial);
        color = materialInstance.color;
        color.a = 0;
        materialInstance.color = color;
    }


    void Update()
    {
        if (lastUsedSpriteIndex == -1)
            return;

        if (isVisible)
        {
            color.a = Mathf.Clamp01(color.a + Time.deltaTime * FadeInSpeed);
        }
        else
        {
            color.a = Mathf.Clamp01(color.a - Time.deltaTime * FadeOutSpeed);

            // The exact compare holds because Clamp01 returns 0 for any negative value.
            if (color.a == 0)
            {
                Clear();
            }
        }

        Color tempColor = color;
        tempColor.a *= MaxAlpha;
        
        materialInstance.color = tempColor;
    }


    /// <summary>
    /// Returns early when already empty. The objects are deactivated, never destroyed.
    /// </summary>
    private void Clear()
    {
        if (lastUsedSpriteIndex == -1)
            return;

        lastUsedSpriteIndex = -1;
        
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Alpha change per second: 5 fades in fully in 0.2 s, and 3 fades out in about 0.33 s.
    /// </summary>
    private float FadeInSpeed = 5.0f;
    private float FadeOutSpeed = 3.0f;
}
