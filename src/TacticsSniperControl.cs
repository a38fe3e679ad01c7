/*
 * Runs a free-aim sniper mode over the battle map. StartSniperControl hides the top panel and
 * cursor and plants a camera target on the cell cursor; each Update then moves that target by
 * gamepad or mouse, outlines a targetable enemy under it, lifts the roof over it and previews any
 * unseen room. The action button either starts SniperShotCoroutine, which zooms in and fires once
 * the crosshair closes fully, or pins the previewed room through the phase controller.
 * FinishSniper restores the UI and camera; sniperIsShooting pauses per-frame aiming, and finishing
 * blocks Update and repeated finishing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticsSniperControl : MonoBehaviour
{
    [SerializeField]
    private SelectedCell CellCursor;

    private Battle battle;

    private Transform cameraTarget; //target for camera to be looking at
    private List<OutlineEffect> outlines = new List<OutlineEffect>();

    private Vector3 cameraUp;
    private Vector3 cameraRight;

    private const float groundOffset = 0.75f;
    private const float MovementSpeed = 15f;

    private OutlineEffect targetOutlineEffect;

    /// <summary>
    /// Roof hidden because the crosshair is over it; it is shown again when the crosshair leaves or
    /// the mode ends.
    /// </summary>
    private TacticsRoof sniperRoof;
    /// <summary>
    /// Room currently highlighted as a preview; 0 means none.
    /// </summary>
    private int sniperRoomId;
    private bool sniperIsShooting;
    private float sniperZoom;

    private Enemy currentEnemyTarget;
    private CellData selectedCell;

    private bool finishing;

    public bool IsControlling { get; private set; }

    public void Initialize(Battle battle)
    {
        this.battle = battle;
    }

    public void StartSniperControl()
    {
        IsControlling = true;

        battle.TacticsUI.TopPanel.IsVisible = false;
        CustomCursor.FadeOut();
        CellCursor.Hide();

        //set up camera targeting thing
        if (cameraTarget == null)
        {
            // Created once and reused by later sniper sessions.
            var go = new GameObject("Sniper Camera Target");
            cameraTarget = go.transform;
        }

        var targetPosition = CellCursor.transform.position;
        // Kept at groundOffset, the height of the plane the mouse ray is intersected with.
        targetPosition.y = groundOffset;
        cameraTarget.position = targetPosition;
        battle.CameraController.ResetTarget();
        battle.CameraController.KeepInView(cameraTarget);

        // Captured once at start; gamepad movement keeps using these axes for the rest of the
        // session.
        cameraUp = battle.CameraController.GameCamera.transform.up;
        cameraRight = battle.CameraController.GameCamera.transform.right;
    }

    private void Update()
    {
        if (IsControlling && !finishing)
        {
            UpdateSniper();
        }
    }

    private void UpdateSniper()
    {
        // The shot coroutine owns the crosshair and camera while it runs.
        if (sniperIsShooting)
        {
            return;
        }

        // Cancel, a camera zoom or a click on the top buttons ends the mode.
        if (InputManager.GetButtonDown(InputActions.Cancel) || battle.CameraController.IsDoingZoom || battle.TacticsUI.InteractingWithTopButtons)
        {
            StartCoroutine(FinishSniper());
            return;
        }

        UpdateCrossHairPosition();

        if (selectedCell == null)
        {
            //no cell under cross hair
            return;
        }

        //See if there is an enemy under the cross hair
        var cellContent = battle.Battleground.GetObjectInCell(selectedCell.PositionX, selectedCell.PositionY);
        var enemy = cellContent as Enemy;
        if (enemy != null)
        {
            // Enemies in the safe zone are dropped as well.
            if (enemy.IsDead || enemy.IsInSafeZone || !enemy.IsVisible)
            {
                //can't target dead or hidden enemies
                enemy = null;
            }
        }

        battle.TacticsUI.CrossHair.Show(cameraTarget, enemy != null, false);

        //See if we are targeting a new enemy
        if (enemy != currentEnemyTarget)
        {
            if (targetOutlineEffect != null)
            {
                //reset any existing outlines
                targetOutlineEffect.ClearOutline();
                targetOutlineEffect = null;
            }

            if (enemy != null)
            {
                //add outline for new enemy
                targetOutlineEffect = OutlineEffectManager.SetOutline(enemy.gameObject, null, Enemy.OutlineColor, true);
            }

            currentEnemyTarget = enemy;
        }

        if (enemy != null)
        {
            //if targeting an enemy, clear any room preview yellow lights
            if (sniperRoomId != 0)
            {
                battle.Battleground.FogOfWar.EndRoomHighlight(sniperRoomId);
                sniperRoomId = 0;
            }
        }
        else
        {
            //check if we are targeting a new roof
            var battleGrid = battle.Battleground.Grid;
            var roofAreaNumber = battleGrid.CellRoofAreas[battleGrid.GetCellIndex(selectedCell.PositionX, selectedCell.PositionY)];
            var roof = battle.Battleground.GetRoof(roofAreaNumber);
            // The previous roof is restored before the next is handled; a new roof is hidden and
            // remembered only if it is visible now, so this mode shows again only roofs it hid
            // itself.
            if (roof != sniperRoof)
            {
                if (sniperRoof != null)
                {
                    sniperRoof.SetVisibility(true);
                    sniperRoof = null;
                }

                if (roof != null)
                {
                    if (roof.IsVisible)
                    {
                        roof.SetVisibility(false);
                        sniperRoof = roof;
                    }
                }
            }

            //check if we are targeting a new area so we can do a room preview
            //any enemies visible in the room will be temporarily visible and have a yellow outline
            var roomId = battleGrid.CellRoomIds[battleGrid.GetCellIndex(selectedCell.PositionX, selectedCell.PositionY)];
            if (roomId != sniperRoomId)
            {
                if (sniperRoomId != 0)
                {
                    battle.Battleground.FogOfWar.EndRoomHighlight(sniperRoomId);
                    sniperRoomId = 0;
                }

                if (roomId != 0)
                {
                    // Rooms already visible get no preview, leaving sniperRoomId at 0.
                    if (!battle.Battleground.FogOfWar.IsRoomVisible(roomId))
                    {
                        battle.Battleground.FogOfWar.BeginRoomHighlight(roomId);
                        sniperRoomId = roomId;
                    }
                }
            }
        }

        if (ActionButtonPressed())
        {
            if (enemy != null)
            {
                //targeting an enemy
                StartCoroutine(SniperShotCoroutine(enemy));
            }
            else if (sniperRoomId != 0)
            {
                //targeting a new room
                battle.TacticsUI.CrossHair.Hide();
                battle.CameraController.ResetKeepInViewTarget();

                // OnPhaseEnded detaches itself, then clears outlines and the sniper-visible room.
                battle.PhaseController.OnPhaseEnded += OnPhaseEnded;
                battle.PhaseController.OnSniperPinPointedRoom();
                TacticsCallOuts.SniperPinPoint();

                battle.Battleground.FogOfWar.EndRoomHighlight(sniperRoomId);
                battle.Battleground.FogOfWar.SetSniperVisibleRoom(sniperRoomId);
                sniperRoomId = 0;
                // Clearing sniperRoof means FinishSniper does not show that roof again.
                sniperRoof = null;

                StartCoroutine(FinishSniper());
            }
        }
    }

    /// <summary>
    /// Moves the camera target and updates selectedCell. With a gamepad the step is axis times 15
    /// times frame time, so a full tilt at 60 frames per second moves about 0.25 units per frame;
    /// with a mouse the target jumps to where the screen ray meets the horizontal plane at height
    /// 0.75.
    /// </summary>
    private void UpdateCrossHairPosition()
    {
        Vector3 targetPosition = cameraTarget.position;

        if (InputManager.UsingGamepad)
        {
            var horizontal = InputManager.GetAxisRaw(InputActions.GridHorizontal);
            var vertical = InputManager.GetAxisRaw(InputActions.GridVertical);

            targetPosition += cameraRight * horizontal * MovementSpeed * Time.deltaTime;
            targetPosition += cameraUp * vertical * MovementSpeed * Time.deltaTime;

            targetPosition.y = groundOffset;
        }
        else
        {
            var mousePosition = Input.mousePosition;
            var mouseRay = battle.CameraController.GameCamera.ScreenPointToRay(mousePosition);
            var groundPlane = new Plane(UnityEngine.Vector3.up, new Vector3(0, groundOffset, 0));
            groundPlane.Raycast(mouseRay, out var enter);
            var hitPoint = mouseRay.GetPoint(enter);

            targetPosition = hitPoint;
        }
        
        selectedCell = battle.grid.GetCellByWorldCoords(targetPosition);
        // A gamepad step that leaves the map is undone by returning to the last target position; a
        // mouse position off the map is kept, leaving selectedCell null.
        if (selectedCell == null)
        {
            //back up camera's target position if we go off the map
            if (InputManager.UsingGamepad)
            {
                targetPosition = cameraTarget.position;
                selectedCell = battle.grid.GetCellByWorldCoords(targetPosition);
            }
        }

        cameraTarget.position = targetPosition;
        
    }

    private IEnumerator SniperShotCoroutine(Enemy enemy)
    {
        // Pauses UpdateSniper until the zoom-out at the end of this coroutine.
        sniperIsShooting = true;
        battle.CameraController.SetTarget(cameraTarget.transform, Vector2.zero, false, null, 0.5f);
        // Runs alongside and glides the target onto the enemy's aim point.
        var targetCoroutine = StartCoroutine(MoveTargetTowardsEnemy(enemy));
        Cursor.lockState = CursorLockMode.Locked;

        //Zoom in
        while (battle.CameraController.SniperZoomLevel < 0.5f)
        {
            battle.TacticsUI.CrossHair.Show(cameraTarget, true, true);
            battle.CameraController.SniperZoomLevel += Time.deltaTime;
            yield return null;
        }
        //make sure it's 100%
        battle.CameraController.SniperZoomLevel = 0.5f;


        var cockPlayed = false;
        var shot = false;

        //Update Sniper Targeting
        while (true)
        {
            // With mouse and keyboard the left mouse button is read instead of Submit.
            bool pressingKey = InputManager.GetButton(InputActions.Submit);
            if(InputManager.CurrentDevice == InputDevices.MouseAndKeyboard) {
                pressingKey = InputManager.GetMouseButton(0);
            }
            if (pressingKey)
            {
                battle.TacticsUI.CrossHair.Show(cameraTarget, true, true);

                // Holding shrinks the crosshair by 0.75 per second, so a full close from 1 to 0
                // takes about 1.33 seconds; the cock sound and vibration fire once when it drops
                // below 0.5.
                battle.TacticsUI.CrossHair.CrossSize -= Time.deltaTime * 0.75f;

                //cock sound
                if (!cockPlayed && battle.TacticsUI.CrossHair.CrossSize < 0.5)
                {
                    cockPlayed = true;
                    VibrationManager.PlayVibration(VibrationTypes.SmallHit, false);
                    SoundEffectManager.PlaySound("TacticsSniperCock", false, true);
                }
            }
            else
            {
                battle.TacticsUI.CrossHair.Show(cameraTarget, true, true);

                // Releasing grows it by 2 per second; reaching 1 gives up the shot without firing.
                battle.TacticsUI.CrossHair.CrossSize += Time.deltaTime * 2f;
                if(battle.TacticsUI.CrossHair.CrossSize == 0) {
                    cockPlayed = false;
                }
                if (battle.TacticsUI.CrossHair.CrossSize == 1)
                {
                    break;
                }
            }

            // Zoom follows the crosshair: size 1 gives 0.5, size 0.5 gives 0.75 and size 0 gives
            // 1.
            battle.CameraController.SniperZoomLevel = Mathf.Lerp(1f, 0.5f, battle.TacticsUI.CrossHair.CrossSize);

            if (battle.TacticsUI.CrossHair.CrossSize == 0)
            {
                //full zoomed in
                shot = true;
                break;
            }

            yield return null;
        }

        // After a kill FinishSniper is started after half a second and runs beside the zoom-out
        // below; a released hold instead recentres the camera and aiming resumes.
        if (shot)
        {
            VibrationManager.PlayVibration(VibrationTypes.MediumHit, false);
            SoundEffectManager.PlaySound("TacticsSniperShot", false, true);
            battle.PhaseController.SniperKill(enemy);
            battle.TacticsUI.CrossHair.Hide();
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(FinishSniper());
        }
        else
        {
            //recenter cam
            battle.CameraController.ResetTarget();
            battle.CameraController.KeepInView(cameraTarget);
        }

        //Zoom out
        while (battle.CameraController.SniperZoomLevel > 0)
        {
            battle.CameraController.SniperZoomLevel = Mathf.Clamp01(battle.CameraController.SniperZoomLevel - Time.deltaTime);
            yield return null;
        }

        // Stops the target glide if it is still running, unlocks the cursor and lets UpdateSniper
        // run again.
        StopCoroutine(targetCoroutine);
        Cursor.lockState = CursorLockMode.None;
        sniperIsShooting = false;
        battle.CameraController.SniperZoomLevel = 0;
    }

    /// <summary>
    /// Smooths the target towards the enemy's aim point for one second of game time, then places it
    /// exactly there.
    /// </summary>
    private IEnumerator MoveTargetTowardsEnemy(Enemy enemy)
    {
        var velocity = Vector3.zero;
        var time = 0f;
        while (time < 1f)
        {
            cameraTarget.position = Vector3.SmoothDamp(cameraTarget.position, enemy.AimTarget.position, ref velocity, 0.1f);
            yield return null;
            time += Time.deltaTime;
        }

        cameraTarget.position = enemy.AimTarget.position;
    }

    public IEnumerator FinishSniper()
    {
        // Returns at once when the mode is not active or already finishing, so overlapping calls
        // run the teardown once.
        if (!IsControlling)
        {
            yield break;
        }
        if (finishing)
        {
            yield break;
        }
        // Setting finishing stops Update from aiming while the teardown runs.
        finishing = true;

        if (sniperRoof != null)
        {
            sniperRoof.SetVisibility(true);
            sniperRoof = null;
        }

        if (targetOutlineEffect != null)
        {
            targetOutlineEffect.ClearOutline();
            targetOutlineEffect = null;
        }
        currentEnemyTarget = null;

        battle.TacticsUI.TopPanel.IsVisible = true;
        battle.CameraController.ResetTarget();
        battle.CameraController.ResetKeepInViewTarget();

        sniperRoomId = 0;

        battle.TacticsUI.CrossHair.Hide();

        //zoom out
        while (battle.CameraController.SniperZoomLevel > 0)
        {
            battle.CameraController.SniperZoomLevel = Mathf.Clamp01(battle.CameraController.SniperZoomLevel - Time.deltaTime);
            yield return null;
        }

        // IsControlling stays true until the zoom-out and a half-second pause are over.
        yield return new WaitForSeconds(0.5f);

        CustomCursor.FadeIn();
        IsControlling = false;
        finishing = false;
    }

    private bool ActionButtonPressed()
    {
        // A gamepad needs a fresh press of Submit; with a mouse the left button held on the map
        // counts on every frame it is down.
        if (InputManager.UsingGamepad)
        {
            return InputManager.GetButtonDown(InputActions.Submit);
        }

        return battle.TacticsUI.CursorOnMap && Input.GetMouseButton(0);
    }

    private void ShowEnemy(int index, int roomId, System.Action callback)
    {
        Enemy enemy = null;
        while (index < battle.PhaseController.EnemyPhase.UnitsCount)
        {
            var unit = battle.PhaseController.EnemyPhase[index] as Enemy;
            var cellIndex = battle.grid.GetCellIndex(unit.GridX, unit.GridY);
            var unitRoomId = battle.grid.CellRoomIds[cellIndex];

            if (!unit.IsVisible && !unit.IsArrested && !unit.IsDead && unitRoomId == roomId)
            {
                enemy = unit;
                break;
            }

            index++;
        }

        if (enemy != null)
        {
            outlines.Add(OutlineEffectManager.SetOutline(enemy.gameObject, null, Enemy.OutlineColor, true));
            battle.CameraController.SetTarget(enemy.transform, Vector2.zero, false, () =>
            {
                ShowEnemy(index + 1, roomId, callback);
            }, 0);
        }
        else
        {
            callback();
        }
    }

    private void OnPhaseEnded()
    {
        // Detaching first means this handler runs once for each pinned room.
        battle.PhaseController.OnPhaseEnded -= OnPhaseEnded;
        ClearOutlines();
        battle.Battleground.FogOfWar.ClearSniperVisibleRoom();
    }

    /// <summary>
    /// Clears each recorded outline and empties the list.
    /// </summary>
    private void ClearOutlines()
    {
        foreach (var outline in outlines)
        {
            outline.ClearOutline();
        }

        outlines.Clear();
    }
}
