/// <summary>
/// Runs one tactics battle scene from loading to teardown. Start is a Unity coroutine that fills
/// the cop roster when it is empty, then builds doors and windows, the Battleground, the
/// PhaseController, units and objects, input and UI in that order, and begins play only after the
/// intro finishes. Once GameStarted is set, Update drives the phases and the weather each frame.
/// CheckMissionState tests win and loss conditions in a fixed priority and ends the game through
/// EndTheGame, which sets a result flag and raises OnGameEnded. TurnOffAllObjects and
/// DestroyAllObjects hide and then destroy everything the battle created.
/// </summary>
public class Battle : UnityEngine.MonoBehaviour {
    public BattleGrid grid;

    [UnityEngine.SerializeField]
    [UnityEngine.Tooltip("Max turns of this battle. 0 means no limit.")]
    public int MaxTurns;
    /// <summary>
    /// Supplies the door, window, cop slot, enemy, loot, hostage and bomb data that the creation
    /// coroutines read.
    /// </summary>
    public BattleStartData StartData;
    public TacticsInputManager InputManager;
    public TacticsCamera CameraController;
    public TacticsScreenUI TacticsUI;
    [UnityEngine.SerializeField]
    private TacticsMusicManager MusicPlayer;
    [UnityEngine.SpaceAttribute]
    [UnityEngine.SerializeField]
    private TacticsRoof[] Roofs;
    [UnityEngine.SerializeField]
    private string[] WindowPrefabNames;
    [UnityEngine.SerializeField]
    private string[] DoorPrefabNames;
    [UnityEngine.SerializeField]
    public string[] EnemyPrefabNames;
    /// <summary>
    /// When true, each enemy gets a random entry of EnemyPrefabNames instead of the one picked by
    /// its MeshIndex.
    /// </summary>
    [UnityEngine.SerializeField]
    private bool RandomzieEnemies;
    [UnityEngine.SerializeField]
    private TacticsBomb BombPrefab;
    [UnityEngine.SerializeField]
    public UnityEngine.GameObject GeneratorObject;
    [UnityEngine.SerializeField]
    public UnityEngine.GameObject CarObject;
    [UnityEngine.SpaceAttribute]
    [UnityEngine.SerializeField]
    private TacticsFogOfWar FogOfWar;
    [UnityEngine.SerializeField]
    private TacticsRoomLighting RoomLighting;
    [UnityEngine.SerializeField]
    private TacticsFog Fog;
    [UnityEngine.SerializeField]
    public UnityEngine.Transform IntroStart;
    [UnityEngine.SerializeField]
    public UnityEngine.Transform IntroEnd;
    [UnityEngine.SerializeField]
    public bool IsTutorialLevel;
    /// <summary>
    /// Set once the bad-weather switch has happened, so the switch runs at most once per battle.
    /// </summary>
    private bool changedWeather;
    /// <summary>
    /// Kept between 0 and 1; it moves by deltaTime each frame, so a full ramp takes about one
    /// second.
    /// </summary>
    private float snowIntensity;
    /// <summary>
    /// True while ChangeWeatherCoroutine runs; UpdateWeather does nothing during that time.
    /// </summary>
    private bool changingWeather;
    [UnityEngine.SerializeField]
    private int TurnsTillBadWeather = -1;
    /// <summary>
    /// Applied to the camera snow at Start; a value of 0 also clears existing snow, and the value
    /// is passed to the intro camera.
    /// </summary>
    public float SnowRate = 1f;
    public float SnowSpeed = 1f;
    [UnityEngine.SerializeField]
    public int MaxOffensiveEnemies = 3;
    [UnityEngine.SerializeField]
    public int MaxCarefulEnemies = 3;
    /// <summary>
    /// Used only when no cops are assigned and the level is not a tutorial: a non-empty value
    /// replaces the tactics Id and decides how many test cops are drafted.
    /// </summary>
    [UnityEngine.SerializeField]
    private string TacticsTestId = string.Empty;
    /// <summary>
    /// Keyed by grid edge index; filled in CreateDoorAndWindows and passed to the Battleground.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, TacticsDoorWindow> windows = new System.Collections.Generic.Dictionary<int, TacticsDoorWindow>();
    private System.Collections.Generic.Dictionary<int, TacticsDoor> doors = new System.Collections.Generic.Dictionary<int, TacticsDoor>();
    /// <summary>
    /// Prefab caches keyed by prefab name, so each unit prefab is loaded from the asset bundle only
    /// once per battle.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, TacticsUnit> CopPrefabs = new System.Collections.Generic.Dictionary<string, TacticsUnit>();
    public System.Collections.Generic.Dictionary<string, TacticsUnit> EnemyPrefabs = new System.Collections.Generic.Dictionary<string, TacticsUnit>();
    /// <summary>
    /// The snow rate used outside the enemy phase. After the weather change it takes the raised
    /// final rate, so later enemy-phase ramps start from that higher base.
    /// </summary>
    private float regularSnowRate = 0.15f;

