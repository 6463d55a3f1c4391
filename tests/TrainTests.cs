/*
 * Exercises the turnstile, ticket, trains, doors and platform edge through the engine host.
 * Helpers build the UI, the player, the turnstile and a train asset by hand. The tests then move
 * the player onto triggers, send drag and tap gestures, and advance time by frames or seconds
 * before checking positions, sprites, texts and NPC destinations. Station runs first in every test
 * that uses GameMgr, UIHelper or the player. Train tests register TrainAsset and build Level
 * before Spawn, and call Crowd before checking NPC destinations. Expected times and distances
 * follow from the values set on the components here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using S = GestureRecognitionState;

// The turnstile with the ticket, trains, doors, boarding, travelling and the platform edge.
public class TrainTests : GameTest
{
    /// <summary>
    /// The light's sprite is compared against these by identity, to tell open from closed.
    /// </summary>
    readonly Sprite _open = new Sprite(), _closed = new Sprite();
    GameObject _ticket, _fb, _cam;
    /// <summary>
    /// Set as the UI's back text, so refusal and warning lines can be read from it.
    /// </summary>
    Text _said;
    Collider _player;

    /// <summary>
    /// A position off every trigger, so moving the player here counts as leaving one.
    /// </summary>
    static readonly Vector3 Hall = V(-5, 1, 0);

    static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

    /// <summary>
    /// Allows 0.01 units of error for positions reached by stepping time.
    /// </summary>
    static void Near(Vector3 e, Vector3 a) { Assert.True(Vector3.Distance(e, a) < 0.01f, e + " != " + a); }

    static Mission Mission(GameMgr.MISSION_TYPE type)
    {
        // Location 3 and object 5 match the spot that Level builds, so the mission object can be
        // placed at that spot.
        return new Mission { Id = 1, Type = type, Location = new IntStringKeyPair(3, ""), ObjectText = new IntStringKeyPair(5, "") };
    }

    void Station(GameMgr.MISSION_TYPE type = GameMgr.MISSION_TYPE.MOBILITY)
    {
        // Sets the minimum ticket drag to 50 units, which the turnstile tests drag past or fall
        // short of.
        BuildGameMgr("_minTicketDrag", 50f, "_currentMission", Mission(type));
        _ticket = new GameObject("Ticket");
        _ticket.AddComponent<Button>();
        // The ticket's rest position; tests expect it back here after a drag.
        _ticket.transform.position = V(1100, 80, 0);
        _fb = new GameObject("TicketFb");
        RectTransform box = new GameObject("Box", typeof(RectTransform)).GetComponent<RectTransform>();
        box.SetParent(new GameObject("TextBox").transform);
        box.gameObject.AddComponent<Image>();
        _said = new GameObject("Said").AddComponent<Text>();
        Build<UIHelper>("UIHelper", "_ticket", _ticket, "_ticketFb", _fb, "_textBoxRT", box, "_backText", _said, "_coloredText", new GameObject("C").AddComponent<Text>(),
            "_balloon", new GameObject("Balloon"), "_stepsBackground", new GameObject("S").AddComponent<Image>(), "_stepList", new List<Text>()).transform.position = V(640, 360, 0);
        PlayerController pc = Build<PlayerController>("Player");
        // The controller is disabled, and the tests place the player by setting its position
        // directly.
        pc.enabled = false;
        pc.gameObject.tag = "Player";
        Set(pc, "_cameraPivot", Child(pc.gameObject, "Pivot"), "_movementHelper", new GameObject("Helper"));
        _player = pc.GetComponent<Collider>();
        _player.transform.position = Hall;
        // The camera sits under the pivot so that the boarding test can see it move to the train's
        // camera parent and back.
        _cam = Child(pc.CameraPivot, "Camera", "GameCamera");
        GameMgr.Instance.GameCamera = _cam;
        // Runs one frame so components finish their first update before a test acts.
        EngineHost.RunFrame();
    }

    void Drag(GameObject on, S state, float x = 0, float y = 0)
    {
        // The same gesture goes to both GameMgr and UIHelper.
        DragGesture drag = new DragGesture { State = state, Selection = on, DeltaMove = new Vector2(x, y) };
        GameMgr.Instance.SendMessage("OnDrag", drag);
        UIHelper.Instance.SendMessage("OnDrag", drag);
    }

    // The player stands on the trigger, or goes back to the hall, for a frame of the engine.
    void Step(Component on, bool enter = true)
    {
        // Puts the player one unit above the trigger's origin, or back in the hall.
        _player.transform.position = enter ? on.transform.position + Vector3.up : Hall;
        EngineHost.RunFrame();
    }

    static T Trigger<T>(T c) where T : Component
    {
        c.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        return c;
    }

    static void Run(float seconds) { EngineHost.RunSeconds(seconds); }

    void Tap() { UIHelper.Instance.SendMessage("OnTap", new TapGesture { Selection = _ticket }); }

    Turnstile Gate()
    {
        GameObject g = new GameObject("Gate") { tag = "Turnstile" };
        GameObject action = Child(g, "Action");
        action.SetActive(false);
        Turnstile t = Trigger(g.AddComponent<Turnstile>());
        // The doors open by 0.5 units over 1 second. The action sprite starts hidden.
        Set(t, "_leftDoor", Child(g, "L"), "_rightDoor", Child(g, "R"), "_blockingCollider", Child(g, "Block"),
            "_light", Child(g, "Light").AddComponent<SpriteRenderer>(), "_actionSpriteObj", action, "_openTexture", _open, "_closeTexture", _closed,
            "_doorsOffset", 0.5f, "_openingTime", 1f);
        return t;
    }

    static TrainDoor Doors(GameObject car, float x)
    {
        // Linear curves with slope 1, so a door's progress matches elapsed time over each phase.
        AnimationCurve linear = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        TrainDoor[] d = new TrainDoor[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject g = Child(car, "Door" + i);
            // The two doors sit one unit apart, at x and x + 1.
            g.transform.localPosition = V(x + i, 0, 0);
            g.AddComponent<NavMeshObstacle>().carving = true;
            Child(g, "Signal").AddComponent<ParticleSystem>();
            d[i] = g.AddComponent<TrainDoor>();
        }
        // Each door is linked to the other and given type 0 or 1. Both move 0.2 units in z and
        // then 0.5 units in x, each phase taking 0.5 seconds.
        for (int i = 0; i < 2; i++)
            Set(d[i], "_attachedDoor", d[1 - i], "_xOffsetDoorAnimTime", 0.5f, "_zOffsetDoorAnimTime", 0.5f, "_xOffset", 0.5f, "_zOffset", 0.2f,
                "_zCurveSpeedMov", linear, "_xCurveSpeedMov", linear, "_doorType", 1 - i);
        return d[0];
    }

    static void TrainAsset()
    {
        // The tagged root is registered as the Tr_Train asset. The train, doors, detector, tunnel,
        // seat and signs hang under its Train child.
        GameObject root = new GameObject("Tr_Train") { tag = "Train" };
        EngineHost.RegisterAsset("Tr_Train", root);
        GameObject t = Child(root, "Train");
        TrainDoor door = Doors(t, 1f);
        GameObject handle = Child(door.gameObject, "Handle");
        Set(handle.AddComponent<InteractiveObj>(), "_ralyPoint", Child(handle, "Raly").transform);
        GameObject cols = Child(t, "DoorColliders");
        Trigger(Child(cols, "Detector").AddComponent<TrainPlayerDetector>());
        GameObject tunnel = Child(t, "Tunnel");
        tunnel.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        GameObject camParent = Child(t, "CamParent");
        camParent.AddComponent<Animator>();
        // Arrival and departure take 2 seconds each, with 3 seconds of waiting and 1 second idle.
        // The start, stop and departure positions all point at the root, so where the train goes
        // comes from the spawner's points. There is one seat and one standing point.
        Set(t.AddComponent<GameTrain>(), "_leftSideLeftDoors", new List<TrainDoor> { door }, "_startPos", root.transform, "_stopPos", root.transform,
            "_departurePos", root.transform, "_minArrivalT", 2f, "_maxArrivalT", 2f, "_minDepartureTime", 2f, "_maxDepartureTime", 2f,
            "_waitingTime", 3f, "_idleTime", 1f, "_arrivalSpeed", 10f, "_departureSpeed", 10f,
            "_leftDoorColliderRoot", cols, "_edgeBlocker", Child(t, "Edge"), "_tunnel", tunnel, "_planeSpeedK", 0.01f, "_trainCamParent", camParent.transform,
            "_availableSitList", new List<Transform> { Child(t, "Seat").transform }, "_availableStandPointList", new List<Transform> { Child(t, "Stand").transform },
            "_timeTextList", new List<TextMesh> { Child(t, "Time").AddComponent<TextMesh>() }, "_labelTextList", new List<TextMesh> { Child(t, "Label").AddComponent<TextMesh>() });
    }

    static StationBuildData Data(int id, string name, STATION_TYPE type)
    {
        StationBuildData d = Build<StationBuildData>(name, "StationName", name, "StationId", id, "StationType", type,
            "KeyValueLineList", new List<LineKeyValue> { new LineKeyValue { Key = LINE_KEY.A, LineId = id - 16 } });
        foreach (string f in new[] { "BaseFloor", "BorderFloor", "PlatformBorder", "PlatformBumps", "WallColorLine", "BaseWall" })
            Set(d, f + "Tx", new Texture2D { name = name + f });
        return d;
    }

    static TrainSpawner Level()
    {
        // The registered stations are 17, 18 and 19. La Almudena alone uses the L1_BASIC_00 type,
        // which matches the scene that the travel test registers.
        Build<LevelMgr>("LevelMgr", "_stationBuildDataList", new List<StationBuildData> { Data(17, "Las Rosas", STATION_TYPE.L2_BASIC_00),
            Data(18, "Alsacia", STATION_TYPE.L2_BASIC_00), Data(19, "La Almudena", STATION_TYPE.L1_BASIC_00) }).gameObject.tag = "LevelMgr";
        StationModule m = Build<StationModule>("Platform");
        // Each platform tile field gets an object with its own material, so the station textures
        // applied to them can be read back.
        foreach (string f in new[] { "BaseFloor", "BorderFloor", "PlatformOuterBorder", "PlatformInnerBorder", "WallColorLine", "BaseWall" })
        {
            GameObject tile = new GameObject(f);
            tile.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            Set(m, f, tile);
        }
        m.CanvasObj = Child(m.gameObject, "Canvas");
        m.CanvasObj.AddComponent<Text>();
        Child(Build<Cartel>("Sign").gameObject, "Text").AddComponent<TextMesh>().transform.parent.tag = "Sign";
        Child(Build<ArrowSign>("LineSign").gameObject, "Text").AddComponent<TextMesh>().transform.parent.tag = "LineSign";
        // The spot at (5, 0, 5) accepts location 3 and object 5, matching the mission from
        // Mission.
        MissionObjectSpot spot = Build<MissionObjectSpot>("Spot", "_questLocationIdList", new List<int> { 3 }, "_questObjectIdList", new List<int> { 5 });
        spot.tag = "ItemAnchorSpot";
        spot.transform.position = V(5, 0, 5);
        new GameObject("Node") { tag = "PatrolNode" }.AddComponent<PatrolNode>();
        new GameObject("Info") { tag = "InfoSpawnPoint" };
        TrainSpawner sp = Trigger(Build<TrainSpawner>("Spawner", "_lineId", 1, "_targetDir", GameMgr.DIRECTION.NS, "_reactivationTime", 5f));
        sp.gameObject.tag = "TrainSpawner";
        sp.transform.position = V(3, -0.5f, 0);
        // The train spawns at z = -20, stops at z = 0 and leaves towards z = 30.
        Set(sp, "_trainSpawnTransform", At(sp, -20), "_trainPlatformPosTransform", At(sp, 0), "_trainExitPosTransform", At(sp, 30));
        return sp;
    }

    static Transform At(Component parent, float z)
    {
        Transform t = Child(parent.gameObject, "Point").transform;
        // World position, so the points sit at x = 0 and y = 0 whatever the spawner's offset.
        t.position = V(0, 0, z);
        return t;
    }

    static void Crowd()
    {
        // The manager stays inactive until its fields are set.
        GameObject mgr = new GameObject("NPCMgr");
        mgr.SetActive(false);
        GameObject guard = Child(mgr, "Guard");
        guard.AddComponent<Animator>();
        guard.AddComponent<NavMeshAgent>();
        // A long node cooldown for the guard.
        Set(guard.AddComponent<SecurityMan>(), "_cooldownNodeTime", 999f);
        Set(mgr.AddComponent<NPCMgr>(), "_securityMan", guard.GetComponent<SecurityMan>(), "_informationNpc", Child(mgr, "InfoNpc"));
        mgr.SetActive(true);
        new GameObject("Exit") { tag = "NpcSpawnStation" }.transform.position = V(9, 0, 9);
        // The scan runs after the exit at (9, 0, 9) exists; the tests expect leaving NPCs to head
        // there.
        NPCMgr.Instance.ScanSceneForNpcPoints();
    }

    static NavMeshAgent Npc(string name)
    {
        GameObject g = new GameObject(name) { tag = "NPC" };
        g.SetActive(false);
        g.AddComponent<Animator>();
        g.AddComponent<NonPlayableCharacter>();
        g.AddComponent<BoxCollider>();
        g.SetActive(true);
        return g.GetComponent<NavMeshAgent>();
    }

    /// <summary>
    /// One frame before and one after stepping on the spawner, so the spawn request is made and the
    /// train created. The train is read from GameMgr.Train.
    /// </summary>
    GameTrain Spawn(TrainSpawner sp)
    {
        EngineHost.RunFrame();
        Step(sp);
        EngineHost.RunFrame();
        return GameMgr.Instance.Train.GetComponentInChildren<GameTrain>();
    }

    /// <summary>
    /// Text of the first TextMesh under the named object.
    /// </summary>
    static string Shown(string name) { return GameObject.Find(name).GetComponentInChildren<TextMesh>().text; }

    [Fact]
    public void TicketDraggedOnTheTurnstileOpensIt()
    {
        Station();
        Turnstile t = Gate();
        GameObject left = Get<GameObject>(t, "_leftDoor"), block = Get<GameObject>(t, "_blockingCollider");
        // Standing on the turnstile shows the action sprite and the ticket feedback, and makes the
        // ticket button interactable.
        Step(t);
        Assert.True(Get<GameObject>(t, "_actionSpriteObj").activeSelf && _fb.activeSelf && _ticket.GetComponent<Button>().interactable);
        Tap();
        // The drag on the ticket does not move it from rest.
        Drag(_ticket, S.InProgress, 100, 0);
        Drag(t.gameObject, S.Started);
        // A 30-unit drag on the turnstile leaves the blocking collider and the feedback in place.
        // The following 30-unit drag opens the turnstile, hides the prompts and leaves the ticket
        // at rest.
        Drag(t.gameObject, S.InProgress, 30, 0);
        Assert.True(block.activeSelf && _fb.activeSelf);
        Drag(t.gameObject, S.InProgress, 0, 30);
        Assert.Same(_open, t.GetComponentInChildren<SpriteRenderer>().sprite);
        Assert.False(Get<GameObject>(t, "_actionSpriteObj").activeSelf || _fb.activeSelf);
        Near(V(1100, 80, 0), _ticket.transform.position);
        // Halfway through the 1-second opening, the left door is at half its 0.5 offset (-0.25)
        // and the blocking collider is still up. By 1.1 seconds the collider is down and the door
        // is at -0.5.
        Run(0.5f);
        Assert.True(block.activeSelf);
        Near(V(-0.25f, 0, 0), left.transform.localPosition);
        Run(0.6f);
        Assert.False(block.activeSelf);
        Near(V(-0.5f, 0, 0), left.transform.localPosition);
        NoErrors();
    }

    [Fact]
    public void TurnstileWaitsForItsMoveAndIgnoresStrayDrags()
    {
        Station();
        Turnstile t = Gate();
        GameObject block = Get<GameObject>(t, "_blockingCollider");
        SpriteRenderer light = t.GetComponentInChildren<SpriteRenderer>();
        Step(t);
        // The drag before the tap does not open the turnstile, nor does the drag on the feedback
        // object, so the light has no sprite yet.
        Drag(t.gameObject, S.InProgress, 60, 0);
        Tap();
        Drag(_fb, S.InProgress, 60, 0);
        Assert.Null(light.sprite);
        GameMgr.Instance.OpenTurnstile();
        Run(0.5f);
        // The player leaves while the turnstile is opening. Afterwards the light shows the closed
        // sprite and the blocking collider stays down.
        Step(t, false);
        Run(0.6f);
        Assert.True(light.sprite == _closed && !block.activeSelf);
        // After stepping back on and opening again, the light shows open and the blocking collider
        // is up after a second.
        Step(t);
        GameMgr.Instance.OpenTurnstile();
        Run(1f);
        Assert.True(light.sprite == _open && block.activeSelf);
    }

    [Fact]
    public void RotatedTurnstileStaysShutWhenLeftAndOpensSideways()
    {
        Station();
        Turnstile t = Gate();
        // Turned 90 degrees about y.
        t.transform.rotation = Quaternion.Euler(0, 90, 0);
        Transform left = Get<GameObject>(t, "_leftDoor").transform;
        Step(t);
        // Entering and leaving without opening keeps the left door at its local origin.
        Step(t, false);
        Run(1.1f);
        Near(Vector3.zero, left.localPosition);
        Step(t);
        GameMgr.Instance.OpenTurnstile();
        Run(1.1f);
        // Opening moves the left door along its local x, so the offset follows the turnstile's
        // rotation.
        Near(V(-0.5f, 0, 0), left.localPosition);
    }

    [Fact]
    public void SomeoneElseLeavingTheTurnstileKeepsItForThePlayer()
    {
        Station();
        Turnstile t = Gate();
        Step(t);
        // A second object with an agent and a collider enters and leaves the trigger while the
        // player stays on it.
        GameObject npc = new GameObject("Npc");
        npc.AddComponent<NavMeshAgent>();
        npc.AddComponent<BoxCollider>();
        npc.transform.position = t.transform.position;
        EngineHost.RunFrame();
        npc.transform.position = Hall;
        EngineHost.RunFrame();
        Tap();
        Drag(t.gameObject, S.InProgress, 60, 0);
        // The player's 60-unit drag still opens the turnstile, so the other object's exit did not
        // reset it for the player.
        Assert.Same(_open, t.GetComponentInChildren<SpriteRenderer>().sprite);
        NoErrors();
    }

    [Fact]
    public void TappedTicketFollowsTheDragAndGoesBack()
    {
        Station();
        // Before a tap, dragging does not move the ticket.
        Drag(_ticket, S.InProgress, 10, 20);
        Near(V(1100, 80, 0), _ticket.transform.position);
        Tap();
        // After a tap, the ticket follows the drag delta: (1100, 80) + (10, 20) = (1110, 100).
        Drag(_ticket, S.InProgress, 10, 20);
        Near(V(1110, 100, 0), _ticket.transform.position);
        // Ending the drag sends the ticket back to rest and clears TicketPressed.
        Drag(_ticket, S.Ended);
        Near(V(1100, 80, 0), _ticket.transform.position);
        Assert.False(UIHelper.Instance.TicketPressed);
    }

    [Fact]
    public void PlayerOnThePlatformBringsTheTrain()
    {
        Station();
        Crowd();
        TrainAsset();
        TrainSpawner sp = Level();
        NavMeshAgent waiting = Npc("Waiting"), rider = Npc("Rider");
        // This NPC waits on the spawner's x, where the test expects it to head for the door.
        waiting.transform.position = V(3, 0, 0);
        GameTrain train = Spawn(sp);
        GameObject root = GameMgr.Instance.Train;
        // The train starts at the spawn point, z = -20, and the spawner's collider is off while
        // the train is in use.
        Near(V(0, 0, -20), train.transform.position);
        Assert.False(sp.GetComponent<Collider>().enabled);
        Step(sp, false);
        // The rider is put inside the train before it arrives.
        train.MoveNpcInsideTrain(rider.GetComponent<NonPlayableCharacter>());
        Run(2f);
        // After 2 of the train's 3 timed seconds of approach it is between z = -9 and z = -6. At
        // 3.1 seconds it is stopped at z = 0.
        Assert.InRange(train.transform.position.z, -9f, -6f);
        Run(1.1f);
        Near(Vector3.zero, train.transform.position);
        // On arrival the door signal plays. The waiting NPC heads for the door handle's rally
        // point and the rider for the exit.
        Assert.True(train.GetComponentInChildren<ParticleSystem>().isPlaying);
        Near(train.transform.Find("Door0/Handle/Raly").position, waiting.destination);
        Near(V(9, 0, 9), rider.destination);
        train.TriggerDoors(false);
        Run(1.1f);
        // Door0 starts at world (1, 0, 0). At 1.1 seconds it is at (0.5, 0, 0.2), after the
        // forward and sideways phases, and by 3.1 seconds it is back at (1, 0, 0).
        Near(V(0.5f, 0, 0.2f), train.transform.Find("Door0").position);
        Run(2f);
        Near(V(1, 0, 0), train.transform.Find("Door0").position);
        // Once the train has gone, the spawner's collider is on again. Spawning a second time
        // reuses the same root and puts it back at z = -20.
        Assert.True(sp.GetComponent<Collider>().enabled);
        Spawn(sp);
        Assert.Same(root, GameMgr.Instance.Train);
        Near(V(0, 0, -20), root.transform.position);
        NoErrors();
    }

    [Fact]
    public void NpcsComingLateBoardTheNextTrainInFreedSpots()
    {
        Station();
        Crowd();
        TrainAsset();
        TrainSpawner sp = Level();
        GameTrain train = Spawn(sp);
        // With no seats left, the rider takes the only standing point.
        Set(train, "_availableSitList", new List<Transform>());
        train.MoveNpcInsideTrain(Npc("Rider").GetComponent<NonPlayableCharacter>());
        Step(sp, false);
        // 5.5 seconds lets the first train leave before the late NPC appears on the spawner's x.
        Run(5.5f);
        NavMeshAgent late = Npc("Late");
        late.transform.position = V(3, 0, 0);
        EngineHost.RunFrame();
        // A call with no delay brings the train again, and the late NPC heads for the door's rally
        // point.
        train.StartCoroutine(train.CallTrain(0f));
        Run(2.5f);
        Near(train.transform.Find("Door0/Handle/Raly").position, late.destination);
        train.MoveNpcInsideTrain(late.GetComponent<NonPlayableCharacter>());
        // Boarding sends the late NPC to the Stand point, which the first rider has since left.
        Near(train.transform.Find("Stand").position, late.destination);
        NoErrors();
    }

    [Fact]
    public void BoardingTakesThePlayerAndCameraOnTheTrain()
    {
        Station();
        TrainAsset();
        GameTrain train = Spawn(Level());
        GameMgr.Instance.TargetLine = new Line { Id = 1 };
        // The label and time texts show the next-train message while the train is called, then the
        // entering message after 2.1 seconds. After another 2.1 seconds the arrival sound is
        // playing.
        train.StartCoroutine(train.CallTrain(2f));
        Assert.Equal("Próximo tren en 1 minuto", Shown("Label") + " " + Shown("Time"));
        Run(2.1f);
        Assert.Equal("Tren entrando en la estación", Shown("Label") + " " + Shown("Time"));
        Run(2.1f);
        Assert.True(AudioController.IsPlaying("tren_llegando"));
        Component detector = train.GetComponentInChildren<TrainPlayerDetector>();
        Step(detector);
        // Boarding makes the player a child of the train, moves the camera under CamParent and
        // sets OnTrain. Stepping off undoes all three.
        Assert.True(GameMgr.Instance.OnTrain && _player.transform.parent == train.transform && _cam.transform.parent.name == "CamParent");
        Step(detector, false);
        Assert.True(!GameMgr.Instance.OnTrain && _player.transform.parent == null && _cam.transform.parent.name == "Pivot");
        NoErrors();
    }

    [Fact]
    public void BoardingIsRefusedOutsideAMobilityMissionOrOnTheWrongTrain()
    {
        Station(GameMgr.MISSION_TYPE.EXPLORATION);
        TrainAsset();
        Component detector = Spawn(Level()).GetComponentInChildren<TrainPlayerDetector>();
        GameMgr gm = GameMgr.Instance;
        gm.TargetLine = new Line { Id = 2 };
        gm.TargetDirection = GameMgr.DIRECTION.SN;
        // Each step on the detector is refused with the next message in turn, and the player stays
        // off the train.
        foreach (string refusal in new[] { "Tenemos que terminar la misión que tenemos antes de abandonar esta estación",
            "Creo que esta no es la línea correcta", "Creo que debemos ir al andén opuesto" })
        {
            Step(detector);
            Assert.True(refusal == _said.text && !gm.OnTrain && _player.transform.parent == null, _said.text);
            Step(detector, false);
            // After the first refusal the mission turns into mobility. After the second, the
            // target line is set to 1, the spawner's line. What is left is the SN target
            // direction, which does not match the spawner's NS.
            if (gm.CurrentMissionObjective.Type == GameMgr.MISSION_TYPE.MOBILITY) gm.TargetLine.Id = 1;
            Set(gm, "_currentMission", Mission(GameMgr.MISSION_TYPE.MOBILITY));
        }
    }

    [Fact]
    public void TravellingReachesTheNextStationsAndTheTarget()
    {
        Station();
        Crowd();
        TrainAsset();
        TrainSpawner sp = Level();
        NavMeshAgent waiting = Npc("Waiting");
        waiting.transform.position = V(3, 0, 0);
        Build<MapMgr>("MapMgr").LoadMapObject();
        GameMgr gm = GameMgr.Instance;
        // The travel runs on map line index 1, from its first station to its third.
        Line line = MapMgr.Instance.Map.LinesList[1];
        gm.CurrentLine = gm.TargetLine = line;
        gm.CurrentStation = line.StationsList[0];
        gm.TargetStation = line.StationsList[2];
        gm.PreviousSType = STATION_TYPE.L2_BASIC_00;
        // The key object is registered under the object id of the mission.
        GameObject key = new GameObject("MObj_05");
        EngineHost.RegisterAsset("MObj_05", key);
        // The mission object here is this registered key object.
        Set(gm, "_baseLevelLoaded", true, "_currentMissionObject", key);
        // Scene 5 is registered as L1_BASIC_00 and rebuilds the level when loaded.
        EngineHost.RegisterScene(5, "L1_BASIC_00", () => Level());
        GameTrain train = Spawn(sp);
        // Door1's signal particles are destroyed, and the trip still completes without logged
        // errors.
        Object.Destroy(train.transform.Find("Door1/Signal").gameObject);
        GameObject edge = train.transform.Find("Edge").gameObject;
        Step(train.GetComponentInChildren<TrainPlayerDetector>());
        // After boarding and 4 seconds, the edge blocker is off and the waiting NPC heads for the
        // door.
        Run(4f);
        Assert.False(edge.activeSelf);
        Near(train.transform.Find("Door0/Handle/Raly").position, waiting.destination);
        train.MoveNpcInsideTrain(waiting.GetComponent<NonPlayableCharacter>());
        Run(5.5f);
        Assert.True(edge.activeSelf);
        Assert.Equal("Alsacia\nLínea 1", Shown("Sign"));
        Assert.Equal("Línea 2", Shown("LineSign"));
        Assert.True(train.transform.Find("Tunnel").renderer.sharedMaterial.mainTextureOffset.x > 0.1f);
        Run(2f);
        StationModule module = Object.FindObjectOfType<StationModule>();
        // By now the platform module shows the next station's textures and name.
        Assert.Equal("AlsaciaBaseFloor", module.BaseFloor.renderer.sharedMaterial.mainTexture.name);
        Assert.Equal("Alsacia", module.CanvasObj.GetComponent<Text>().text);
        Run(2f);
        Near(V(9, 0, 9), waiting.destination);
        Run(6.5f);
        // The trip ends by loading the L1_BASIC_00 scene, whose type becomes PreviousSType.
        Assert.Equal("L1_BASIC_00", Application.loadedLevelName);
        Assert.Equal(STATION_TYPE.L1_BASIC_00, gm.PreviousSType);
        Run(2f);
        module = Object.FindObjectOfType<StationModule>();
        // The rebuilt level shows the target station, and the mission object is cloned at the spot
        // at (5, 0, 5).
        Assert.Equal("La AlmudenaBaseWall", module.BaseWall.renderer.sharedMaterial.mainTexture.name);
        Assert.Equal("La Almudena\nLínea 1", Shown("Sign"));
        Near(V(5, 0, 5), GameObject.Find("MObj_05(Clone)").transform.position);
        NoErrors();
    }

    [Fact]
    public void DoorsSlideForwardThenSidewaysAndBack()
    {
        // The doors stand alone at x = 0 and x = 1.
        TrainDoor door = Doors(new GameObject("Car"), 0f);
        Transform other = door.AttachedDoor.transform;
        EngineHost.RunFrame();
        door.OpenDoor();
        Run(0.5f);
        // In the first 0.5 seconds the door moves 0.2 units in z. By 1.02 seconds it has also slid
        // 0.5 units in x, and the attached door has slid 0.5 units the other way.
        Near(V(0, 0, 0.2f), door.transform.position);
        Run(0.52f);
        Near(V(-0.5f, 0, 0.2f), door.transform.position);
        Near(V(1.5f, 0, 0.2f), other.position);
        // Carving is off while the doors are open, so agents can path through.
        Assert.False(door.GetComponent<NavMeshObstacle>().carving);
        // Closing reverses the phases: the x slide first, then z back to zero. Carving is on again
        // at the end.
        door.TriggerDoor();
        Run(0.52f);
        Near(V(0, 0, 0.2f), door.transform.position);
        Run(0.52f);
        Near(Vector3.zero, door.transform.position);
        Near(V(1, 0, 0), other.position);
        Assert.True(door.GetComponent<NavMeshObstacle>().carving);
        NoErrors();
    }

    [Fact]
    public void CrossingThePlatformEdgeLocksThePlayerForAWhile()
    {
        Station();
        GameObject warning = new GameObject("Warning");
        warning.AddComponent<MeshRenderer>();
        warning.SetActive(false);
        // The edge freezes the player for 2 seconds and pushes them back 1 unit.
        PlatformEdgeBlocker edge = Trigger(Build<PlatformEdgeBlocker>("Edge", "_playerFreezingTime", 2f, "_pushBackDistance", 1f, "_feedbackGO", warning,
            "_tilingTextureSpeed", new Vector2(1, 0)));
        Step(edge);
        // The player, stepped onto the edge at (0, 1, 0), ends at (0, 1, 1). The warning shows,
        // the controller is locked and the warning line is said.
        Near(V(0, 1, 1), _player.transform.position);
        Assert.True(warning.activeSelf && Get<bool>(_player.GetComponent<PlayerController>(), "_locked"));
        Assert.Equal("Cuidado, debes esperar detrás de la línea", _said.text);
        // After the 2-second freeze the warning hides and the controller is unlocked.
        Run(2.1f);
        Assert.False(warning.activeSelf || Get<bool>(_player.GetComponent<PlayerController>(), "_locked"));
        NoErrors();
    }
}
