/*
 * Runs the player controller, interactive objects, game camera and dialogue manager together in a
 * built scene, and checks what clicks, triggers and timers do to them. Every test calls Scene
 * first to get a floor, a camera rig looking straight down from 100 up and the player. Obj,
 * Dialogues and the other helpers then add what the test needs, and Click turns a world point into
 * the mouse position that hits it from that camera. Each test advances the host by frames or
 * seconds and asserts on positions, animator parameters and private fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.StandIn.EngineHost;
using AT = InteractiveObj.ACTION_TYPE;
using IT = InteractiveObj.I_TYPE;

// Player movement, interactive objects, camera and dialogues, run as the station level runs them.
public class PlayerTests : GameTest
{
    /// <summary>
    /// Layers for walkable colliders and for interactive objects. The player's masks are built from
    /// them as 1 &lt;&lt; layer, so a mask finds a collider only if the collider's layer matches.
    /// </summary>
    const int FloorLayer = 8, ObjLayer = 9;
    PlayerController _player;
    Animator _anim;
    GameCamera _cam;

    /// <summary>
    /// Dialogue objects kept by Dialogues so tests can check which of them are active.
    /// </summary>
    GameObject _ui, _root, _finish, _dialogCam;
    Text _text, _option;
    Button _next, _prev;

    /// <summary>
    /// Pos and Speed read live state: the player's world position, and the "Speed" float on the
    /// model's animator, which is 5 walking, 10 running and 0 standing in these tests.
    /// </summary>
    Vector3 Pos { get { return _player.transform.position; } }
    float Speed { get { return _anim.GetFloat("Speed"); } }

    static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

    /// <summary>
    /// Creates an empty object at pos, turned yaw degrees about the vertical axis; that is how
    /// rally points and camera anchors get a facing for the player or camera to copy.
    /// </summary>
    static GameObject At(string name, Vector3 pos, float yaw = 0f)
    {
        GameObject g = new GameObject(name);
        g.transform.position = pos;
        g.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        return g;
    }

    /// <summary>
    /// Adds a box collider and moves g to layer, so one call decides both the shape and which mask
    /// finds it. Center shifts the box: a 1-high box with center y -0.5 has its top at the object's
    /// own height.
    /// </summary>
    static BoxCollider Box(GameObject g, int layer, Vector3 size, Vector3 center = default(Vector3))
    {
        BoxCollider b = g.AddComponent<BoxCollider>();
        g.layer = layer;
        b.size = size;
        b.center = center;
        return b;
    }

    /// <summary>
    /// Registers an empty object under name, so code that loads that asset by name (pointer,
    /// helper, icons) gets it.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject g = new GameObject(name);
        RegisterAsset(name, g);
        return g;
    }

    /// <summary>
    /// Builds the level every test needs: event system, GameMgr, a 200 by 200 floor, a camera
    /// looking straight down from 100 up, and the player under its own root.
    /// </summary>
    void Scene()
    {
        Build<EventSystem>("EventSystem");
        BuildGameMgr();
        // The floor box is 1 high and centred at y -0.5, so its top is at y 0, the height of click
        // points and expected positions.
        Box(At("Floor", V(0f, -0.5f, 0f)), FloorLayer, V(200f, 1f, 200f));
        // The camera hangs under CameraRig; tests later check that it is reparented to anchors and
        // then back to this rig.
        GameObject cam = Child(new GameObject("CameraRig"), "GameCamera", "GameCamera");
        cam.transform.position = V(0f, 100f, 0f);
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        cam.AddComponent<Camera>();
        _cam = cam.AddComponent<GameCamera>();
        Set(_cam, "_rotationSpeed", 1f);
        GameObject p = new GameObject("Player");
        p.tag = "Player";
        p.transform.parent = new GameObject("PlayerRoot").transform;
        // The player stays inactive while its components and private fields are filled, and is
        // activated at the end. In Unity its Awake and OnEnable therefore run only once every
        // field is set.
        p.SetActive(false);
        p.AddComponent<CharacterController>();
        _anim = Child(p, "Model").AddComponent<Animator>();
        _player = p.AddComponent<PlayerController>();
        // The values the tests' timings rest on are walk 5 and run 10 (the Speed values asserted),
        // a 0.3 s double-click time and one sit clip 1 s long.
        Set(_player, "_floorMask", (LayerMask)(1 << FloorLayer), "_interactiveMask", (LayerMask)(1 << ObjLayer), "_cameraPivot", Child(p, "Pivot"),
            "_pointerPrefab", Prefab("Pointer"), "_trainMovHelperPref", Prefab("Helper"), "_playerRefTransform", p.transform, "_activeCam", cam.GetComponent<Camera>(),
            "_walkSpeed", 5f, "_runSpeed", 10f, "_minRalyDistance", 0.15f, "_pointerTime", 1f, "_doubleClickMaxTime", 0.3f,
            "_maxInactivityTime", 0.5f, "_sitAnimationList", new List<AnimationClip> { new AnimationClip { length = 1f } });
        p.SetActive(true);
    }

    /// <summary>
    /// Builds an interactive object on ObjLayer with a trigger box, a rally point at rally turned
    /// rallyYaw, and any extra private fields given as name/value pairs. Like the player, it is
    /// filled while inactive.
    /// </summary>
    InteractiveObj Obj(string name, IT type, Vector3 pos, Vector3 rally, float rallyYaw, params object[] fields)
    {
        GameObject g = At(name, pos);
        g.SetActive(false);
        Vector3 d = rally - pos; // its trigger reaches the rally point (and as far on the other side, a door's inner one)
        // Each side is 2 plus twice the offset to the rally point. For example, pos (0,0,10) and
        // rally (0,0,8) give a 2 by 2 by 6 box spanning z 7 to 13, so a player standing at the
        // rally point is inside it.
        Box(g, ObjLayer, V(2f + 2f * Mathf.Abs(d.x), 2f + 2f * Mathf.Abs(d.y), 2f + 2f * Mathf.Abs(d.z))).isTrigger = true;
        InteractiveObj o = g.AddComponent<InteractiveObj>();
        Set(o, "_type", type, "_ralyPoint", At(name + "Rally", rally, rallyYaw).transform);
        Set(o, fields);
        g.SetActive(true);
        return o;
    }

    /// <summary>
    /// Clicks the floor point at: it places the mouse, presses button 0 for one frame and releases
    /// it the next, so each click costs two frames.
    /// </summary>
    void Click(Vector3 at)
    {
        Vector3 c = _cam.transform.position;
        // Half the visible ground depth for a camera looking straight down from height c.y with a
        // 60 degree vertical view; the visible width is that times 16/9.
        float t = Mathf.Tan(30f * Mathf.Deg2Rad) * c.y;
        // Maps the offset from the camera onto a 1280 by 720 screen centred at (640, 360). With
        // the camera at (0,100,0), t is about 57.7 and the point (0,0,10) lands at about (640,
        // 422). Only the camera's position is read, so the mapping holds only while it keeps its
        // 90 degree pitch and zero yaw.
        SetMousePosition(V(((at.x - c.x) / (t * 16f / 9f) + 1f) * 640f, ((at.z - c.z) / t + 1f) * 360f, 0f));
        SetMouseButton(0, true);
        RunFrame();
        SetMouseButton(0, false);
        RunFrame();
    }

    // Clicks the object and runs until its trigger takes the player (the player's capsule touches it), and one frame more.
    void Reach(InteractiveObj o)
    {
        Click(o.transform.position);
        // IObj stays set while the player is heading for an object. The loop stops once it clears,
        // or after 300 frames if it never does.
        for (int i = 0; i < 300 && _player.IObj != null; i++) RunFrame();
        RunFrame();
    }

    /// <summary>
    /// Builds the game UI and a DialogueMgr holding one dialogue whose People list holds only
    /// speaker, with lines as its sentences; all nine dialogue objects start inactive.
    /// </summary>
    void Dialogues(GameObject speaker, params Sentence[] lines)
    {
        _ui = new GameObject("GameUI");
        _ui.tag = "GameUI";
        GameObject[] g = new GameObject[9];
        for (int i = 0; i < g.Length; i++)
        {
            g[i] = new GameObject("Dialog" + i);
            g[i].SetActive(false);
        }
        // The index order is the order the objects are handed to the manager's fields below: g[2]
        // is the first option's text and g[8] the dialogue camera.
        _root = g[0];
        _text = g[1].AddComponent<Text>();
        _option = g[2].AddComponent<Text>();
        g[3].AddComponent<Text>();
        g[4].AddComponent<Text>();
        _next = g[5].AddComponent<Button>();
        _prev = g[6].AddComponent<Button>();
        _finish = g[7];
        _dialogCam = g[8];
        Build<DialogueMgr>("DialogueMgr", "_dialogRoot", g[0], "_dialogText", g[1], "_dialogOption1", g[2], "_dialogOption2", g[3], "_dialogOption3", g[4],
            "_nextButton", g[5], "_previousButton", g[6], "_finishButton", g[7], "_camera", g[8], "_fwdPercent", 0.3f, "_rightPercent", 0.3f,
            "_camHeight", 1.7f, "_lookAtOffset", V(0f, 1.6f, 0f), "_startingTime", 0.5f, "_leavingTime", 0.5f,
            "_dialogueList", new List<Dialogue> { new Dialogue { People = new List<GameObject> { speaker }, Setences = new List<Sentence>(lines) } });
    }

    /// <summary>
    /// Options come as string pairs of child index, then text: "2","Billetes" is an option leading
    /// to sentence 2. An odd count leaves an index without text, and options[i + 1] throws.
    /// </summary>
    static Sentence Line(int father, int child, int type, int talker, string text, params string[] options)
    {
        List<Option> o = new List<Option>();
        for (int i = 0; i < options.Length; i += 2) o.Add(new Option { ChildIndex = int.Parse(options[i]), Text = options[i + 1] });
        return new Sentence { FatherIndex = father, ChildIndex = child, Type = type, TalkingPerson = talker, Text = text, Options = o };
    }

    /// <summary>
    /// True when the dialogue camera points within 1 degree of a spot 1.6 above who's origin, the
    /// same height as the manager's _lookAtOffset.
    /// </summary>
    bool LooksAt(GameObject who)
    {
        return Vector3.Angle(_dialogCam.transform.forward, who.transform.position + V(0f, 1.6f, 0f) - _dialogCam.transform.position) < 1f;
    }

    /// <summary>
    /// Positions count as equal within 0.2 units; the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.2f, expected + " != " + actual);
    }

    [Fact]
    public void ClicksOnTheFloorWalkRunAndSlowDown()
    {
        Scene();
        // One click walks: the pointer appears 1 above the clicked floor point, and Speed is the
        // walk speed at once.
        Click(V(0f, 0f, 10f));
        GameObject pointer = Get<GameObject>(_player, "_pointer");
        Assert.True(pointer.activeSelf);
        Near(V(0f, 1f, 10f), pointer.transform.position);
        Assert.Equal(5f, Speed);
        // 10 units at 5 per second take 2 s, so 2.5 s is enough to arrive; by then the pointer is
        // hidden too.
        RunSeconds(2.5f);
        Near(V(0f, 0f, 10f), Pos);
        Assert.Equal(0f, Speed);
        Assert.False(pointer.activeSelf);
        Vector3 far = V(0f, 0f, -40f);
        // Two clicks 2 frames apart fall inside the 0.3 s double-click time, so the player runs.
        // The target is 40 units away, which keeps him moving through the rest of the test.
        Click(far);
        Click(far);
        Assert.Equal(10f, Speed);
        // A single click 0.4 s into the run keeps him running; after 0.6 s with no click he is
        // back to walking.
        RunSeconds(0.4f);
        Click(far);
        Assert.Equal(10f, Speed);
        RunSeconds(0.6f);
        Assert.Equal(5f, Speed);
        // Four clicks in a row make him run again.
        Click(far);
        Click(far);
        Click(far);
        Click(far);
        RunSeconds(0.6f);
        Assert.Equal(10f, Speed);
        NoErrors();
    }

    [Fact]
    public void ClicksWhileLockedOrOverTheUIDoNothing()
    {
        Scene();
        // Walks to (5,0,0), 1 s at walk speed, before the clicks that must be ignored.
        Click(V(5f, 0f, 0f));
        RunSeconds(1.5f);
        // Clicks made while locked, during the 0.5 s after unlocking, and while the pointer is
        // over UI must all leave him standing there.
        _player.Lock(true);
        Click(V(-5f, 0f, 0f));
        _player.Lock(false, 0.5f);
        Click(V(-5f, 0f, 0f));
        RunSeconds(0.5f);
        PointerOverUI = true;
        Click(V(-5f, 0f, 0f));
        Assert.Equal(0f, Speed);
        Near(V(5f, 0f, 0f), Pos);
        PointerOverUI = false;
        Click(V(-5f, 0f, 0f));
        Assert.Equal(5f, Speed);
    }

    [Fact]
    public void AnObjectIsPickedWhenClickedInItsZoneOrReachedAfterAClick()
    {
        Scene();
        // The coin's trigger spans its rally point, where the player is put; two frames let the
        // trigger register him before the click.
        InteractiveObj coin = Obj("Moneda", IT.PICKABLE, V(10f, 1f, 10f), V(8f, 0f, 10f), 90f);
        _player.transform.position = V(8f, 0f, 10f);
        RunFrames(2);
        // A destroyed object compares equal to null through Unity's overloaded ==, so these
        // asserts tell whether the coin was picked.
        Assert.True(coin != null);
        Click(coin.transform.position);
        Assert.True(coin == null);
        InteractiveObj far = Obj("Moneda2", IT.PICKABLE, V(-10f, 1f, 10f), V(-8f, 0f, 10f), 270f);
        // From (8,0,10) to the far rally point (-8,0,10) is 16 units, about 3.2 s walking. The
        // coin is still there right after the click and gone after 3.5 s.
        Click(far.transform.position);
        Assert.True(far != null);
        RunSeconds(3.5f);
        Assert.True(far == null);
        Near(V(-8f, 0f, 10f), Pos);
        // On arrival the player takes the rally point's yaw, 270.
        Assert.Equal(270f, _player.transform.eulerAngles.y, 1);
        NoErrors();
    }

    [Fact]
    public void ObservingPutsTheCameraAtTheAnchorAndLocksThePlayerAndAClickEndsIt()
    {
        Scene();
        _cam.CharacterLoaded = true;
        GameObject view = At("Vista", V(0f, 2f, 9f), 30f);
        // The camera anchor is turned 30 degrees, and the looking point lies in front of the rally
        // point.
        InteractiveObj map = Obj("Plano", IT.OBSERVABLE, V(0f, 0f, 10f), V(0f, 0f, 8f), 0f,
            "_camAnchor", view, "_lookingPos", At("Mirar", V(0f, 0f, 7f)));
        Reach(map);
        Assert.Same(view.transform, _cam.transform.parent);
        Near(view.transform.position, _cam.transform.position);
        Near(V(0f, 0f, 5f), Pos); // set at the looking point, then 2 back as it arrives
        Assert.True(Get<bool>(_player, "_locked"));
        // Mouse X 10 with rotation speed 1 leaves the camera's yaw at 30, so the camera doesn't
        // turn while observing.
        SetAxis("Mouse X", 10f);
        RunFrame();
        Assert.Equal(30f, _cam.transform.eulerAngles.y, 1);
        // A click ends observing: the camera goes back under CameraRig and the player walks to the
        // click.
        Click(V(0f, 0f, 9f));
        Assert.Same(GameObject.Find("CameraRig").transform, _cam.transform.parent);
        Assert.Equal(5f, Speed);
        RunSeconds(2f);
        // After 2 s the camera is 100 above the player again, looking down.
        Near(Pos + V(0f, 100f, 0f), _cam.transform.position);
        Near(Vector3.down, _cam.transform.forward);
        NoErrors();
    }

    [Fact]
    public void TalkingToTheInformationNpcSpinsItAndStartsItsDialogue()
    {
        Scene();
        InteractiveObj info = Obj("Informador", IT.DIALOGUE, V(0f, 0f, 10f), V(0f, 0f, 8f), 0f,
            "_dialogueNpcType", InteractiveObj.DIALOGUE_NPC_TYPE.INFO, "_lookingPos", At("Frente", V(0f, 0f, 8f)));
        // One sentence with no father and no child.
        Dialogues(info.gameObject, Line(-1, -1, 0, 0, "Bienvenido al metro."));
        Reach(info);
        // While the dialogue plays the game camera is off. After 0.6 s, past _startingTime 0.5,
        // the NPC has turned from yaw 0 and its text is showing.
        Assert.False(_cam.gameObject.activeSelf);
        RunSeconds(0.6f);
        Assert.NotEqual(0f, info.transform.eulerAngles.y, 0);
        Assert.Equal("Bienvenido al metro.", _text.text);
        // A click during the dialogue doesn't move the player, who stays at the rally point.
        Click(V(5f, 0f, 0f));
        RunSeconds(1.5f);
        Near(V(0f, 0f, 8f), Pos);
        NoErrors();
    }

    [Fact]
    public void ActionsSendTheAgentAwayAndSitThePlayerOnABench()
    {
        Scene();
        InteractiveObj npc = Obj("Viajero", IT.ACTIONABLE, V(0f, 0f, 10f), V(5f, 0f, 10f), 0f,
            "_aType", AT.MOVE_AWAY);
        // MOVE_AWAY moves the NPC with its NavMeshAgent to its rally point (5,0,10); the 12-wide
        // trigger box reaches that point as well.
        npc.gameObject.AddComponent<NavMeshAgent>();
        Reach(npc);
        RunSeconds(2f);
        Near(V(5f, 0f, 10f), npc.transform.position);
        InteractiveObj bench = Obj("Banco", IT.ACTIONABLE, V(-5f, 0f, 10f), V(-5f, 0f, 8f), 180f,
            "_aType", AT.STATION_SIT);
        Reach(bench);
        // Reaching the bench sets Sit. After the 1 s sit clip a click stands him up, clearing Sit
        // within 2 s, and only a click after that walks.
        Assert.True(_anim.GetBool("Sit"));
        RunSeconds(1f);
        Click(V(0f, 0f, 0f));
        RunSeconds(2f);
        Assert.False(_anim.GetBool("Sit"));
        Click(V(0f, 0f, 0f));
        Assert.Equal(5f, Speed);
        NoErrors();
    }

    [Fact]
    public void ATrainDoorOpensAndClosesFromItsNearerRallyPoint()
    {
        Scene();
        // Two doors 1 apart, of types 0 and 1, linked to each other through _attachedDoor; both
        // are activated only after both links are set.
        TrainDoor[] doors = new TrainDoor[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject d = At("Puerta" + i, V(i - 0.5f, 0f, 20f));
            d.SetActive(false);
            d.AddComponent<NavMeshObstacle>();
            doors[i] = d.AddComponent<TrainDoor>();
            Set(doors[i], "_zOffsetDoorAnimTime", 0.5f, "_xOffsetDoorAnimTime", 0.5f, "_zOffset", 0.2f, "_xOffset", 1f, "_doorType", i,
                "_zCurveSpeedMov", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_xCurveSpeedMov", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        }
        Set(doors[0], "_attachedDoor", doors[1]);
        Set(doors[1], "_attachedDoor", doors[0]);
        doors[0].gameObject.SetActive(true);
        doors[1].gameObject.SetActive(true);
        // The trigger has an outer rally point at z 18 and an inner one, _ralyPoint2, at z 22
        // facing 180; its box reaches both.
        InteractiveObj trigger = Obj("Abrir", IT.ACTIONABLE, V(0f, 0f, 20f), V(0f, 0f, 18f), 0f,
            "_aType", AT.TRAIN_DOOR, "_ralyPoint2", At("Dentro", V(0f, 0f, 22f), 180f).transform);
        // Parented to door 0, so the trigger travels with that door.
        trigger.transform.parent = doors[0].transform;
        Reach(trigger);
        // 1.1 s covers the 0.5 s z step and the 0.5 s x step. Each door moves 0.2 in z and 1 in x,
        // door 0 from x -0.5 to 0.5 and door 1 the other way, while the player waits at the outer
        // rally point.
        RunSeconds(1.1f);
        Near(V(0f, 0f, 18f), Pos);
        Near(V(0.5f, 0f, 20.2f), doors[0].transform.position);
        Near(V(-0.5f, 0f, 20.2f), doors[1].transform.position);
        Click(V(0f, 0f, 26f));
        RunSeconds(2f);
        // After he walks to the inner side, the same trigger uses the inner rally point, now the
        // nearer one, and door 0 ends back at its start (-0.5,0,20).
        Reach(trigger);
        RunSeconds(1.1f);
        Near(V(0f, 0f, 22f), Pos);
        Assert.Equal(180f, _player.transform.eulerAngles.y, 1);
        Near(V(-0.5f, 0f, 20f), doors[0].transform.position);
        NoErrors();
    }

    [Fact]
    public void ThePlayerNearAnObjectSeesTheIconOfItsType()
    {
        Scene();
        // The icon at index i belongs to I_TYPE value i; the null entry is a type with no icon and
        // is skipped.
        string[] icons = { "Coin_Pick", "Coin_Talk", "Coin_Quest", "Coin_Watch", null, "Coin_Use" };
        for (int i = 0; i < icons.Length; i++)
        {
            if (icons[i] == null) continue;
            Prefab(icons[i]);
            // Objects stand 4 apart in x, so the player standing at one object is never inside
            // another object's 3-wide zone.
            InteractiveObj o = Obj("Obj" + i, (IT)i, V(i * 4f, 0f, 10f), V(i * 4f, 0f, 8f), 0f);
            // The zone is a second trigger, on layer 0; its InteractiveObjFeed shows the icon 3
            // above the object.
            GameObject zone = Child(o.gameObject, "Zona");
            Box(zone, 0, V(3f, 2f, 3f)).isTrigger = true;
            Set(zone.AddComponent<InteractiveObjFeed>(), "_yOffset", 3f);
            _player.transform.position = o.transform.position;
            RunFrame();
            // Instantiated copies are named with the "(Clone)" suffix, and the icon is expected as
            // the object's child.
            Transform icon = o.transform.Find(icons[i] + "(Clone)");
            Assert.True(icon.gameObject.activeSelf);
            Near(o.transform.position + Vector3.up * 3f, icon.position);
            // Moving the player to the origin, outside the zone, hides the icon without removing
            // it.
            _player.transform.position = Vector3.zero;
            RunFrame();
            Assert.False(icon.gameObject.activeSelf);
        }
        NoErrors();
    }

    [Fact]
    public void TalkingToTheGuardRunsTheDialogueAndSendsHimBackOnPatrol()
    {
        Scene();
        // Saved text preferences that the dialogue text must take.
        GameMgr.Instance.GamePrefs.TextSize = GamePreferences.TEXT_SIZE.BIG;
        GameMgr.Instance.GamePrefs.TextColor = Color.blue;
        InteractiveObj guard = Obj("Vigilante", IT.DIALOGUE, V(0f, 0f, 10f), V(0f, 0f, 7f), 0f,
            "_dialogueNpcType", InteractiveObj.DIALOGUE_NPC_TYPE.SECURITY, "_lookingPos", At("Frente", V(0f, 0f, 8f)));
        Animator talk = guard.gameObject.AddComponent<Animator>();
        guard.gameObject.AddComponent<NavMeshAgent>();
        SecurityMan sec = guard.gameObject.AddComponent<SecurityMan>();
        Set(sec, "_head", Child(guard.gameObject, "Cabeza").transform, "_cooldownNodeTime", 1f, "_speed", 2f, "_minDistance", 0.2f);
        // Two patrol nodes: A at the guard's spot and B 10 units along x. Setting A starts the
        // patrol from there.
        PatrolNode a = At("NodoA", guard.transform.position).AddComponent<PatrolNode>(), b = At("NodoB", V(10f, 0f, 10f)).AddComponent<PatrolNode>();
        a.node = a.transform;
        b.node = b.transform;
        a.next = b;
        sec.SetNode(a);
        // Sentences 0 to 3: sentence 0 leads to 1; sentence 1 is a choice whose options lead to 2,
        // 3 and 2; sentences 2 and 3 end the dialogue.
        Dialogues(guard.gameObject, Line(-1, 1, 0, 0, "Hola, ¿te ayudo?"), Line(0, 2, 1, 1, "¿Qué buscas?", "2", "Billetes", "3", "Nada", "2", "No sé"),
            Line(1, -1, 0, 0, "Las máquinas están allí."), Line(1, -1, 0, 0, "Adiós."));
        Reach(guard.GetComponent<InteractiveObj>());
        // Right after the reach, the game camera, game UI and dialogue root are off, the guard
        // plays Talk and faces the player, and the dialogue camera looks at him.
        Assert.False(_cam.gameObject.activeSelf || _ui.activeSelf || _root.activeSelf);
        Assert.True(talk.GetBool("Talk") && LooksAt(guard.gameObject));
        Assert.True(Vector3.Angle(guard.transform.forward, Pos - guard.transform.position) < 1f);
        RunSeconds(0.6f);
        // After the 0.5 s start the first sentence shows with the saved size and colour, and only
        // Next is usable.
        Assert.Equal("Hola, ¿te ayudo?", _text.text);
        Assert.Equal(40, _text.fontSize);
        Assert.Equal(Color.blue, _text.color);
        Assert.True(_next.interactable && !_prev.interactable);
        // Next reaches the choice: the first option's text shows, Next is hidden, and the camera
        // turns to the player, talker 1.
        DialogueMgr.Instance.Next();
        Assert.Equal("Billetes", _option.text);
        Assert.False(_next.gameObject.activeSelf);
        Assert.True(LooksAt(_player.gameObject));
        // Choice(1) follows the second option to sentence 3, an end, so Finish shows and Previous
        // is usable. Previous returns to the choice, and Choice(0) follows the first option to
        // sentence 2.
        DialogueMgr.Instance.Choice(1);
        Assert.Equal("Adiós.", _text.text);
        Assert.True(_finish.activeSelf && _prev.interactable && !_next.interactable);
        DialogueMgr.Instance.Previous();
        Assert.False(_finish.activeSelf);
        DialogueMgr.Instance.Choice(0);
        Assert.Equal("Las máquinas están allí.", _text.text);
        // Finish stops Talk. After the 0.5 s leaving time the game camera and UI are back, and the
        // dialogue root and camera are off.
        DialogueMgr.Instance.Finish();
        Assert.False(talk.GetBool("Talk"));
        RunSeconds(0.6f);
        Assert.True(_cam.gameObject.activeSelf && _ui.activeSelf && !_root.activeSelf && !_dialogCam.activeSelf);
        Near(V(0f, 0f, 10f), guard.transform.position);
        // The guard hasn't left 0.6 s after the dialogue; 1.5 s later he is heading for node B
        // along x.
        RunSeconds(1.5f);
        Assert.True(guard.transform.position.x > 1f);
        Click(V(0f, 0f, 0f));
        Assert.Equal(5f, Speed);
        NoErrors();
    }

    [Fact]
    public void ThePlayerRidesTheLiftToItsLastPoint()
    {
        Scene();
        GameObject platform = At("Plataforma", V(0f, 0f, 10f));
        // The platform box is 3 by 1 by 3 with its top at the platform's height, so the walkable
        // surface moves with the platform.
        Box(platform, FloorLayer, V(3f, 1f, 3f), V(0f, -0.5f, 0f));
        // Upper floor with its top at y 4, spanning z 13 to 29, which takes in the last tour point
        // (0,4,15).
        Box(At("Piso", V(0f, 3.5f, 21f)), FloorLayer, V(20f, 1f, 16f));
        GameObject lift = At("Ascensor", V(0f, 0f, 10f));
        lift.AddComponent<BoxCollider>().isTrigger = true;
        // The lift's trigger is a default 1-unit box at the lower point. The platform rides from
        // (0,0,10) to (0,4,15), 6.4 units, at 2 per second.
        Set(lift.AddComponent<MovingPlatform>(), "_platform", platform.transform, "_platformSpeed", 2f,
            "_tourPoints", new List<Transform> { At("Abajo", V(0f, 0f, 10f)).transform, At("Arriba", V(0f, 4f, 15f)).transform });
        Click(V(0f, 0f, 10f));
        RunSeconds(2.8f);
        Near(V(0f, 1.25f, 10.66f), Pos); // boarded where its capsule touched the trigger, 0.9 short of the centre
        // A click while riding is ignored.
        Click(V(10f, 0f, 0f));
        Assert.Equal(0f, Speed);
        RunSeconds(2.5f);
        // The player ends on the upper floor near the last point, while the platform is already
        // back at the first.
        Near(V(0f, 4f, 14.1f), Pos);
        Near(V(0f, 0f, 10f), platform.transform.position);
        Click(V(0f, 0f, 20f));
        Assert.Equal(5f, Speed);
        NoErrors();
    }

    [Fact]
    public void TheCameraFollowsThePlayerAndComesBackAfterSittingInTheTrainWhoseSeatIsFreeAgain()
    {
        Scene();
        _cam.CharacterLoaded = true;
        Click(V(10f, 0f, 0f));
        RunSeconds(2.5f);
        Near(V(10f, 100f, 0f), _cam.transform.position);
        // Window anchor turned 90 degrees; the camera is expected on its first child, Vaiven.
        GameObject window = At("Ventana", V(10f, 1.5f, 10f), 90f);
        Child(window, "Vaiven");
        InteractiveObj seat = Obj("Asiento", IT.ACTIONABLE, V(10f, 0f, 10f), V(10f, 0f, 8f), 0f,
            "_aType", AT.TRAIN_SIT, "_camAnchor", window, "_sitAnimTime", 0.5f, "_standAnimTime", 0.5f);
        Reach(seat);
        // After the 0.5 s sit time the camera is on the anchor's child. Mouse X 10 for one frame
        // turns it from 90 to 100, unlike while observing.
        RunSeconds(0.6f);
        Assert.True(_anim.GetBool("Sit"));
        Assert.Same(window.transform.GetChild(0), _cam.transform.parent);
        Near(window.transform.position, _cam.transform.position);
        SetAxis("Mouse X", 10f);
        RunFrame();
        SetAxis("Mouse X", 0f);
        Assert.Equal(100f, _cam.transform.eulerAngles.y, 1);
        RunSeconds(0.5f);
        // A click stands him up. 2.1 s later Sit is off, the camera is back 100 above the rally
        // point (10,0,8), and the seat's collider is enabled again.
        Click(V(0f, 0f, 0f));
        RunSeconds(2.1f);
        Assert.False(_anim.GetBool("Sit"));
        Near(V(10f, 100f, 8f), _cam.transform.position);
        Near(Vector3.down, _cam.transform.forward);
        Assert.True(seat.GetComponent<Collider>().enabled);
        Reach(seat);
        Assert.NotSame(window.transform.GetChild(0), _cam.transform.parent); // the second sitting waits for its animation too
        RunSeconds(0.6f);
        Assert.True(_anim.GetBool("Sit"));
        Assert.Same(window.transform.GetChild(0), _cam.transform.parent);
        Near(window.transform.position, _cam.transform.position);
        NoErrors();
    }

    [Fact]
    public void AnObjectWithoutAnIconLetsThePlayerPassByIt()
    {
        Scene();
        // Only NoErrors is asserted: the player enters and leaves the zone of an object type with
        // no icon registered.
        InteractiveObj bin = Obj("Papelera", IT.LITTERBIN, V(0f, 0f, 10f), V(0f, 0f, 8f), 0f);
        GameObject zone = Child(bin.gameObject, "Zona");
        Box(zone, 0, V(3f, 2f, 3f)).isTrigger = true;
        zone.AddComponent<InteractiveObjFeed>();
        _player.transform.position = bin.transform.position;
        RunFrame();
        _player.transform.position = Vector3.zero;
        RunFrame();
        NoErrors();
    }

    [Fact]
    public void ThePlayerTurnsTowardsTheClickedPoint()
    {
        Scene();
        Click(V(10f, 0f, 0f));
        RunSeconds(2.5f);
        Near(V(10f, 0f, 0f), Pos);
        // Walking along +x turns the player to a yaw near 90.
        Assert.InRange(_player.transform.eulerAngles.y, 88f, 92f);
        NoErrors();
    }

    [Fact]
    public void AClickOnTheFloorOnTheWayToAnObjectGoesToTheFloor()
    {
        Scene();
        InteractiveObj coin = Obj("Moneda", IT.PICKABLE, V(-10f, 1f, 10f), V(-8f, 0f, 10f), 270f);
        Click(coin.transform.position);
        // The first click heads for the coin. A floor click 0.5 s later replaces that target, so
        // the player stops at the floor point and the coin stays.
        RunSeconds(0.5f);
        Click(V(5f, 0f, 0f));
        RunSeconds(2.5f);
        Near(V(5f, 0f, 0f), Pos);
        Assert.True(coin != null);
        NoErrors();
    }

    [Fact]
    public void AClickOnAWallWalksToTheFloorInFrontOfIt()
    {
        Scene();
        // Walls are found on layer 10 through _wallMask. The wall is 4 wide, 2 high and 1 deep, so
        // its faces lie at z 9.5 and 10.5, and the player is expected at z 10.5.
        Set(_player, "_wallMask", (LayerMask)(1 << 10));
        Box(At("Muro", V(10f, 1f, 10f)), 10, V(4f, 2f, 1f));
        Click(V(10f, 0f, 10f));
        RunSeconds(4f);
        Near(V(10f, 0f, 10.5f), Pos);
        NoErrors();
    }

    [Fact]
    public void AClickOnTheStationAfterOneOnTheTrainStaysWhenTheTrainLeaves()
    {
        Scene();
        Set(_player, "_trainMask", (LayerMask)(1 << 11));
        GameObject train = At("Tren", V(0f, 0f, 20f));
        // The train floor sits two levels under the train, on layer 11, the train mask; its top is
        // at y 0.2 and it spans z 15 to 25.
        Box(Child(Child(train, "Vagon"), "Suelo"), 11, V(10f, 1f, 10f), V(0f, -0.3f, 0f));
        Click(V(0f, 0f, 18f));
        RunSeconds(0.5f);
        Click(V(10f, 0f, 0f));
        // The train moves away right after the second click, and the player still goes to the
        // station point, which was clicked last.
        train.transform.position = V(0f, 0f, 60f);
        RunSeconds(3f);
        Near(V(10f, 0f, 0f), Pos);
        NoErrors();
    }
}