    public Battle() {
    }

    public PhaseController PhaseController {
        get;
        private set;
    }

    public Battleground Battleground {
        get;
        private set;
    }

    public bool Initialized {
        get;
        private set;
    }

    public bool GameStarted {
        get;
        private set;
    }

    public bool MissionFailed {
        get;
        private set;
    }

    public bool MissionSuccessfull {
        get;
        private set;
    }

    public bool Retreated {
        get;
        private set;
    }

    public bool GameEnded {
        get {
            return MissionSuccessfull || MissionFailed;
        }
    }

    /// <summary>
    /// Raised from EndTheGame every time it runs.
    /// </summary>
    public event System.Action OnGameEnded;

    public bool BadWeather {
        get;
        private set;
    }

    public bool IsTestMode {
        get;
        private set;
    }

    public TacticsCircusMission CircusMission {
        get;
        private set;
    }

    public bool UsedTriangulation {
        get;
        set;
    }

    /// <summary>
    /// Static so other code can check it without a Battle reference; Start sets it and OnDestroy
    /// clears it.
    /// </summary>
    public static bool IsInTacticsMode {
        get;
        private set;
    }

    /// <summary>
    /// Returns early once a result exists, so this path reports an outcome only once.
    /// </summary>
    public void CheckMissionState() {
        if (MissionFailed || MissionSuccessfull) {
            return;
        }
        // When a circus mission exists, it decides the whole outcome and none of the checks below
        // run.
        if (CircusMission != null) {
            CircusMission.CheckMissionState();
            return;
        }
        if (this.Battleground.ExplodedBombs > 0) {
            EndTheGame(false);
            return;
        }
        // The Count guard stops maps without bombs from winning here, because their ActiveBombs is
        // also 0.
        if (this.Battleground.Bombs.Count > 0 && this.Battleground.ActiveBombs == 0) {
            EndTheGame(true);
            return;
        }
        if (this.Battleground.HostagesKilled > 0) {
            EndTheGame(false);
            return;
        }
        // When the turn limit runs out, every undefused bomb is exploded before the loss is
        // recorded.
        if (this.PhaseController.HasTurnLimit && this.PhaseController.TurnsLeft == 0) {
            foreach (TacticsBomb a in this.Battleground.Bombs) {
                if (!a.IsDefused) {
                    a.Exploded();
                }
            }
            EndTheGame(false);
            return;
        }
        // When an enemy leader exists, its death is a loss, and its state decides victory: for the
        // "WOODSMEN" id it must reach a safe zone, for every other id it must be arrested.
        if ((UnityEngine.Object)this.PhaseController.EnemyPhase.Leader != (UnityEngine.Object)null) {
            if (this.PhaseController.EnemyPhase.Leader.IsDead) {
                EndTheGame(false);
                return;
            }
            if (GameManager.State.Tactics.Id == "WOODSMEN") {
                if (this.PhaseController.EnemyPhase.Leader.IsInSafeZone) {
                    EndTheGame(true);
                    return;
                }
            } else if (this.PhaseController.EnemyPhase.Leader.IsArrested) {
                EndTheGame(true);
                return;
            }
        }
        // Counts cops still able to act; dead, safe-zone and Torso-injured units are excluded. For
        // example, three cops where one died, one escaped and one has a Torso injury give c = 0,
        // which is a loss.
        int c = 0;
        for (int d = 0; d < this.PhaseController.PlayerPhase.UnitsCount; d++) {
            TacticsUnit e = this.PhaseController.PlayerPhase[d];
            if (e.IsDead || e.IsInSafeZone || e.Injury == InjuryBodyParts.Torso) {
                continue;
            }
            c++;
        }
        if (c == 0) {
            EndTheGame(false);
            return;
        }
        // With a leader present, victory comes only from the leader checks above, so remaining
        // enemies are not counted.
        if ((UnityEngine.Object)this.PhaseController.EnemyPhase.Leader != (UnityEngine.Object)null) {
            return;
        }
        // Enemies still waiting to spawn prevent a win even if none are currently active.
        if (this.PhaseController.EnemyPhase.NumLeftToSpawn > 0) {
            return;
        }
        // Any enemy that is not dead, in a safe zone, arrested or Torso-injured keeps the battle
        // going; zero such enemies is a win.
        int f = 0;
        for (int g = 0; g < this.PhaseController.EnemyPhase.UnitsCount; g++) {
            Enemy h = (object)this.PhaseController.EnemyPhase[g] as Enemy;
            if (h.IsDead || h.IsInSafeZone || h.IsArrested || h.Injury == InjuryBodyParts.Torso) {
                continue;
            }
            f++;
        }
        if (f == 0) {
            EndTheGame(true);
        }
    }

