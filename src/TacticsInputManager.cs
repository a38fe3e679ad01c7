/*
 * Turns mouse or gamepad input into tactics-map actions for the selected cop: moving, opening
 * action menus on enemies or on the cop itself, switching cops, and picking cells for throws and
 * for carry pickup or put-down. Update runs a priority chain each frame. It bails out while input
 * is disabled, the battle is unset, unstarted or ended, a window is open or the camera is zooming;
 * then it hands the frame to an active throw or carry sub-mode; otherwise it drives the cursor,
 * path preview and click handling. Initailize must come first, since Update returns while the
 * battle is null. SelectThrowTarget and SelectCarryTarget start sub-modes that end by calling the
 * stored callback and clearing it, passing (-1, -1) when the choice is abandoned. SelectedCell is
 * shared state written by UpdateSelectedCell, MoveSelectedCell and FocusNewUnit and read by the
 * cursor, path preview, outlines and interactions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TacticsInputManager : MonoBehaviour
{
    [SerializeField]
    private SelectedCell CellCursor;

    [SerializeField]
    private SelectedCell SelectedCopCell;

    [SerializeField]
    private GridWalkableVisualizer WalkableVisualizer;

    [SerializeField]
    private PathVisualizer PathVisualizer;

    [SerializeField]
    private ThrowVisualizer ThrowVisualizer;

    [SerializeField]
    private ThrowEffectVisualizer ThrowEffectVisualizer;

    [SerializeField]
    private CarryingAreaVisualizer CarryVisualizer;

    [SerializeField]
    public SafeZoneVisulizer SafeZoneVisualizer;

    [SerializeField]
    public InteractiveObjectManager InteractiveObjects;

    [SerializeField]
    public TacticsSniperControl SniperControl;

    /// <summary>
    /// Null until Initailize is called; Update does nothing while it stays null.
    /// </summary>
    private Battle battle;
    /// <summary>
    /// Set only by DisableInputAndVisualization, and nothing in this class clears it, so from then
    /// on Update returns at once every frame.
    /// </summary>
    private bool inputDisabled;
    /// <summary>
    /// While true, Update hands every frame to UpdateThrowing and skips the normal cursor, path and
    /// interaction handling.
    /// </summary>
    public bool IsThrowing { get; private set; }
    public bool IsChoosingCarryArea { get; private set; }

    /// <summary>
    /// When non-null, the selected cop is forced to the one at CopIndex, and clicks are accepted
    /// only on the action's X,Y cell.
    /// </summary>
    private TutorialAction tutorialAction;
    private Action tutorialActionStartCallback;
    private Action tutorialActionDoneCallback;
    private Transform tutorialObject;

    /// <summary>
    /// Receives the chosen cell, or (-1, -1) when the throw is cancelled or the clicked cell is not
    /// a valid effect area.
    /// </summary>
    private Action<int, int> throwCallback;
    private int throwMinRange;
    private int throwMaxRange;
    private int throwEffectRange;

    /// <summary>
    /// Chooses CanPickup or CanPutDown as the check for a carry click, and enables the green pickup
    /// outline in HighlightObjectOnCursor.
    /// </summary>
    private bool pickingUp;
    private Action<int, int> carryCallback;

    /// <summary>
    /// Gamepad auto-repeat state: the delay between cell steps starts at maxInputTime and shrinks
    /// by inputAcceleration per second of held stick, clamped to [minInputTime, maxInputTime].
    /// Holding for about 0.7 s takes it from 0.4 s down to the 0.05 s floor.
    /// </summary>
    private float timeSinceLastCellChange = 0.0f;
    private float currentInputTime = maxInputTime;

    private const float minInputTime = 0.05f;
    private const float maxInputTime = 0.4f;
    private const float inputAcceleration = 0.5f;

    /// <summary>
    /// Buffer that PathFinder.Search fills in MoveCop, then passed to FollowPath; it is reused on
    /// every move.
    /// </summary>
    private List<CellData> path = new List<CellData>();

    /// <summary>
    /// previousUnit and previousTutorial record what FocusNewUnit last reacted to, so it only
    /// refocuses when either changes.
    /// </summary>
    private TacticsUnit previousUnit = null;
    private TutorialAction previousTutorial = null;
    /// <summary>
    /// firstMove limits the tutorial-style move confirmation to the first successful move;
    /// firstTime skips the camera move on the very first focus.
    /// </summary>
    private bool firstMove = true;
    private bool firstTime = true;

    /// <summary>
    /// Stores the battle and hands it to the map visualizers, the interactive-object manager and
    /// the sniper control.
    /// </summary>
    public void Initailize(Battle battle)
    {
        this.battle = battle;
        this.WalkableVisualizer.Initialize(battle);
        this.PathVisualizer.Initialize(battle);
        this.SafeZoneVisualizer.Initialize(battle);
        this.ThrowVisualizer.Initialize(battle);
        this.ThrowEffectVisualizer.Initialize(battle);
        this.InteractiveObjects.Initialize(battle);
        this.SniperControl.Initialize(battle);
    }

    /// <summary>
    /// Hides every cursor, path and overlay and clears interactive objects. Because inputDisabled
    /// is never reset here, this also permanently stops Update.
    /// </summary>
    public void DisableInputAndVisualization()
    {
        this.inputDisabled = true;
        this.CellCursor.Hide();
        this.SelectedCopCell.Hide();
        this.PathVisualizer.HidePath();
        this.WalkableVisualizer.CanShow = false;
        this.InteractiveObjects.IsVisible = false;
        this.InteractiveObjects.Clear();
        this.SniperControl.FinishSniper();
    }

    /// <summary>
    /// A later call with a null action lifts the tutorial constraints, since SelectTutorialCop and
    /// DoCellInteraction check for null. Changing the action also makes FocusNewUnit refocus, even
    /// on the same cop.
    /// </summary>
    public void SetTutorialAction(TutorialAction action, Transform tutorialObject, Action startCallback, Action doneCallback)
    {
        this.tutorialObject = tutorialObject;
        this.tutorialAction = action;
        this.tutorialActionStartCallback = startCallback;
        this.tutorialActionDoneCallback = doneCallback;
    }

    /// <summary>
    /// Enters throw mode: ranges and callback are stored, the throw area is drawn around the
    /// selected cop, and UpdateThrowing takes over from the next Update. The visualizers decide
    /// which cells are valid.
    /// </summary>
    public void SelectThrowTarget(int minRange, int maxRange, int effectRange, Action<int, int> callback)
    {
        this.IsThrowing = true;

        Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;

        this.throwMinRange = minRange;
        this.throwMaxRange = maxRange;
        this.throwEffectRange = effectRange;
        this.throwCallback = callback;
        this.ThrowVisualizer.ShowThrowArea(cop, this.throwMinRange, this.throwMaxRange);
        this.WalkableVisualizer.CanShow = false;
    }

    /// <summary>
    /// Enters carry mode around the selected cop's grid cell. The cop is dereferenced, so a unit
    /// must be selected.
    /// </summary>
    public void SelectCarryTarget(bool pickingUp, Action<int, int> callback)
    {
        Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;

        IsChoosingCarryArea = true;
        this.pickingUp = pickingUp;
        this.carryCallback = callback;
        this.CarryVisualizer.Show(cop.GridX, cop.GridY);
        this.WalkableVisualizer.CanShow = false;
    }

    /// <summary>
    /// True only when no modal UI is up, the camera is not zooming, and either a gamepad is in use
    /// or the mouse is over the map.
    /// </summary>
    private bool CanShowCursor
    {
        get
        {
            return !this.battle.TacticsUI.ModalUIVisible && (InputManager.UsingGamepad || this.battle.TacticsUI.CursorOnMap) && !this.battle.CameraController.IsDoingZoom;
        }
    }

    /// <summary>
    /// False when no cop is selected, or the selected cop is walking or performing an action.
    /// </summary>
    public bool CanPlayerAct
    {
        get
        {
            Cop copUnit = battle.PhaseController.PlayerPhase.SelectedUnit;

            return copUnit != null && !copUnit.IsMoving && !copUnit.IsExecutingAction;
        }
    }

    private void Start()
    {
        this.CellCursor.SetSize(CellData.CellSize);
        this.SelectedCopCell.SetSize(CellData.CellSize);
        // Starts in the Tactics input map; DoCellInteraction switches to Default while a radial
        // menu is open, and the menu's callback switches back.
        InputManager.CurrentMapCategory = InputMapCategories.Tactics;
    }

    private void Update()
    {
        if (this.inputDisabled || this.battle == null)
        {
            return;
        }

        if (!this.battle.GameStarted)
        {
            return;
        }

        // Once the battle has ended, every frame turns off camera input and hides the path,
        // walkable area, outlines and both cell markers.
        if (this.battle.GameEnded)
        {
            this.battle.CameraController.InputEnabled = false;
            this.PathVisualizer.HidePath();
            this.WalkableVisualizer.CanShow = false;
            OutlineEffectManager.ClearAllAutoOutlines();

            this.CellCursor.Hide();
            this.SelectedCopCell.Hide();

            return;
        }

        // An open window freezes this component entirely and leaves the visuals as they were.
        if (WindowManager.AnyWindowOpen)
        {
            return;
        }
        else if (this.battle.CameraController.IsDoingZoom)
        {
            // During a zoom the path and walkable area are hidden; throw and carry modes are not
            // reached, so they cannot cancel themselves on zoom from here.
            this.PathVisualizer.HidePath();
            this.WalkableVisualizer.CanShow = false;
            return;
        }
        else
        {
            // The camera accepts input only during an active player phase with no modal UI.
            this.battle.CameraController.InputEnabled = this.battle.PhaseController.PlayerPhase.IsActive && !this.battle.TacticsUI.ModalUIVisible;
        }

        // The sub-modes take precedence over normal movement and interaction, and over the sniper
        // check below.
        if (IsThrowing)
        {
            UpdateThrowing();
            return;
        }

        if (IsChoosingCarryArea)
        {
            UpdateCarrying();
            return;
        }

        // While sniper control is active, this method does nothing further.
        if (this.SniperControl.IsControlling)
        {
            return;
        }

        // The walkable area is hidden while the banner is visible.
        this.WalkableVisualizer.CanShow = !this.battle.TacticsUI.Banner.IsVisible;
        // Runs before the controllability check below, so selection changes are still followed
        // when the new cop cannot be controlled.
        FocusNewUnit();

        // If the cop can't be controller
        if (battle.PhaseController.PlayerPhase.SelectedUnit == null || battle.PhaseController.PlayerPhase.IsPrepairing || battle.PhaseController.PlayerPhase.SelectedUnit.IsInSafeZone)
        {
            this.PathVisualizer.HidePath();
            this.CellCursor.Hide();
            this.SelectedCopCell.Hide();
            return;
        }

        Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;

        // While walking, the selection marker tracks the cop's live transform and the path preview
        // is trimmed to that position. Otherwise the marker snaps to the cop's grid cell.
        if (cop.IsMoving)
        {
            this.SelectedCopCell.Show(cop.transform.position);
            this.PathVisualizer.UpdatePath(cop.transform.position);
        }
        else
        {
            this.SelectedCopCell.Show(cop.GridWorldPosition3D);
        }

        // SelectedCell is refreshed only while the cop is idle, so it stays frozen during movement
        // and actions.
        if (!cop.IsMoving && !cop.IsExecutingAction)
        {
            UpdateSelectedCell();

            // UpdateSelectedCell can return null and leave SelectedCell at its old value, so
            // CanShowCursor is checked again here.
            if (this.SelectedCell == null || !CanShowCursor)
            {
                this.CellCursor.Hide();
            }
            else if (!cop.IsExecutingAction && !cop.IsMoving)
            {
                this.CellCursor.Show(this.SelectedCell.PositionWorldSpace3D);
            }

            // A cop that cannot move gets no path preview, but the cursor stays visible.
            if (this.SelectedCell == null || !cop.CanMove || !CanShowCursor)
            {
                this.PathVisualizer.HidePath();
            }
            else if (!cop.IsExecutingAction && !cop.IsMoving)
            {
                this.PathVisualizer.ShowPathTo(this.SelectedCell);
            }

            // Runs on every idle frame, so a tutorial undoes any manual cop switch straight away.
            this.SelectTutorialCop();
            this.DoCellInteraction();
        }

        // Cop cycling is turned off on tutorial levels. Tab is accepted as a keyboard shortcut for
        // NextCop.
        if (!cop.IsMoving && !cop.IsExecutingAction && CanShowCursor && !this.battle.IsTutorialLevel)
        {
            if (InputManager.GetButtonDown(InputActions.NextCop) || Input.GetKeyDown(KeyCode.Tab))
            {
                SelectNextUnit();
            }

            if (InputManager.GetButtonDown(InputActions.PreviousCop))
            {
                SelectPreviousUnit();
            }
        }
    }

    /// <summary>
    /// Forces the selection to the tutorial's cop. CopIndex counts from 1, so a CopIndex of 1
    /// selects PlayerPhase[0].
    /// </summary>
    private void SelectTutorialCop()
    {
        if (this.tutorialAction == null)
        {
            return;
        }

        Cop selectedCop = battle.PhaseController.PlayerPhase.SelectedUnit;
        Cop tutorialCop = battle.PhaseController.PlayerPhase[this.tutorialAction.CopIndex - 1] as Cop;

        if (selectedCop != tutorialCop)
        {
            battle.PhaseController.PlayerPhase.SelectUnit(tutorialCop);
        }
    }

    /// <summary>
    /// Runs each frame in throw mode. A cancel ends the mode with (-1, -1); otherwise the cursor
    /// follows the selected cell, and the effect area is previewed from the selected cop with the
    /// stored ranges.
    /// </summary>
    private void UpdateThrowing()
    {
        // Cancel can come from the Cancel button, the start of a zoom, or the top UI buttons.
        // After it, the walkable area comes back only if no zoom is running.
        if (InputManager.GetButtonDown(InputActions.Cancel) || this.battle.CameraController.IsDoingZoom || this.battle.TacticsUI.InteractingWithTopButtons)
        {
            this.ThrowVisualizer.HideThrowArea();
            this.ThrowEffectVisualizer.HideEffectArea();
            this.throwCallback(-1, -1);
            this.throwCallback = null;
            this.IsThrowing = false;
            this.WalkableVisualizer.CanShow = !this.battle.CameraController.IsDoingZoom;
            return;
        }

        // The return value is ignored; SelectedCell is read instead.
        UpdateSelectedCell();

        if (this.SelectedCell != null)
        {
            this.CellCursor.Show(this.SelectedCell.PositionWorldSpace3D);
            Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;
            this.ThrowEffectVisualizer.ShowEffectArea(cop, this.SelectedCell.PositionX, this.SelectedCell.PositionY, this.throwMinRange, this.throwMaxRange, this.throwEffectRange);

            // Clicking a valid area sends the cell; clicking an invalid one ends the mode just
            // like a cancel. Neither branch runs without a press, so the mode persists.
            if (this.ThrowEffectVisualizer.ValidEffectArea)
            {
                if (ActionButtonPressed())
                {
                    this.ThrowVisualizer.HideThrowArea();
                    this.ThrowEffectVisualizer.HideEffectArea();
                    this.throwCallback(this.SelectedCell.PositionX, this.SelectedCell.PositionY);
                    this.throwCallback = null;
                    this.IsThrowing = false;
                    this.WalkableVisualizer.CanShow = true;
                }
            }
            else if (ActionButtonPressed())
            {
                this.ThrowVisualizer.HideThrowArea();
                this.ThrowEffectVisualizer.HideEffectArea();
                this.throwCallback(-1, -1);
                this.throwCallback = null;
                this.IsThrowing = false;
                this.WalkableVisualizer.CanShow = true;
            }
        }
        else
        {
            this.CellCursor.Hide();
            this.ThrowEffectVisualizer.HideEffectArea();
        }
    }

    /// <summary>
    /// Runs each frame in carry mode. Unlike throwing, a click on a cell that fails CanPickup or
    /// CanPutDown is ignored and the mode stays open; only cancel, zoom or the top buttons end it
    /// with (-1, -1).
    /// </summary>
    private void UpdateCarrying()
    {
        if (InputManager.GetButtonDown(InputActions.Cancel) || this.battle.CameraController.IsDoingZoom || this.battle.TacticsUI.InteractingWithTopButtons)
        {
            FinishSelecingCarryingCell(-1, -1);
            return;
        }

        UpdateSelectedCell();

        if (this.SelectedCell != null)
        {
            this.CellCursor.Show(this.SelectedCell.PositionWorldSpace3D);

            if (ActionButtonPressed())
            {
                Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;

                if (pickingUp)
                {
                    if (battle.Battleground.CanPickup(cop.GridX, cop.GridY, this.SelectedCell.PositionX, this.SelectedCell.PositionY))
                    {
                        // Outlines and the unit overlay are cleared before a pickup, because
                        // HighlightObjectOnCursor drew them for the picked cell.
                        OutlineEffectManager.ClearAllAutoOutlines();
                        this.battle.TacticsUI.UnitOverlayInfo.Hide();
                        FinishSelecingCarryingCell(this.SelectedCell.PositionX, this.SelectedCell.PositionY);
                    }
                }
                else
                {
                    if (battle.Battleground.CanPutDown(cop.GridX, cop.GridY, this.SelectedCell.PositionX, this.SelectedCell.PositionY))
                    {
                        FinishSelecingCarryingCell(this.SelectedCell.PositionX, this.SelectedCell.PositionY);
                    }
                }
            }
        }
        else
        {
            this.CellCursor.Hide();
            this.ThrowEffectVisualizer.HideEffectArea();
        }
    }

    /// <summary>
    /// Single exit for carry mode. The callback runs after the visual is hidden but while
    /// IsChoosingCarryArea is still true; the flag is cleared only after it returns.
    /// </summary>
    private void FinishSelecingCarryingCell(int x, int y)
    {
        this.CarryVisualizer.Hide();
        this.carryCallback(x, y);
        this.carryCallback = null;
        IsChoosingCarryArea = false;
        this.WalkableVisualizer.CanShow = !this.battle.CameraController.IsDoingZoom;
    }

    /// <summary>
    /// Public so other code can refresh the cursor cell, optionally with a plane height for mouse
    /// picking. It returns null without touching SelectedCell when the cursor cannot show, the cop
    /// cannot act, or the camera is panning.
    /// </summary>
    public CellData UpdateSelectedCell(float yOffset = 0.0f)
    {
        if (!CanShowCursor || !CanPlayerAct || this.battle.CameraController.IsPanning)
        {
            return null;
        }

        // Any mouse use, or camera stick input above 0.3, drops the keep-in-view target, so the
        // camera stops chasing the gamepad cursor. Sniper mode keeps its target.
        if (!InputManager.UsingGamepad || this.battle.CameraController.GamepadInput.magnitude > 0.3f)
        {
            if (!this.SniperControl.IsControlling)
            {
                this.battle.CameraController.ResetKeepInViewTarget();
            }
        }

        Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;

        if (InputManager.UsingGamepad)
        {
            // The gamepad cursor starts at the selected cop's cell the first time it has no cell.
            if (this.SelectedCell == null)
            {
                this.SelectedCell = battle.grid.GetCellBy2DCoords(cop.GridX, cop.GridY);
            }

            this.timeSinceLastCellChange += Time.deltaTime;
            Vector2 gridMovement;
            gridMovement.x = InputManager.GetAxisRaw(InputActions.GridHorizontal);
            gridMovement.y = InputManager.GetAxisRaw(InputActions.GridVertical);

            // Below a stick magnitude of 0.5 the input counts as released.
            if (gridMovement.magnitude > 0.5f)
            {
                currentInputTime = Mathf.Clamp(currentInputTime - inputAcceleration * Time.deltaTime, minInputTime, maxInputTime);

                // Example at 60 fps: after a release, currentInputTime is 0.4 and
                // timeSinceLastCellChange is 0.4. The first held frame gives 0.4 + 0.0167 > 0.4 -
                // 0.0083, so the cursor steps at once; later steps wait for the shrinking delay.
                if (this.timeSinceLastCellChange > currentInputTime)
                {
                    this.timeSinceLastCellChange = 0.0f;
                    MoveSelectedCell(gridMovement);
                }
            }
            else
            {
                // Resetting both values makes the next press move immediately and restarts the
                // acceleration.
                this.currentInputTime = maxInputTime;
                this.timeSinceLastCellChange = maxInputTime;
            }
        }
        else
        {
            // Mouse input re-picks the cell every frame; it may become null when the pointer is
            // off the grid.
            this.SelectedCell = GetCellUnderMouseCursor(yOffset);
        }

        HighlightObjectOnCursor();

        return this.SelectedCell;
    }

    public CellData SelectedCell { get; private set; }

    /// <summary>
    /// Maps a stick direction onto a grid step relative to the camera. The camera's up and right
    /// vectors are weighted by the stick, flattened onto the ground and normalised; then the
    /// dominant world axis, x or z, picks the step.
    /// </summary>
    private void MoveSelectedCell(Vector2 direction)
    {
        Vector3 cameraDirection = battle.CameraController.GameCamera.transform.up * direction.y + battle.CameraController.GameCamera.transform.right * direction.x;
        cameraDirection.y = 0.0f;
        cameraDirection.Normalize();

        int newCellX = this.SelectedCell.PositionX;
        int newCellY = this.SelectedCell.PositionY;
        // An axis wins only when it leads by more than 0.2. For example, (0.9, 0, 0.4) steps X by
        // +1 only, while (0.7, 0, 0.7) falls to the diagonal branch and steps both X and Y.
        if (Mathf.Abs(cameraDirection.x) > Mathf.Abs(cameraDirection.z) + 0.2f)
        {
            newCellX += (int)Mathf.Sign(cameraDirection.x);
        }
        else if (Mathf.Abs(cameraDirection.z) > Mathf.Abs(cameraDirection.x) + 0.2f)
        {
            newCellY += (int)Mathf.Sign(cameraDirection.z);
        }
        else
        {
            newCellY += (int)Mathf.Sign(cameraDirection.z);
            newCellX += (int)Mathf.Sign(cameraDirection.x);
        }

        CellData newCell = battle.grid.GetCellBy2DCoords(newCellX, newCellY);
        // A step off the grid returns no cell, and the selection stays where it was.
        if (newCell != null)
        {
            this.SelectedCell = newCell;
        }

        // The camera follows the cursor only while the camera stick is idle, matching the 0.3
        // threshold in UpdateSelectedCell.
        if (InputManager.UsingGamepad && this.SelectedCell != null)
        {
            if (this.battle.CameraController.GamepadInput.magnitude < 0.3f)
            {
                this.battle.CameraController.KeepInView(this.CellCursor.transform);
            }
        }
    }

    /// <summary>
    /// Shows the overlay for any object under the cursor and picks an outline by priority: carry
    /// pickup check, then carrying a unit, then sniper mode, then cops, then enemies. Cases that
    /// set no outline leave existing outlines as they were.
    /// </summary>
    private void HighlightObjectOnCursor()
    {
        Cop cop = battle.PhaseController.PlayerPhase.SelectedUnit;

        if (this.SelectedCell == null || cop == null)
        {
            OutlineEffectManager.ClearAllAutoOutlines();
            this.battle.TacticsUI.UnitOverlayInfo.Hide();
            return;
        }

        TacticsObject obj = battle.Battleground.GetObjectInCell(this.SelectedCell.PositionX, this.SelectedCell.PositionY);

        if (obj == null)
        {
            OutlineEffectManager.ClearAllAutoOutlines();
            this.battle.TacticsUI.UnitOverlayInfo.Hide();
            return;
        }

        this.battle.TacticsUI.UnitOverlayInfo.Show(obj);

        // Green marks a cell the cop can pick up from; any other cell clears outlines.
        if (IsChoosingCarryArea && pickingUp)
        {
            if (battle.Battleground.CanPickup(cop.GridX, cop.GridY, this.SelectedCell.PositionX, this.SelectedCell.PositionY))
            {
                OutlineEffectManager.SetOutlineExclusive(obj.gameObject, null, Color.green);
            }
            else
            {
                OutlineEffectManager.ClearAllAutoOutlines();
            }
        }
        else if (cop.IsCarrying)
        {
            Cop otherCop = obj as Cop;

            if (otherCop != null && !otherCop.IsDead && !otherCop.IsInSafeZone)
            {
                SetOutline(otherCop, Color.white);
            }
            else
            {
                OutlineEffectManager.ClearAllAutoOutlines();
            }
        }
        else if (this.SniperControl.IsControlling)
        {
            // In sniper mode every living, visible enemy is outlined, without the shot-range check
            // used below.
            Enemy enemy = obj as Enemy;
            if (enemy != null && !enemy.IsDead && enemy.IsVisible)
            {
                OutlineEffectManager.SetOutlineExclusive(enemy.gameObject, null, Enemy.OutlineColor);
            }
        }
        else if (obj is Cop)
        {
            Cop otherCop = obj as Cop;

            if (otherCop.CanExecuteActions)
            {
                SetOutline(otherCop, Color.white);
            }
            else
            {
                OutlineEffectManager.ClearAllAutoOutlines();
            }
        }
        else if (obj is Enemy)
        {
            Enemy enemy = obj as Enemy;

            if (!enemy.IsDead && enemy.IsVisible)
            {
                // Enemies are outlined only when CanShoot succeeds with the cop's current shot
                // range.
                if (battle.Battleground.CanShoot(cop, enemy, cop.CurrentShotRange))
                {
                    OutlineEffectManager.SetOutlineExclusive(enemy.gameObject, null, Enemy.OutlineColor);
                }
                else
                {
                    OutlineEffectManager.ClearAllAutoOutlines();
                }
            }
        }
    }

    /// <summary>
    /// Outlines the unit together with what it carries, so both highlight as one. Loot wins when a
    /// unit has both loot and a carried unit.
    /// </summary>
    private void SetOutline(TacticsUnit unit, Color color)
    {
        if (unit.CarryingLoot != null)
        {
            OutlineEffectManager.SetOutlineExclusive(unit.gameObject, unit.CarryingLoot.gameObject, color);
        }
        else if (unit.CarryingUnit != null)
        {
            OutlineEffectManager.SetOutlineExclusive(unit.gameObject, unit.CarryingUnit.gameObject, color);
        }
        else
        {
            OutlineEffectManager.SetOutlineExclusive(unit.gameObject, null, color);
        }
    }

    /// <summary>
    /// Handles a confirm press on SelectedCell. It moves to empty, hidden or dead-body cells, opens
    /// the radial menu for a shootable enemy or for the selected cop itself, switches to another
    /// cop that can act, and refuses unreachable cells.
    /// </summary>
    private void DoCellInteraction()
    {
        if (this.SelectedCell == null)
        {
            return;
        }

        if (!CanShowCursor || !CanPlayerAct)
        {
            return;
        }

        // Just making sure
        Cop selectedCop = battle.PhaseController.PlayerPhase.SelectedUnit;
        if (selectedCop == null || selectedCop.IsMoving || selectedCop.IsExecutingAction)
        {
            return;
        }

        // With a tutorial active, a press on any other cell is refused. On the right cell, the cop
        // is limited to the tutorial's allowed action.
        if (ActionButtonPressed())
        {
            if (tutorialAction != null)
            {
                if (SelectedCell.PositionX != tutorialAction.X || SelectedCell.PositionY != tutorialAction.Y)
                {
                    TacticsCallOuts.Refuse(selectedCop);
                    return;
                }

                selectedCop.SetTutorialAction(tutorialAction.AllowedAction);
            }

            OutlineEffectManager.ClearAllAutoOutlines();
            this.InteractiveObjects.Clear();
            this.battle.TacticsUI.UnitOverlayInfo.Hide();
            // The tutorial's fake-execution flag is passed through to the radial menu.
            bool fakeExecution = tutorialAction != null && tutorialAction.FakeExecution;

            TacticsObject target = battle.Battleground.GetObjectInCell(this.SelectedCell.PositionX, this.SelectedCell.PositionY);

            // Bombs and invisible objects skip to the move branch. There, a hidden object's cell
            // is accepted even when CanUnitStopOnCell rejects it.
            if (target != null && target.IsVisible && !(target is TacticsBomb))
            {
                // Moving to a dead body
                TacticsUnit unit = target as TacticsUnit;
                if (unit != null && unit.IsDead)
                {
                    MoveCop(selectedCop, SelectedCell.PositionX, SelectedCell.PositionY);
                }
                // Attacking
                else if (target is Enemy && !selectedCop.IsCarrying)
                {
                    if (battle.Battleground.CanShoot(selectedCop, target as Enemy, selectedCop.CurrentShotRange))
                    {
                        this.battle.CameraController.SetTarget(target.transform, -this.battle.TacticsUI.RadialMenu.CenterOffset, false, null, 0.0f);
                        List<TacticsAction> actions = selectedCop.GetActions(target);
                        // The input map is Default while the menu is open. Of the four callbacks,
                        // the first restores Tactics; the second and fourth re-enable the walkable
                        // area, release the camera and re-offer interactive objects if action
                        // points remain; the third fires the tutorial start hook; only the fourth
                        // fires the done hook.
                        InputManager.CurrentMapCategory = InputMapCategories.Default;
                        this.WalkableVisualizer.CanShow = false;

                        this.battle.TacticsUI.RadialMenu.Show(actions, null, () =>
                        {
                            InputManager.CurrentMapCategory = InputMapCategories.Tactics;
                        }, () =>
                        {
                            this.WalkableVisualizer.CanShow = true;
                            this.battle.CameraController.ResetTarget();

                            if (selectedCop.ActionPoints > 0)
                            {
                                this.InteractiveObjects.Set(selectedCop);
                            }
                        }, () =>
                        {
                            if (this.tutorialActionStartCallback != null)
                            {
                                this.tutorialActionStartCallback();
                            }
                        }, () =>
                        {
                            this.WalkableVisualizer.CanShow = true;
                            this.battle.CameraController.ResetTarget();

                            if (selectedCop.ActionPoints > 0)
                            {
                                this.InteractiveObjects.Set(selectedCop);
                            }
                            if (this.tutorialActionDoneCallback != null)
                            {
                                this.tutorialActionDoneCallback();
                            }
                        }, fakeExecution);
                    }
                }
                else if (target is Cop)
                {
                    // Clicking the selected cop opens its own action menu. The callbacks match the
                    // enemy case, and the start callback also plays a confirmation callout.
                    if (target == battle.PhaseController.PlayerPhase.SelectedUnit)
                    {
                        this.battle.CameraController.SetTarget(target.transform, -this.battle.TacticsUI.RadialMenu.CenterOffset, false, null, 0.0f);
                        List<TacticsAction> actions = selectedCop.GetActions(target);
                        InputManager.CurrentMapCategory = InputMapCategories.Default;
                        this.WalkableVisualizer.CanShow = false;

                        this.battle.TacticsUI.RadialMenu.Show(actions, null, () =>
                        {
                            InputManager.CurrentMapCategory = InputMapCategories.Tactics;
                        }, () =>
                        {
                            this.battle.CameraController.ResetTarget();

                            if (selectedCop.ActionPoints > 0)
                            {
                                this.InteractiveObjects.Set(selectedCop);
                            }

                            this.WalkableVisualizer.CanShow = true;
                        }, () =>
                        {
                            TacticsCallOuts.Confirmation(target as Cop, battle.IsTutorialLevel);

                            if (this.tutorialActionStartCallback != null)
                            {
                                this.tutorialActionStartCallback();
                            }
                        }, () =>
                        {
                            this.battle.CameraController.ResetTarget();

                            if (selectedCop.ActionPoints > 0)
                            {
                                this.InteractiveObjects.Set(selectedCop);
                            }

                            this.WalkableVisualizer.CanShow = true;

                            if (this.tutorialActionDoneCallback != null)
                            {
                                this.tutorialActionDoneCallback();
                            }
                        }, fakeExecution);
                    }
                    else
                    {
                        Cop otherCop = target as Cop;
                        // A press on another cop switches selection only if that cop is alive, has
                        // action points, is not injured in the torso, and is not stunned;
                        // otherwise nothing happens.
                        if (!otherCop.IsDead && otherCop.HasActionPoints && otherCop.Injury != InjuryBodyParts.Torso && otherCop.RemainingStunnedTurns == 0)
                        {
                            battle.PhaseController.PlayerPhase.SelectUnit(target as Cop);
                        }
                    }
                }
            }
            else
            {
                // This re-reads the same cell as target, so it is null, invisible or a bomb.
                TacticsObject targetObject = battle.Battleground.GetObjectInCell(this.SelectedCell.PositionX, this.SelectedCell.PositionY);

                if (battle.Battleground.CanUnitStopOnCell(this.SelectedCell.PositionX, this.SelectedCell.PositionY) || (targetObject != null && !targetObject.IsVisible))
                {
                    if (this.tutorialActionStartCallback != null)
                    {
                        this.tutorialActionStartCallback();
                    }

                    MoveCop(selectedCop, SelectedCell.PositionX, SelectedCell.PositionY);
                }
                else
                {
                    TacticsCallOuts.Refuse(selectedCop);
                }
            }
        }
    }

    /// <summary>
    /// Finds a path and starts the walk. The search limit is MaxMoveDistance times at most two
    /// action points: with 5 and 3 AP, the limit is 5 * 2 = 10. A cost of 0 is treated as no path
    /// and refused.
    /// </summary>
    private void MoveCop(Cop cop, int x, int y)
    {
        if (!cop.CanMove)
        {
            return;
        }

        SoundEffectManager.PlaySound("TacticsChooseDestination", false, true);

        this.InteractiveObjects.Clear();
        this.PathVisualizer.DestinationSelected();

        CellData cellUnderCop = battle.Battleground.Grid.GetCellBy2DCoords(cop.GridX, cop.GridY);
        CellData targetCell = battle.Battleground.Grid.GetCellBy2DCoords(x, y);

        // Find the cost of moving to the given coordinates and store the path in the given list
        int copMovementRange = cop.MaxMoveDistance * Mathf.Min(cop.ActionPoints, 2);
        float cost = battle.Battleground.PathFinder.Search(cellUnderCop, targetCell, copMovementRange, false, path);

        // Can't move there
        if (cost == 0.0f)
        {
            TacticsCallOuts.Refuse(cop);
            Debug.Log("No path found");
            return;
        }

        // The tutorial flag is passed only for the first successful move this component handles.
        TacticsCallOuts.Confirmation(cop, firstMove && battle.IsTutorialLevel);
        firstMove = false;

        // Decrease move counts by path cost
        int playerMoveCost = PathFinder.GetActionPoints(cost, cop.MaxMoveDistance);
        this.battle.CameraController.SetTarget(cop.transform, -this.battle.TacticsUI.RadialMenu.CenterOffset, false, null, 0.0f);

        this.PathVisualizer.OnCopStartedMoving(cop);

        // The first callback does nothing. The second ends the path display, releases the camera,
        // re-offers interactive objects if action points remain, fires the tutorial done hook, and
        // plays the cover sound when the cop ends in cover.
        cop.FollowPath(path, playerMoveCost, () =>
        {

        }, () =>
        {
            PathVisualizer.OnCopFinishedMoving();

            this.battle.CameraController.ResetTarget();

            if (cop.ActionPoints > 0)
            {
                this.InteractiveObjects.Set(cop);
            }

            if (this.tutorialActionDoneCallback != null)
            {
                this.tutorialActionDoneCallback();
            }

            if (cop.Cover.IsInCover)
            {
                SoundEffectManager.PlaySound3D("TacticsTakeCover", cop.transform.position, 10.0f);
            }
        }, false);
    }

    /// <summary>
    /// A gamepad confirms with Submit; otherwise a mouse click counts, as reported by the tactics
    /// UI.
    /// </summary>
    private bool ActionButtonPressed()
    {
        if (InputManager.UsingGamepad)
        {
            return InputManager.GetButtonDown(InputActions.Submit);
        }

        return this.battle.TacticsUI.CheckMouseClick();
    }

    /// <summary>
    /// Casts the mouse ray onto a horizontal plane at height yOffset and converts the hit point
    /// into a grid cell. That cell may be null when the point is off the grid.
    /// </summary>
    private CellData GetCellUnderMouseCursor(float yOffset)
    {
        Vector3 mousePosition = Input.mousePosition;
        Ray ray = this.battle.CameraController.GameCamera.ScreenPointToRay(mousePosition);

        Plane tilePlane = new Plane(Vector3.up, new Vector3(0.0f, yOffset, 0.0f));

        float rayDistance;
        tilePlane.Raycast(ray, out rayDistance);
        Vector3 mouseRealWorldPosition = ray.GetPoint(rayDistance);

        CellData cell = battle.grid.GetCellByWorldCoords(mouseRealWorldPosition);
        return cell;
    }

    /// <summary>
    /// Reacts when the selected cop or the tutorial action changes. It moves the camera and cursor
    /// to the cop's cell, and offers interactive objects only for a newly selected unit.
    /// </summary>
    private void FocusNewUnit()
    {
        Cop currentSelectedUnit = battle.PhaseController.PlayerPhase.SelectedUnit;
        if (currentSelectedUnit == this.previousUnit)
        {
            // When only the tutorial changed, but the cop is null, cannot act or is busy,
            // previousTutorial is not updated, so the refocus is tried again on later frames.
            if (this.previousTutorial == this.tutorialAction || currentSelectedUnit == null || !currentSelectedUnit.CanExecuteActions || currentSelectedUnit.IsExecutingAction)
            {
                return;
            }
        }

        bool newUnit = this.previousUnit != currentSelectedUnit;

        this.previousUnit = currentSelectedUnit;
        this.previousTutorial = this.tutorialAction;

        if (currentSelectedUnit != null)
        {
            // The first focus, on the first frame of play, leaves the camera where it was.
            if (!this.firstTime)
            {
                this.battle.CameraController.SetTarget(currentSelectedUnit.transform, this.tutorialObject, 0.9f, -this.battle.TacticsUI.RadialMenu.CenterOffset, true, null, 0.3f);
            }

            this.SelectedCell = battle.Battleground.Grid.GetCellBy2DCoords(currentSelectedUnit.GridX, currentSelectedUnit.GridY);
            this.CellCursor.Show(this.SelectedCell.PositionWorldSpace3D);

            if (newUnit)
            {
                this.InteractiveObjects.Set(currentSelectedUnit);
            }
        }
        else
        {
            // Without a selected cop, the cursor cell, interactive objects and overlay are all
            // cleared.
            this.SelectedCell = null;
            this.CellCursor.Hide();

            this.InteractiveObjects.Clear();
            this.battle.TacticsUI.UnitOverlayInfo.Hide();
        }

        this.firstTime = false;
    }

    /// <summary>
    /// Picks the next cop that can act, wrapping around. With four cops and index 3, it checks 0,
    /// 1, 2 and finally 3, so the current cop is the last candidate. An index of -1, meaning
    /// nothing selected, does nothing.
    /// </summary>
    private void SelectNextUnit()
    {
        int index = battle.PhaseController.PlayerPhase.SelectedUnitIndex;
        if (index == -1)
        {
            return;
        }

        int copCount = battle.PhaseController.PlayerPhase.UnitsCount;

        for (int i = 0; i < copCount; i++)
        {
            ++index;

            if (index == copCount)
            {
                index = 0;
            }

            TacticsUnit unit = battle.PhaseController.PlayerPhase[index];

            if (unit.CanExecuteActions)
            {
                battle.PhaseController.PlayerPhase.SelectUnit(unit as Cop);
                break;
            }
        }
    }

    /// <summary>
    /// Mirror of SelectNextUnit going backwards. From index 0 with four cops, it checks 3, 2, 1 and
    /// then 0.
    /// </summary>
    private void SelectPreviousUnit()
    {
        int index = battle.PhaseController.PlayerPhase.SelectedUnitIndex;
        if (index == -1)
        {
            return;
        }

        int copCount = battle.PhaseController.PlayerPhase.UnitsCount;

        for (int i = 0; i < copCount; i++)
        {
            --index;
            if (index < 0)
            {
                index = copCount - 1;
            }
            TacticsUnit unit = battle.PhaseController.PlayerPhase[index];

            if (unit.CanExecuteActions)
            {
                battle.PhaseController.PlayerPhase.SelectUnit(unit as Cop);
                break;
            }
        }
    }
}
