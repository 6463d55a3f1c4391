/*
 * Tests for the crowd: the NPC manager's pool and spawning, a walking NPC's looks and
 * interactions, a train passenger boarding through a door, and the guard's patrol. Agents are
 * built inactive and given their components, then name-value pairs through Set. The caller
 * activates them, so each component starts with its fields already in place. Tests drive the
 * engine by frames or seconds through EngineHost and check positions, states and animator values.
 * Touch stands one object beside another for a single frame so that their trigger contact fires.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// NPC crowd, walking NPCs and their interactions, train passengers and the security guard.
public class CrowdTests : GameTest
{
    const NPCBehaviour.NPCState Walk = NPCBehaviour.NPCState.Walk, Talk = NPCBehaviour.NPCState.Talk;

    /// <summary>
    /// Registers two blank materials for each clothing part under paths of the form
    /// NPC_Boy/&lt;part&gt;&lt;i&gt;/Blank. For example, "Chest/Shirt" with i = 1 gives
    /// NPC_Boy/Chest/Shirt1/Blank and a material named Shirt1, so a test can check that each
    /// clothing renderer wears the material named like itself.
    /// </summary>
    public CrowdTests()
    {
        foreach (string part in new[] { "Chest/Shirt", "Legs/Jeans", "Feet/Shoe" })
            for (int i = 0; i < 2; i++)
                EngineHost.RegisterAsset("NPC_Boy/" + part + i + "/Blank", new Material { name = part.Split('/')[1] + i });
    }

    /// <summary>
    /// The Animator and a NavMeshAgent at speed 2 are added before T. T's fields are set while the
    /// object is inactive, so its activation callbacks wait until the caller sets it active and
    /// then find the fields set.
    /// </summary>
    static T Agent<T>(string name, Transform parent, params object[] fields) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        go.AddComponent<Animator>();
        go.AddComponent<NavMeshAgent>().speed = 2f;
        T c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    /// <summary>
    /// Adds count children named name plus index, each with a MeshRenderer. Parts(go, "Hair") gives
    /// Hair0 and Hair1, and Parts(go, "Head", 1) gives a single Head0.
    /// </summary>
    static List<GameObject> Parts(GameObject npc, string name, int count = 2)
    {
        List<GameObject> parts = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            parts.Add(Child(npc, name + i));
            parts[i].AddComponent<MeshRenderer>();
        }
        return parts;
    }

    /// <summary>
    /// A speed range of (2, 2) fixes walking speed at 2, and the break, look and sit ranges fix
    /// each at one second. Talks last one to three seconds, and interactions have a one-second
    /// cooldown.
    /// </summary>
    static NPCBehaviour Npc(Transform parent = null, float probability = 1f)
    {
        NPCBehaviour npc = Agent<NPCBehaviour>("NPC_Boy", parent, "_stoppingDistance", 0.1f, "_speedRange", new Vector2(2f, 2f),
            "_breakTimeRange", Vector2.one, "_lookingTimeRange", Vector2.one, "_talkingTimeRange", new Vector2(1f, 3f), "_sittingTimeRange", Vector2.one,
            "_interactionProbability", probability, "_interactionCooldown", 1f);
        GameObject go = npc.gameObject;
        // Agent adds no BoxCollider, so this relies on one that comes with NPCBehaviour.
        go.GetComponent<BoxCollider>().isTrigger = true;
        // Left and right feet get separate lists whose children are both named Shoe0 and Shoe1, so
        // a test can check that both feet show the same index. The head textures are named Hair0
        // and Hair1 to match a hair choice.
        Set(npc, "_hairElements", Parts(go, "Hair"), "_headElement", Parts(go, "Head", 1)[0], "_headTextures", new List<Texture> { new Texture { name = "Hair0" }, new Texture { name = "Hair1" } },
            "_chestElements", Parts(go, "Shirt"), "_legsElements", Parts(go, "Jeans"), "_leftFootElements", Parts(go, "Shoe"), "_rightFootElements", Parts(go, "Shoe"), "_headBone", Child(go, "HeadBone"));
        return npc;
    }

    /// <summary>
    /// A tagged marker at (x, 0, z): spawn stations, destinations, patrol nodes and the player are
    /// placed this way.
    /// </summary>
    static GameObject Point(string tag, float x, float z)
    {
        GameObject p = new GameObject(tag) { tag = tag };
        p.transform.position = new Vector3(x, 0f, z);
        return p;
    }

    /// <summary>
    /// Passes when c is within 0.1 units of expected, the same as the stopping distance Npc sets.
    /// </summary>
    static void Near(Vector3 expected, Component c) { Assert.InRange(Vector3.Distance(expected, c.transform.position), 0f, 0.1f); }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive NPCs, so pooled ones are not
    /// counted.
    /// </summary>
    static NPCBehaviour[] Shown(NPCMgr mgr) { return mgr.GetComponentsInChildren<NPCBehaviour>(); }

    static T Trigger<T>(GameObject go) where T : Component
    {
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go.AddComponent<T>();
    }

    static InteractiveObj Interactive(GameObject go, params object[] fields)
    {
        InteractiveObj obj = Trigger<InteractiveObj>(go);
        Set(obj, fields);
        return obj;
    }

    // The player the interactive objects find, away from the crowd.
    static void Player() { Point("Player", 0, -50).AddComponent<PlayerController>().enabled = false; }

    // who passes by other: for a frame of the engine it stands beside it, then goes on from where it was.
    static void Touch(Component who, Component other)
    {
        Vector3 way = who.transform.position;
        who.transform.position = other.transform.position + Vector3.right * 0.5f;
        EngineHost.RunFrame();
        who.transform.position = way;
    }

    [Fact]
    public void TheCrowdSpawnsStopsRespawnsOnANewLevelAndGoesBackToThePool()
    {
        // Two spawn stations, at x 0 and x 10, and one platform destination; every spawned NPC
        // must start on one of the stations.
        Vector3[] spawns = { Point("NpcSpawnStation", 0, 0).transform.position, Point("NpcSpawnStation", 10, 0).transform.position };
        Point("NpcDestinationPlatform", 5, 20);
        GameObject root = new GameObject("NPCs");
        // The root stays inactive until the manager's fields are set, so the manager starts with
        // four inactive NPCs and the guard already under it.
        root.SetActive(false);
        for (int i = 0; i < 4; i++) Npc(root.transform);
        SecurityMan guard = Agent<SecurityMan>("Guard", root.transform, "_head", Child(root, "Head").transform, "_cooldownNodeTime", 9f);
        guard.gameObject.SetActive(true);
        NPCMgr mgr = root.AddComponent<NPCMgr>();
        // Two NPCs appear at once, and while continuous spawning is on, one more appears per
        // second.
        Set(mgr, "_securityMan", guard, "_informationNpc", Child(root, "Info"), "_initialNpcs", 2, "_spawnInterval", 1f);
        root.SetActive(true);
        mgr.ScanSceneForNpcPoints();
        mgr.SpawnInitialNPCS();
        mgr.TurnContiniousNPCSpawnOn(true);
        Assert.All(Shown(mgr), n => Assert.Contains(n.transform.position, spawns));
        Assert.Equal(2, Shown(mgr).Length);
        // With a one-second interval, 1.1 s adds exactly one NPC, so 2 become 3. Once spawning is
        // off, another 1.1 s leaves the count at 3.
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(3, Shown(mgr).Length);
        mgr.TurnContiniousNPCSpawnOn(false);
        EngineHost.RunSeconds(1.1f);
        NPCBehaviour[] active = Shown(mgr);
        Assert.Equal(3, active.Length);
        // StopAll freezes every active NPC: the positions taken before three frames match the
        // positions after them.
        mgr.StopAll();
        Vector3[] before = active.Select(n => n.transform.position).ToArray();
        EngineHost.RunFrames(3);
        Assert.Equal(before, active.Select(n => n.transform.position));

        // Scene 5 brings its own spawn station at (50, 0, 0), an exit at (50, 0, 30), an info
        // point at (40, 0, 0) and a patrol node at (60, 0, 0).
        EngineHost.RegisterScene(5, "L2_BASIC_01", () =>
        {
            Point("NpcSpawnStation", 50, 0);
            Point("NpcDestinationExit", 50, 30);
            Point("InfoSpawnPoint", 40, 0);
            PatrolNode node = Point("PatrolNode", 60, 0).AddComponent<PatrolNode>();
            node.node = node.transform;
        });
        // With the base level marked as loaded, loading scene 5 must move the three active NPCs to
        // the new station, heading for the exit at x 50. It must also move the information NPC to
        // the info point and the guard to the patrol node.
        Set(BuildGameMgr(), "_baseLevelLoaded", true);
        EngineHost.LoadScene(5);
        active = Shown(mgr);
        Assert.Equal(3, active.Length);
        Assert.All(active, n => Assert.Equal(new Vector3(50, 0, 0), n.transform.position));
        Assert.All(active, n => Assert.Equal(50f, n.GetComponent<NavMeshAgent>().destination.x));
        Assert.Equal(new Vector3(40, 0, 0), mgr.InformationNpc.transform.position);
        Assert.Equal(new Vector3(60, 0, 0), guard.transform.position);

        // Touching an NPCInactivator hides the NPC and puts it back in the pool group, leaving 2
        // shown.
        Touch(active[0], Trigger<NPCInactivator>(new GameObject("Exit")));
        Assert.False(active[0].gameObject.activeSelf);
        Assert.Equal(NPCBehaviour.NPCGROUP.POOL, active[0].Group);
        Assert.Equal(2, Shown(mgr).Length);
        NoErrors();
    }

    [Fact]
    public void AWalkingNpcTakesARandomLookAndWalksItsDestinationsWithBreaks()
    {
        Vector3[] points = { Point("NpcDestinationPlatform", 4, 0).transform.position, Point("NpcDestinationExit", -4, 0).transform.position };
        NPCBehaviour npc = Npc();
        npc.gameObject.SetActive(true);
        // Only the chosen element of each part is active. The six renderers found are therefore
        // one hair, the head, one shirt, one jeans and the two shoes, each named with its index
        // (Hair1 trims to Hair).
        MeshRenderer[] shown = npc.GetComponentsInChildren<MeshRenderer>();
        string[] names = shown.Select(r => r.name).ToArray();
        Assert.Equal(new[] { "Hair", "Head", "Shirt", "Jeans", "Shoe", "Shoe" }, names.Select(n => n.TrimEnd('0', '1')));
        Assert.Equal(names[4], names[5]);
        // The head texture carries the hair's name, so the head and hair choices match. Each
        // clothing renderer's material is the one registered under that renderer's own name.
        Assert.Equal(names[0], shown[1].material.mainTexture.name);
        for (int i = 2; i < 6; i++) Assert.Equal(names[i], shown[i].sharedMaterial.name);
        // The y scale must lie between 0.85 and 1.25.
        Assert.InRange(npc.transform.localScale.y, 0.85f, 1.25f);

        // Both points are 4 units from the start. At speed 2 the NPC reaches one of them after 2 s
        // and is then 0.5 s into its one-second break, so 0.5 s later it still has not moved.
        EngineHost.RunSeconds(2.5f);
        Vector3 first = npc.transform.position;
        Near(points.OrderBy(p => Vector3.Distance(p, first)).First(), npc);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(first, npc.transform.position);
        // The break ends about 3 s in. Walking the 8 units to the other point takes 4 s, so by 7.5
        // s the NPC stands at the point farther from the first.
        EngineHost.RunSeconds(4.5f);
        Near(points.OrderBy(p => Vector3.Distance(p, first)).Last(), npc);
        NoErrors();
    }

    [Fact]
    public void NpcsLookSitAndTalkWhenCooldownAndProbabilityLetThem()
    {
        Point("NpcDestinationExit", 0, 50);
        Player();
        // a gets interaction probability 1 and b gets 0.
        NPCBehaviour a = Npc(), b = Npc(null, 0f);
        b.transform.position = new Vector3(3, 0, 0);
        a.gameObject.SetActive(true);
        b.gameObject.SetActive(true);
        InteractiveObj sign = Interactive(Point("Sign", -3, 0), "_type", InteractiveObj.I_TYPE.OBSERVABLE);
        // This first contact comes within the one-second cooldown, so a keeps walking. 1.1 s later
        // the same contact starts a look.
        Touch(a, sign);
        Assert.Equal(Walk, a.State);
        EngineHost.RunSeconds(1.1f);
        Touch(a, sign);
        Vector3 at = a.transform.position;
        // The look time is fixed at one second, so a is still looking and standing still at 0.9 s,
        // and walking again by 1.1 s.
        EngineHost.RunSeconds(0.9f);
        Assert.Equal(NPCBehaviour.NPCState.Look, a.State);
        Assert.Equal(at, a.transform.position);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(Walk, a.State);

        // This contact comes just after a's look and starts no talk. 1.1 s later, a's contact with
        // b puts both in Talk, so b joins even though its own probability is zero.
        Touch(b, a);
        Assert.Equal(new[] { Walk, Walk }, new[] { a.State, b.State });
        EngineHost.RunSeconds(1.1f);
        Touch(a, b);
        EngineHost.RunSeconds(0.9f);
        Assert.Equal(new[] { Talk, Talk }, new[] { a.State, b.State });
        // Talking NPCs face each other: a dot product above 0.95 keeps each forward vector within
        // about 18 degrees of the direction to the other.
        Assert.True(Vector3.Dot(a.transform.forward, (b.transform.position - a.transform.position).normalized) > 0.95f);
        Assert.True(Vector3.Dot(b.transform.forward, (a.transform.position - b.transform.position).normalized) > 0.95f);
        while (a.State == Talk) EngineHost.RunFrame();
        Assert.Equal(Walk, b.State);

        EngineHost.RunSeconds(1.1f);
        // A seat interaction with its rally point at (2, 0, 2): Sit is checked after 3 s, and Idle
        // after one more second, the fixed sitting time.
        Touch(a, Interactive(Point("Bench", 2, 2), "_type", InteractiveObj.I_TYPE.ACTIONABLE, "_aType", InteractiveObj.ACTION_TYPE.STATION_SIT,
            "_ralyPoint", Point("Seat", 2, 2).transform, "_lookingPos", Point("View", 2, 3)));
        EngineHost.RunSeconds(3f);
        Assert.Equal(NPCBehaviour.NPCState.Sit, a.State);
        Near(new Vector3(2, 0, 2), a);
        EngineHost.RunSeconds(1f);
        Assert.Equal(NPCBehaviour.NPCState.Idle, a.State);
        NoErrors();
    }

    /// <summary>
    /// A door child with a NavMeshObstacle, offsets of 0.2 on z and 1 on x, half a second for each,
    /// and a straight curve from (0, 0) to (1, 1).
    /// </summary>
    static TrainDoor Door(GameObject train, string name)
    {
        GameObject d = Child(train, name);
        d.AddComponent<NavMeshObstacle>();
        AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        TrainDoor door = d.AddComponent<TrainDoor>();
        Set(door, "_zOffset", 0.2f, "_xOffset", 1f, "_zOffsetDoorAnimTime", 0.5f, "_xOffsetDoorAnimTime", 0.5f, "_zCurveSpeedMov", curve, "_xCurveSpeedMov", curve);
        return door;
    }

    [Fact]
    public void APassengerWalksBreaksLooksAndBoardsTheTrainThroughADoor()
    {
        Player();
        // Cooldown and break are fixed at 0.5 s and 1 s, with break probability 1. A sign holds
        // the passenger for 1 s and a bin for 2 s.
        NonPlayableCharacter npc = Agent<NonPlayableCharacter>("NPC_Boy", null, "_walkingSpeed", 2f, "_stoppingDistance", 0.1f, "_minCooldownTime", 0.5f,
            "_maxCooldownTime", 0.5f, "_minBreakTime", 1f, "_maxBreakTime", 1f, "_breakTimeProb", 1f, "_interactionProb", 1f, "_signITime", 1f, "_binITime", 2f, "_sitITime", 0.5f);
        npc.gameObject.AddComponent<BoxCollider>();
        npc.gameObject.SetActive(true);
        Animator anim = npc.GetComponent<Animator>();
        // Once the 0.5 s cooldown ends, the passenger takes a 1 s break. The z read at 0.6 s is
        // unchanged and Idle plays at 1.5 s; Walk plays again at 1.7 s.
        npc.Move(new Vector3(0, 0, 20));
        EngineHost.RunSeconds(0.6f);
        float z = npc.transform.position.z;
        EngineHost.RunSeconds(0.9f);
        Assert.Equal("Idle", anim.CurrentState);
        Assert.Equal(z, npc.transform.position.z);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("Walk", anim.CurrentState);
        // With breaks turned off, the pauses that follow come only from the sign and the bin.
        Set(npc, "_breakTimeProb", 0f);
        // The sign shows Sneak for its 1 s, so it is still showing at 0.9 s and over by 1.1 s. The
        // bin below holds the passenger for 2 s.
        Touch(npc, Interactive(Point("Sign", -3, 0), "_type", InteractiveObj.I_TYPE.OBSERVABLE));
        EngineHost.RunSeconds(0.9f);
        Assert.Equal("Sneak", anim.CurrentState);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("Walk", anim.CurrentState);
        Touch(npc, Interactive(Point("Bin", 3, 0), "_type", InteractiveObj.I_TYPE.LITTERBIN));
        EngineHost.RunSeconds(1.9f);
        Assert.Equal("Sneak", anim.CurrentState);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("Walk", anim.CurrentState);

        // The train is built inactive and enabled once its fields are set. Its two doors name each
        // other as attached, and the handle's two rally points are the platform at (5, 0, 18) and
        // inside at (5, 0, 22).
        GameObject train = new GameObject("Train");
        train.SetActive(false);
        TrainDoor door = Door(train, "Door"), other = Door(train, "OtherDoor");
        Set(door, "_attachedDoor", other);
        Set(other, "_attachedDoor", door);
        InteractiveObj handle = Interactive(Child(door.gameObject, "Handle"), "_type", InteractiveObj.I_TYPE.ACTIONABLE, "_aType", InteractiveObj.ACTION_TYPE.TRAIN_DOOR,
            "_ralyPoint", Point("Platform", 5, 18).transform, "_ralyPoint2", Point("Inside", 5, 22).transform);
        GameTrain gameTrain = train.AddComponent<GameTrain>();
        // Start and stop are both the train's own transform. There is one stand point at (8, 0,
        // 22) and no seats, with half-second idle and arrival times and 100 s of waiting.
        Set(gameTrain, "_leftSideLeftDoors", new List<TrainDoor> { door }, "_startPos", train.transform, "_stopPos", train.transform, "_edgeBlocker", Child(train, "Edge"),
            "_availableSitList", new List<Transform>(), "_availableStandPointList", new List<Transform> { Point("Stand", 8, 22).transform },
            "_idleTime", 0.5f, "_minArrivalT", 0.5f, "_maxArrivalT", 0.5f, "_waitingTime", 100f);
        train.SetActive(true);
        // A queued passenger walks to the door's platform point within 10 s. Touching the handle
        // then moves a door, and the passenger reaches the stand point within 3 s.
        gameTrain.AddNpcToWaitingQueue(npc.GetComponent<NavMeshAgent>());
        EngineHost.RunSeconds(10f);
        Near(new Vector3(5, 0, 18), npc);
        Vector3 closed = door.transform.position;
        Touch(npc, handle);
        EngineHost.RunSeconds(3f);
        Near(new Vector3(8, 0, 22), npc);
        Assert.NotEqual(closed, door.transform.position);
        NoErrors();
    }

    [Fact]
    public void TheGuardPatrolsTurnsBackStopsMovesAndLooksAtThePlayer()
    {
        // Three nodes at x 0, 4 and 8, linked both ways: the first has no prev and the last has no
        // next.
        PatrolNode[] nodes = new PatrolNode[3];
        for (int i = 0; i < 3; i++)
        {
            nodes[i] = Point("PatrolNode", 4 * i, 0).AddComponent<PatrolNode>();
            nodes[i].node = nodes[i].transform;
            if (i > 0) { nodes[i].prev = nodes[i - 1]; nodes[i - 1].next = nodes[i]; }
        }
        // Guard speed 2, with one second of waiting at each node.
        SecurityMan guard = Agent<SecurityMan>("Guard", null, "_minDistance", 0.1f, "_speed", 2f, "_cooldownNodeTime", 1f);
        Transform head = Child(guard.gameObject, "Head").transform;
        Set(guard, "_head", head);
        guard.gameObject.SetActive(true);
        Animator anim = guard.GetComponent<Animator>();
        // SetNode picks the first node, and Start is then called directly to begin the patrol.
        guard.SetNode(nodes[0]);
        guard.Start();
        // At 3 s the guard is walking between nodes 0 and 1. At 7.5 s it waits at the end node, x
        // = 8, and at 9.1 s it walks back, somewhere between x 4.5 and 7.5.
        EngineHost.RunSeconds(3f);
        Assert.True(anim.GetBool("Walk"));
        Assert.InRange(guard.transform.position.x, 0.5f, 3.5f);
        EngineHost.RunSeconds(4.5f);
        Assert.False(anim.GetBool("Walk"));
        Near(new Vector3(8, 0, 0), guard);
        EngineHost.RunSeconds(1.6f);
        Assert.True(anim.GetBool("Walk"));
        Assert.InRange(guard.transform.position.x, 4.5f, 7.5f);

        // Stop halts the guard on the spot and clears the Walk flag.
        guard.Stop();
        Vector3 stopped = guard.transform.position;
        EngineHost.RunSeconds(0.5f);
        Assert.False(anim.GetBool("Walk"));
        Assert.Equal(stopped, guard.transform.position);
        // A player off to the side at z 5. LookAt must turn the head to within about 8 degrees of
        // the player (dot above 0.99), and ResetHead then lines the head up with the body again.
        GameObject player = Point("Player", stopped.x, 5f);
        guard.LookAt(player.transform);
        Assert.True(Vector3.Dot(head.forward, (player.transform.position - head.position).normalized) > 0.99f);
        guard.ResetHead();
        Assert.Equal(guard.transform.forward, head.forward);
        // Move resumes toward node 1, going back along x. One frame at speed 2 covers 0.04 units,
        // which is a 0.02 s frame; Stop followed by Resume continues the same way for another
        // 0.04.
        guard.Move();
        EngineHost.RunFrame();
        Assert.True(anim.GetBool("Walk"));
        Assert.Equal(stopped.x - 0.04f, guard.transform.position.x, 3);
        guard.Stop();
        guard.Resume();
        EngineHost.RunFrame();
        Assert.Equal(stopped.x - 0.08f, guard.transform.position.x, 3);
        NoErrors();
    }

    [Fact]
    public void AnNpcThatPassesASeatWithoutSittingStillLooksAtTheNextSign()
    {
        Point("NpcDestinationExit", 0, 50);
        Player();
        // Probability 0, so passing the bench starts no sitting, yet the sign still puts the NPC
        // in Look at once.
        NPCBehaviour npc = Npc(null, 0f);
        npc.gameObject.SetActive(true);
        EngineHost.RunSeconds(1.1f);
        Touch(npc, Interactive(Point("Bench", 2, 2), "_type", InteractiveObj.I_TYPE.ACTIONABLE, "_aType", InteractiveObj.ACTION_TYPE.STATION_SIT,
            "_ralyPoint", Point("Seat", 2, 2).transform, "_lookingPos", Point("View", 2, 3)));
        Assert.Equal(Walk, npc.State);
        Touch(npc, Interactive(Point("Sign", -3, 0), "_type", InteractiveObj.I_TYPE.OBSERVABLE));
        Assert.Equal(NPCBehaviour.NPCState.Look, npc.State);
        NoErrors();
    }

    [Fact]
    public void APassengerWalksOnPastADialogueSpotAndOtherTriggersWhileLooking()
    {
        Player();
        // A 9 s cooldown and a 1 s sign time.
        NonPlayableCharacter npc = Agent<NonPlayableCharacter>("NPC_Boy", null, "_walkingSpeed", 2f, "_stoppingDistance", 0.1f, "_minCooldownTime", 9f,
            "_maxCooldownTime", 9f, "_interactionProb", 1f, "_signITime", 1f);
        npc.gameObject.AddComponent<BoxCollider>();
        npc.gameObject.SetActive(true);
        npc.Move(new Vector3(0, 0, 20));
        // A dialogue spot does not stop the passenger: over the next 0.5 s, z grows by about 1
        // unit, which is speed 2 times 0.5 s.
        Touch(npc, Interactive(Point("Info", 3, 0), "_type", InteractiveObj.I_TYPE.DIALOGUE));
        float z = npc.transform.position.z;
        EngineHost.RunSeconds(0.5f);
        Assert.InRange(npc.transform.position.z, z + 0.9f, z + 1.1f);
        // Touching a plain edge collider while looking does not hold the passenger, so Walk plays
        // again by 1.1 s, the sign's 1 s time.
        Touch(npc, Interactive(Point("Sign", -3, 0), "_type", InteractiveObj.I_TYPE.OBSERVABLE));
        Touch(npc, Trigger<BoxCollider>(new GameObject("Edge")));
        EngineHost.RunSeconds(1.1f);
        Assert.Equal("Walk", npc.GetComponent<Animator>().CurrentState);
        NoErrors();
    }
}