    /// <summary>
    /// Wins when the enemy phase reports from OnSirenUsed that the siren resolved the battle.
    /// </summary>
    public void UseSiren() {
        if (this.PhaseController.EnemyPhase.OnSirenUsed()) {
            EndTheGame(true);
        }
    }

    /// <summary>
    /// Retreated is set before the failure, so a retreat can be told apart from other losses.
    /// </summary>
    public void Retreat() {
        Retreated = true;
        EndTheGame(false);
    }

    /// <summary>
    /// Both helpers skip a game that already has a result, so OnGameEnded is not raised twice
    /// through them.
    /// </summary>
    public void WinTheGame() {
        if (MissionFailed || MissionSuccessfull) {
            return;
        }
        EndTheGame(true);
    }

    public void LoseTheGame() {
        if (MissionFailed || MissionSuccessfull) {
            return;
        }
        EndTheGame(false);
    }

    /// <summary>
    /// Stops coroutines and deactivates the camera and input roots, the UI panels, every
    /// battleground object, door and window, and finally this battle's own root.
    /// </summary>
    public void TurnOffAllObjects() {
        CameraController.StopAllCoroutines();
        ((UnityEngine.Component)((UnityEngine.Component)CameraController).transform.root).gameObject.SetActive(false);
        this.InputManager.StopAllCoroutines();
        ((UnityEngine.Component)((UnityEngine.Component)this.InputManager).transform.root).gameObject.SetActive(false);
        TacticsUI.StopAllCoroutines();
        ((UnityEngine.Component)TacticsUI.OverlayInfo).gameObject.SetActive(false);
        ((UnityEngine.Component)TacticsUI.TopPanel).gameObject.SetActive(false);
        ((UnityEngine.Component)TacticsUI.Banner).gameObject.SetActive(false);
        ((UnityEngine.Component)TacticsUI.RadialMenu).gameObject.SetActive(false);
        ((UnityEngine.Component)TacticsUI.UnitList).gameObject.SetActive(false);
        ((UnityEngine.Component)TacticsUI.CommandCenter).gameObject.SetActive(false);
        ((UnityEngine.Component)TacticsUI.UnitOverlayInfo).gameObject.SetActive(false);
        ((UnityEngine.Component)TacticsUI.CrossHair).gameObject.SetActive(false);
        // Unity's overloaded comparison treats destroyed objects as null, so entries that were
        // already destroyed are skipped.
        foreach (TacticsObject a in this.Battleground.Objects) {
            if ((UnityEngine.Object)a != (UnityEngine.Object)null) {
                a.StopAllCoroutines();
                ((UnityEngine.Component)a).gameObject.SetActive(false);
            }
        }
        foreach (System.Collections.Generic.KeyValuePair<int, TacticsDoor> c in doors) {
            c.Value.StopAllCoroutines();
            ((UnityEngine.Component)c.Value).gameObject.SetActive(false);
        }
        foreach (System.Collections.Generic.KeyValuePair<int, TacticsDoorWindow> e in windows) {
            e.Value.StopAllCoroutines();
            ((UnityEngine.Component)e.Value).gameObject.SetActive(false);
        }
        base.StopAllCoroutines();
        ((UnityEngine.Component)base.transform.root).gameObject.SetActive(false);
        // A new GameObject carrying an AudioListener is created; it stays active after the battle
        // roots are switched off.
        new UnityEngine.GameObject("AudioListener", new System.Type[]{typeof(UnityEngine.AudioListener)});
    }

