/*
 * Draws each visible registered renderer a second time with a room shadow material, after opaque
 * geometry. Renderers report themselves through the static methods, which do nothing until Awake
 * has set instance. Every OnPreRender re-records a command buffer attached to the camera. Each
 * renderer standing in a room gets a _LightPosition at its room's bounds centre. Nothing is drawn
 * until Initialize supplies the battle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class TacticsRoomShadowManager : MonoBehaviour
{
    [SerializeField] 
    private Shader RoomShadowShader;

    [SerializeField] 
    private Camera Camera;
    
    private Battle battle;

    /// <summary>
    /// Set by the most recent Awake; the static methods work only through it.
    /// </summary>
    private static TacticsRoomShadowManager instance;

    private CommandBuffer commandBuffer;
    private Material material;
    private List<Renderer> renderers = new List<Renderer>();
    private List<Renderer> visibleRenderers = new List<Renderer>();
    private static int LightPositionId = -1;
    private MaterialPropertyBlock tempPropertyBlock;

    public void Initialize(Battle battle)
    {
        this.battle = battle;
    }

    public static void RegisterObject(Renderer renderer)
    {
        if (instance == null)
            return;

        instance.renderers.Add(renderer);
    }

    public static void OnObjectVisible(Renderer renderer)
    {
        if (instance == null)
            return;

        instance.visibleRenderers.Add(renderer);
    }

    public static void OnObjectInvisible(Renderer renderer)
    {
        if (instance == null)
            return;

        instance.visibleRenderers.Remove(renderer);
    }
    
    void Reset()
    {
        Camera = GetComponent<Camera>();
    }
    
    void Awake()
    {
        instance = this;   
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    void OnPreRender()
    {
        if (battle == null)
        {
            return;
        }

        // init
        if (commandBuffer == null)
        {
            commandBuffer = new CommandBuffer();
            commandBuffer.name = "Tactics Room Shadow";

            Camera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, commandBuffer);

            if (LightPositionId == -1)
                LightPositionId = Shader.PropertyToID("_LightPosition");
            
            tempPropertyBlock = new MaterialPropertyBlock();
        }

        commandBuffer.Clear();

        if (material == null)
        {
            material = new Material(RoomShadowShader);
        }

        for (int i = 0; i < visibleRenderers.Count; i++)
        {
            Renderer r = visibleRenderers[i];
            // Reading the block first keeps the renderer's other per-renderer properties when
            // _LightPosition is set.
            r.GetPropertyBlock(tempPropertyBlock);
            
            Vector3? roomLightPos = GetObjectRoomLightPos(r);
            if (roomLightPos == null)
                continue;

            tempPropertyBlock.SetVector(LightPositionId, roomLightPos.Value);
            r.SetPropertyBlock(tempPropertyBlock);
            
            commandBuffer.DrawRenderer(r, material);
        }
    }

    /// <summary>
    /// Null when the renderer is off the grid or on a cell with room id 0. Other ids index
    /// RoomBounds from 1, and the light sits at the bounds centre at height 4.
    /// </summary>
    private Vector3? GetObjectRoomLightPos(Renderer renderer)
    {
        Vector3 pos = renderer.transform.position;
        CellData cell = battle.grid.GetCellByWorldCoords(pos);
        
        if (cell == null)
            return null;

        int cellIndex = battle.grid.GetCellIndex(cell.PositionX, cell.PositionY);
        int cellRoomId = battle.grid.CellRoomIds[cellIndex];

        if (cellRoomId == 0)
            return null;
        
        var bounds = battle.grid.RoomBounds[cellRoomId - 1];
        Vector3 lightPos = bounds.Center;
        return new Vector3(lightPos.x, 4, lightPos.z);
    }
}