    /// <summary>
    /// A coroutine: it hides everything, waits one frame, then destroys the same set of objects and
    /// ends with this battle's own root.
    /// </summary>
    public System.Collections.IEnumerator DestroyAllObjects() {
        TurnOffAllObjects();
        yield return null;
        UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)((UnityEngine.Component)CameraController).transform.root).gameObject);
        UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)((UnityEngine.Component)this.InputManager).transform.root).gameObject);
        foreach (TacticsObject a in this.Battleground.Objects) {
            if ((UnityEngine.Object)a != (UnityEngine.Object)null) {
                UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)a).gameObject);
            }
        }
        foreach (System.Collections.Generic.KeyValuePair<int, TacticsDoor> b in doors) {
            UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)b.Value).gameObject);
        }
        foreach (System.Collections.Generic.KeyValuePair<int, TacticsDoorWindow> c in windows) {
            UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)c.Value).gameObject);
        }
        UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)((UnityEngine.Component)this).transform.root).gameObject);
        // Managed garbage is collected first, so assets held only by the destroyed objects can be
        // released by UnloadUnusedAssets.
        System.GC.Collect();
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Does no already-ended check itself; callers that need one test MissionFailed and
    /// MissionSuccessfull first.
    /// </summary>
    private void EndTheGame(bool success) {
        if (success) {
            MissionSuccessfull = true;
            if ((object)OnGameEnded != null) {
                OnGameEnded();
            }
        } else {
            MissionFailed = true;
            if ((object)OnGameEnded != null) {
                OnGameEnded();
            }
        }
    }

    /// <summary>
    /// The order matters here. Doors and windows must exist before the Battleground receives their
    /// dictionaries, and the PhaseController must exist before CreateUnits adds units to its
    /// phases. Input and UI are loaded after all units and objects exist.
    /// </summary>
    private System.Collections.IEnumerator Start() {
        IsInTacticsMode = true;
        ScreenFade.FadeOut(null);
        CameraController.Snow.Rate = SnowRate;
        CameraController.Snow.SpeedMultiplier = SnowSpeed;
        if (SnowRate == 0f) {
            CameraController.Snow.ClearSnow();
        }
        TacticsDatabase.Preload();
        if (IsTutorialLevel) {
            GameManager.InitializeColdOpen();
        }
        // The roster is filled only when nothing chose cops beforehand.
        if (GameManager.State.Tactics.Cops.Count == 0) {
            if (IsTutorialLevel) {
                // Only the first three employees are considered, and dead or injured ones are
                // skipped, so the tutorial can start with fewer than three cops.
                for (int a = 0; a < GameManager.State.Employees.Count && a < 3; a++) {
                    Employee b = GameManager.State.Employees[a];
                    if (b.IsDead || b.Injured) {
                    } else {
                        GameManager.State.Tactics.Cops.Add(b);
                        b.Stats.IsDrunk = false;
                    }
                }
            } else {
                // Test mode drafts fit employees up to two caps: c for cops whose Gender value is
                // 0, d for Female cops. For example, "PoliceStation" gives c = 6 and d = 4, so the
                // loop stops at 10 cops.
                IsTestMode = true;
                if (!string.IsNullOrEmpty(TacticsTestId)) {
                    GameManager.State.Tactics.Id = TacticsTestId;
                }
                int c = TacticsTestId == "WINTERNIGHTS" || TacticsTestId == "TACTICS0007" || TacticsTestId == "TIEASSAULT" ? 4 : 2;
                if (TacticsTestId == "PoliceStation") {
                    c = 6;
                }
                int d = TacticsTestId == "PoliceStation" ? 4 : 2;
                int e = 0;
                int f = 0;
                for (int g = 0; g < GameManager.State.Employees.Employees.Count && GameManager.State.Tactics.Cops.Count < c + d; g++) {
                    Employee h = GameManager.State.Employees.Employees[g];
                    if (h.Injured || h.IsDead || h.IsFired || h.Stats.IsDrunk) {
                    } else {
                        // The cap check uses Gender value 0, but f is incremented for every
                        // non-Female cop.
                        if (h.Gender == GenderTypes.Female && e == d || (int)h.Gender == 0 && f == c) {
                            continue;
                        }
                        GameManager.State.Tactics.Cops.Add(h);
                        if (h.Gender == GenderTypes.Female) {
                            e++;
                        } else {
                            f++;
                        }
                        // Each of the four items is added with 50% chance while the cop holds
                        // fewer than 4 items. For example, a cop with 2 items that gains Baton and
                        // PepperSpray reaches 4, and every later roll is skipped.
                        if (UnityEngine.Random.value < 0.5f && h.Items.Count < 4) {
                            h.Items.Add(TacticsItems.Baton);
                        }
                        if (UnityEngine.Random.value < 0.5f && h.Items.Count < 4) {
                            h.Items.Add(TacticsItems.PepperSpray);
                        }
                        if (UnityEngine.Random.value < 0.5f && h.Items.Count < 4) {
                            h.Items.Add(TacticsItems.Shocker);
                        }
                        if (UnityEngine.Random.value < 0.5f && h.Items.Count < 4) {
                            h.Items.Add(TacticsItems.StunGrenade);
                        }
                        // Taser and TaserCartridge are added as a pair, so this requires fewer
                        // than 3 items and the total still ends at most at 4.
                        if (UnityEngine.Random.value < 0.5f && h.Items.Count < 3) {
                            h.Items.Add(TacticsItems.Taser);
                            h.Items.Add(TacticsItems.TaserCartridge);
                        }
                    }
                }
            }
        }
        // Tutorial loadouts index employees 0 to 2 directly, so at least three employees must
        // exist.
        if (IsTutorialLevel) {
            yield return GameAssetBundleManager.WaitWhileLoading();
            BaseWindowSingleton<GenericMessageWindow>.PreloadWindow();
            GameManager.State.Employees.Employees[0].Items.Add(TacticsItems.Baton);
            GameManager.State.Employees.Employees[1].Items.Add(TacticsItems.Taser);
            GameManager.State.Employees.Employees[1].Items.Add(TacticsItems.TaserCartridge);
            GameManager.State.Employees.Employees[2].Items.Add(TacticsItems.PepperSpray);
        }
        yield return CreateDoorAndWindows();
        this.Battleground = new Battleground(this, grid, Roofs, doors, windows, FogOfWar, RoomLighting);
        this.PhaseController = new PhaseController(TeamSide.Player, MaxTurns, this);
        yield return CreateUnits();
        yield return CreateObjects();
        // The camera is initialized only after units and objects exist.
        CameraController.Initialize(this);
        yield return GameAssetBundleManager.WaitWhileLoading();
        // The input manager is loaded from the asset bundle, instantiated and initialized with
        // this battle, replacing whatever was assigned in the inspector.
        AssetBundleLoadAssetOperation inputmanagerRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, "TacticsInput");
        yield return inputmanagerRequest;
        TacticsInputManager inputmanagerPrefab = ((object)inputmanagerRequest.asset as UnityEngine.GameObject).GetComponent<TacticsInputManager>();
        this.InputManager = UnityEngine.Object.Instantiate<TacticsInputManager>(inputmanagerPrefab);
        this.InputManager.Initailize(this);
        yield return GameAssetBundleManager.WaitWhileLoading();
        AssetBundleLoadAssetOperation tacticsUIPrefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, "TacticsUI");
        yield return tacticsUIPrefabRequest;
        TacticsUIHandler tacticsUIPrefab = ((object)tacticsUIPrefabRequest.asset as UnityEngine.GameObject).GetComponent<TacticsUIHandler>();
        TacticsUIHandler tacticsUIHandler = UnityEngine.Object.Instantiate<TacticsUIHandler>(tacticsUIPrefab);
        ((UnityEngine.Component)tacticsUIHandler.TacticsTutorial).gameObject.SetActive(IsTutorialLevel);
        if (IsTutorialLevel) {
            tacticsUIHandler.TacticsTutorial.Initialize(this, MusicPlayer);
        }
        tacticsUIHandler.TacticsTutorialHint.Initialize(this);
        TacticsUI = tacticsUIHandler.TacticsUI;
        TacticsUI.Initialize(this);
        // Only the "TIEASSAULT" id creates a circus mission; once set, CheckMissionState delegates
        // to it.
        if (GameManager.State.Tactics.Id == "TIEASSAULT") {
            CircusMission = new TacticsCircusMission(this);
        }
        CameraController.InitializeIntro(IntroStart.position, SnowRate);
        // Waits one frame after building the UI before the first full battleground update.
        yield return null;
        this.Battleground.UpdateAll();
        ScreenFade.FadeIn(null);
        IsInTacticsMode = true;
        Initialized = true;
        PresenceManager.UpdatePresence();
        // With no IntroEnd set, the intro camera ends on the first player unit that will move.
        UnityEngine.Vector3 introEnd = (UnityEngine.Object)IntroEnd != (UnityEngine.Object)null ? IntroEnd.position : ((UnityEngine.Component)this.PhaseController.PlayerPhase.FirstUnitToMove).transform.position;
        // In the tutorial, cops 1 and 2 get ForceOpen and cop 0 gets LockPick, the unit list is
        // hidden and the intro starts at once. Otherwise the start screen shows the cops first. In
        // both paths StartTheGame runs only when the intro coroutine finishes.
        if (IsTutorialLevel) {
            global::InputManager.CurrentMapCategory = InputMapCategories.Tactics;
            for (int i = 1; i < 3; i++) {
                ((object)this.PhaseController.PlayerPhase[i] as Cop).Skills.Add(TacticsSkills.ForceOpen);
            }
            ((object)this.PhaseController.PlayerPhase[0] as Cop).Skills.Add(TacticsSkills.LockPick);
            ((UnityEngine.Component)TacticsUI.UnitList).gameObject.SetActive(false);
            base.StartCoroutine(CameraController.IntroCoroutine(IntroStart.position, introEnd, SnowRate, 5f, new System.Action(() => {
                StartTheGame();
            })));
        } else {
            // The blur is forced on while the start screen is open and released when its confirm
            // callback runs.
            CameraController.CameraBlur.OverrideBlurred = true;
            System.Collections.Generic.List<Cop> k = new System.Collections.Generic.List<Cop>();
            foreach (Cop l in this.Battleground.Cops) {
                k.Add(l);
            }
            BaseWindowSingleton<TacticsStartScreen>.Instance.Show(k, new System.Action(() => {
                CameraController.CameraBlur.OverrideBlurred = false;
                base.StartCoroutine(CameraController.IntroCoroutine(IntroStart.position, introEnd, SnowRate, 5f, new System.Action(() => {
                    StartTheGame();
                })));
            }));
        }
    }

    /// <summary>
    /// Setting GameStarted last lets Update and UpdateWeather start working only after the phases
    /// have begun.
    /// </summary>
    private void StartTheGame() {
        this.Battleground.UpdateAllRoofs();
        this.PhaseController.StartGame();
        GameStarted = true;
    }

    private void Update() {
        if (!GameStarted) {
            return;
        }
        this.PhaseController.Update(UnityEngine.Time.deltaTime);
        UpdateWeather();
    }

    /// <summary>
    /// A test-mode battle clears the tactics state on exit, so drafted test cops do not carry over;
    /// this happens only if GameManager is still initialized.
    /// </summary>
    private void OnDestroy() {
        if (IsTestMode && GameManager.GameInitialized) {
            GameManager.State.Tactics.Clear();
        }
        IsInTacticsMode = false;
    }

    /// <summary>
    /// Only entries marked IsGenerated become objects. An empty prefab name list logs an error and
    /// abandons the rest of that loop. Each prefab is chosen by MeshIndex and loaded per entry. A
    /// later entry with the same EdgeIndex replaces the earlier one in the dictionary.
    /// </summary>
    private System.Collections.IEnumerator CreateDoorAndWindows() {
        foreach (DoorData doorData in StartData.DoorData) {
            if (!doorData.IsGenerated) {
                continue;
            }
            if (DoorPrefabNames.Length == 0) {
                UnityEngine.Debug.LogError((object)"No prefabs are set for doors.");
                break;
            }
            yield return GameAssetBundleManager.WaitWhileLoading();
            AssetBundleLoadAssetOperation prefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, DoorPrefabNames[doorData.MeshIndex]);
            yield return prefabRequest;
            TacticsDoor prefab = ((object)prefabRequest.asset as UnityEngine.GameObject).GetComponent<TacticsDoor>();
            TacticsDoor door = UnityEngine.Object.Instantiate<TacticsDoor>(prefab);
            door.Initialize(grid, doorData.EdgeIndex, doorData.OpensFromBehind, doorData.Direction);
            doors[doorData.EdgeIndex] = door;
            yield return null;
        }
        foreach (WindowData windowData in StartData.WindowData) {
            if (!windowData.IsGenerated) {
                continue;
            }
            if (WindowPrefabNames.Length == 0) {
                UnityEngine.Debug.LogError((object)"No prefabs are set for windows.");
                break;
            }
            yield return GameAssetBundleManager.WaitWhileLoading();
            AssetBundleLoadAssetOperation prefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, WindowPrefabNames[windowData.MeshIndex]);
            yield return prefabRequest;
            TacticsDoorWindow prefab = ((object)prefabRequest.asset as UnityEngine.GameObject).GetComponent<TacticsDoorWindow>();
            TacticsDoorWindow window = UnityEngine.Object.Instantiate<TacticsDoorWindow>(prefab);
            window.Initialize(grid, windowData.EdgeIndex);
            windows[windowData.EdgeIndex] = window;
            yield return null;
        }
    }

    /// <summary>
    /// Cop i takes the start slot for index i; a missing slot logs an error and skips that cop. The
    /// prefab name comes from body and gender: for example, Skinny with gender value 0 gives
    /// "CopMaleThin", and body value 0 with another gender gives "CopFemale". Each unit is added to
    /// its phase and to the Battleground, with one frame yielded per unit.
    /// </summary>
    private System.Collections.IEnumerator CreateUnits() {
        CharacterCustomizer.ResetRandomization();
        {
            int i = 0;
            while (i < GameManager.State.Tactics.Cops.Count) {
                CopData copData = StartData.GetCopDataForSlotIndex(i);
                if (copData == null) {
                    UnityEngine.Debug.LogError((object)("No slot found for cop with index: " + i));
                } else {
                    Employee employee = GameManager.State.Tactics.Cops[i];
                    string prefabName = null;
                    if (employee.Body == BodyTypes.Skinny) {
                        prefabName = (int)employee.Gender == 0 ? "CopMaleThin" : "CopFemaleThin";
                    } else if ((int)employee.Body == 0) {
                        prefabName = (int)employee.Gender == 0 ? "CopMale" : "CopFemale";
                    } else if (employee.Body == BodyTypes.Fat) {
                        prefabName = (int)employee.Gender == 0 ? "CopMaleFat" : "CopFemaleFat";
                    }
                    TacticsUnit prefab = null;
                    if (!CopPrefabs.TryGetValue(prefabName, out prefab)) {
                        yield return GameAssetBundleManager.WaitWhileLoading();
                        AssetBundleLoadAssetOperation prefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, prefabName);
                        yield return prefabRequest;
                        prefab = ((object)prefabRequest.asset as UnityEngine.GameObject).GetComponent<TacticsUnit>();
                        CopPrefabs[prefabName] = prefab;
                    }
                    TacticsUnit unit = CreateUnit(copData.X, copData.Y, employee, prefab);
                    this.PhaseController.PlayerPhase.AddUnit(unit);
                    this.Battleground.AddObject(unit);
                    yield return null;
                }
                i++;
            }
        }
        {
            int i = 0;
            while (i < StartData.EnemyDataList.Count) {
                EnemyData enemyData = StartData.EnemyDataList[i];
                // With randomization off, MeshIndex must be a valid index into EnemyPrefabNames.
                string prefabName = RandomzieEnemies ? EnemyPrefabNames[UnityEngine.Random.Range(0, EnemyPrefabNames.Length)] : EnemyPrefabNames[enemyData.MeshIndex];
                TacticsUnit prefab = null;
                if (!EnemyPrefabs.TryGetValue(prefabName, out prefab)) {
                    yield return GameAssetBundleManager.WaitWhileLoading();
                    AssetBundleLoadAssetOperation prefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, prefabName);
                    yield return prefabRequest;
                    prefab = ((object)prefabRequest.asset as UnityEngine.GameObject).GetComponent<TacticsUnit>();
                    EnemyPrefabs[prefabName] = prefab;
                }
                TacticsUnit unit = CreateUnit(enemyData.EnemySource.PositionX, enemyData.EnemySource.PositionY, null, prefab);
                this.PhaseController.EnemyPhase.AddUnit(unit);
                this.Battleground.AddObject(unit);
                yield return null;
                i++;
            }
        }
    }

    /// <summary>
    /// The unit is placed on the cell's world position and takes its rotation from the cell's
    /// content rotation. It is then initialized according to its runtime type: a Cop gets the
    /// employee, and an Enemy gets the start data looked up for its cell; employee is null for
    /// enemies.
    /// </summary>
    private TacticsUnit CreateUnit(int x, int y, Employee employee, TacticsUnit template) {
        TacticsUnit a = UnityEngine.Object.Instantiate<TacticsUnit>(template);
        ((UnityEngine.Component)a).transform.position = CellData.GetCellWorldPos3D(x, y);
        CellData b = grid.GetCellBy2DCoords(x, y);
        ((UnityEngine.Component)a).transform.rotation = b.ContentRotation;
        a.GridX = x;
        a.GridY = y;
        if ((object)a is Cop) {
            ((object)a as Cop).Initialize(employee, this);
        } else if ((object)a is Enemy) {
            ((object)a as Enemy).Initialize(this, StartData.GetEnemyDataForCell(b));
        }
        return a;
    }

    /// <summary>
    /// Creates loot boxes, hostages, bombs and traps in that order, yielding a frame after each
    /// one. The loot box and trap prefabs are loaded lazily once and reused, the hostage prefab is
    /// requested for every hostage, and bombs use the serialized BombPrefab.
    /// </summary>
    private System.Collections.IEnumerator CreateObjects() {
        TacticsLootBox lootBoxPrefab = null;
        foreach (TacticsLootData lootData in StartData.LootDataList) {
            if ((UnityEngine.Object)lootBoxPrefab == (UnityEngine.Object)null) {
                yield return GameAssetBundleManager.WaitWhileLoading();
                AssetBundleLoadAssetOperation prefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, "LootBox");
                yield return prefabRequest;
                lootBoxPrefab = ((object)prefabRequest.asset as UnityEngine.GameObject).GetComponent<TacticsLootBox>();
            }
            TacticsLootBox loot = UnityEngine.Object.Instantiate<TacticsLootBox>(lootBoxPrefab);
            loot.Initialize(lootData, this);
            this.Battleground.AddObject(loot);
            yield return null;
        }
        {
            int i = 0;
            while (i < StartData.HostageList.Count) {
                TacticsHostageData data = StartData.HostageList[i];
                yield return GameAssetBundleManager.WaitWhileLoading();
                AssetBundleLoadAssetOperation prefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, "HostageFemale");
                yield return prefabRequest;
                Hostage prefab = ((object)prefabRequest.asset as UnityEngine.GameObject).GetComponent<Hostage>();
                Hostage hostage = UnityEngine.Object.Instantiate<Hostage>(prefab);
                hostage.Initialize(this, data.X, data.Y);
                this.Battleground.AddObject(hostage);
                yield return null;
                i++;
            }
        }
        {
            int i = 0;
            while (i < StartData.BombList.Count) {
                TacticsBombData data = StartData.BombList[i];
                TacticsBomb bomb = UnityEngine.Object.Instantiate<TacticsBomb>(BombPrefab);
                bomb.Initialize(this, grid.GetCellBy2DCoords(data.X, data.Y));
                this.Battleground.AddObject(bomb);
                yield return null;
                i++;
            }
        }
        // A trap is created for each grid cell whose Content is Trap.
        TacticsTrap trapPrefab = null;
        CellData[] cells = grid.cells;
        {
            int i = 0;
            while (i < cells.Length) {
                if (cells[i].Content == CellContent.Trap) {
                    if ((UnityEngine.Object)trapPrefab == (UnityEngine.Object)null) {
                        yield return GameAssetBundleManager.WaitWhileLoading();
                        AssetBundleLoadAssetOperation prefabRequest = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.TacticsShared, "Trap");
                        yield return prefabRequest;
                        trapPrefab = ((object)prefabRequest.asset as UnityEngine.GameObject).GetComponent<TacticsTrap>();
                    }
                    TacticsTrap trap = UnityEngine.Object.Instantiate<TacticsTrap>(trapPrefab);
                    trap.Initialize(this.Battleground, cells[i]);
                    this.Battleground.AddObject(trap);
                    yield return null;
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Snow follows the active phase. snowIntensity rises during the enemy phase and falls
    /// otherwise, and the rate is lerped between regularSnowRate and 1. For example, an intensity
    /// of 0.5 with a base of 0.15 gives 0.575. The bad-weather switch is then tested.
    /// </summary>
    private void UpdateWeather() {
        if (changingWeather || !GameStarted) {
            return;
        }
        if (this.PhaseController.EnemyPhase.IsActive) {
            snowIntensity += UnityEngine.Time.deltaTime;
        } else {
            snowIntensity -= UnityEngine.Time.deltaTime;
        }
        snowIntensity = UnityEngine.Mathf.Clamp01(snowIntensity);
        CameraController.Snow.Rate = UnityEngine.Mathf.Lerp(regularSnowRate, 1f, snowIntensity);
        // The switch fires once, on the first frame where TurnNumber exceeds TurnsTillBadWeather;
        // it refreshes the battleground with BadWeather set and starts the fog ramp.
        if (TurnsTillBadWeather == -1 || changedWeather) {
            return;
        }
        if (this.PhaseController.TurnNumber <= TurnsTillBadWeather) {
            return;
        }
        changedWeather = true;
        BadWeather = true;
        this.Battleground.UpdateAll();
        base.StartCoroutine(ChangeWeatherCoroutine());
    }

    /// <summary>
    /// multiplier grows from 1 to about 2 by deltaTime, so the ramp lasts roughly one second. Fog
    /// amount, height and both speeds scale up to about double their starting values. Snow follows
    /// base × (1 + (multiplier − 1) × 2): with a base of 0.15 it ends near 0.45, three times the
    /// base.
    /// </summary>
    private System.Collections.IEnumerator ChangeWeatherCoroutine() {
        changingWeather = true;
        float fogAmount = Fog.FogAmount;
        float fogHeight = Fog.FogHeight;
        UnityEngine.Vector2 fogSpeed = Fog.FogSpeed;
        UnityEngine.Vector2 fogSpeed2 = Fog.FogSpeed2;
        float snow = regularSnowRate;
        float multiplier = 1f;
        while (multiplier < 2f) {
            multiplier += UnityEngine.Time.deltaTime;
            Fog.FogAmount = fogAmount * multiplier;
            Fog.FogHeight = fogHeight * multiplier;
            Fog.FogSpeed = fogSpeed * multiplier;
            Fog.FogSpeed2 = fogSpeed2 * multiplier;
            CameraController.Snow.Rate = snow * (1f + (multiplier - 1f) * 2f);
            yield return null;
        }
        // The final rate becomes the new base used by UpdateWeather once changingWeather is
        // cleared.
        regularSnowRate = CameraController.Snow.Rate;
        changingWeather = false;
    }
}
