/*
 * Drives the metro map, route search, level loading, station signs and the two interactive maps
 * through the test host and checks what each one produces. Static helpers build a GameMgr with a
 * single exploration mission next to a MapMgr. Other helpers make tagged objects, signs whose
 * TextMesh sits on a "Text" child, a LevelMgr bound to one station, and an NPC manager that stays
 * inactive until all its fields are set. Levels registers the base scene (3) and a station scene
 * (4), registers the avatar prefabs, loads level 3 and runs one frame. Each test that reads Line1
 * first calls LoadMapObject or runs Levels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The metro map, routes, level loading, signs and the two maps.
public class MapTests : GameTest
{
    /// <summary>
    /// The field pairs are set by name on the new GameMgr, and its mission list holds one mission
    /// with Id 1 and type EXPLORATION. The ScreenRaycaster is added so the station test can check
    /// which camera it picked. MapMgr is built afterwards, and the GameMgr is returned so tests can
    /// set current and target stations on it.
    /// </summary>
    static GameMgr Game()
    {
        GameMgr g = BuildGameMgr("_initMissionDelayToShowText", 1000f, "_missionList", new List<Mission> { new Mission { Id = 1, Type = GameMgr.MISSION_TYPE.EXPLORATION } });
        g.gameObject.AddComponent<ScreenRaycaster>();
        Build<MapMgr>("MapMgr");
        return g;
    }

    /// <summary>
    /// This is the line at list index 1, not looked up by Id. Across the tests, Line1[i] is the
    /// station with id 17 + i for i from 0 to 4: index 0 is 17 and index 4 is 21, "Goya".
    /// </summary>
    static List<Station> Line1 { get { return MapMgr.Instance.Map.LinesList[1].StationsList; } }

    /// <summary>
    /// The tag doubles as the object name, and the position is set before any component is added.
    /// </summary>
    static GameObject Tagged(string tag, Vector3 position)
    {
        GameObject go = new GameObject(tag);
        go.tag = tag;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// The component is built on an object named after the tag and then tagged. A TextMesh is added
    /// on a "Text" child and returned, so tests read the sign's output straight from it.
    /// </summary>
    static TextMesh Sign<T>(string tag, params object[] fields) where T : Component
    {
        T sign = Build<T>(tag, fields);
        sign.gameObject.tag = tag;
        return Child(sign.gameObject, "Text").AddComponent<TextMesh>();
    }

    static void LevelMgrFor(int stationId)
    {
        StationBuildData data = new GameObject("Data").AddComponent<StationBuildData>();
        data.StationId = stationId;
        data.KeyValueLineList = new List<LineKeyValue> { new LineKeyValue { Key = LINE_KEY.A, LineId = 1 }, new LineKeyValue { Key = LINE_KEY.B, LineId = 3 } };
        Build<LevelMgr>("LevelMgr", "_stationBuildDataList", new List<StationBuildData> { data });
    }

    static void Npcs()
    {
        GameObject root = new GameObject("NPCMgr");
        // The root stays inactive while the NPC, guard and manager fields are filled in, so their
        // components only start running after the final SetActive(true).
        root.SetActive(false);
        for (int i = 0; i < 2; i++)
        {
            GameObject npc = Child(root, "NPC_Boy");
            // Each NPC_Boy object is also left inactive. GetComponentsInChildren skips inactive
            // objects, so the later counts only see NPCs that have been made active.
            npc.SetActive(false);
            npc.AddComponent<NavMeshAgent>();
            npc.AddComponent<Animator>();
            NPCBehaviour b = npc.AddComponent<NPCBehaviour>();
            Set(b, "_headElement", Child(npc, "Head"), "_headBone", Child(npc, "Bone"), "_headTextures", new List<Texture> { new Texture() });
            foreach (string part in new[] { "hair", "chest", "legs", "leftFoot", "rightFoot" })
                Set(b, "_" + part + "Elements", new List<GameObject> { Child(npc, part) });
        }
        // Materials are registered under NPC_Boy/ only for the chest, legs and left foot paths.
        foreach (string path in new[] { "Chest/chest", "Legs/legs", "Feet/leftFoot" }) EngineHost.RegisterAsset("NPC_Boy/" + path, new Material());
        GameObject guard = Child(root, "Guard");
        guard.AddComponent<Animator>();
        guard.AddComponent<NavMeshAgent>();
        SecurityMan security = guard.AddComponent<SecurityMan>();
        Set(security, "_cooldownNodeTime", 2f);
        // With one initial NPC and a 100-second interval, the station test expects one visible NPC
        // on arrival and two after 101 seconds.
        Set(root.AddComponent<NPCMgr>(), "_securityMan", security, "_informationNpc", Child(root, "Info"), "_initialNpcs", 1, "_spawnInterval", 100f);
        root.SetActive(true);
    }

    void Levels()
    {
        // The camera and player carry DontDestroyOnLoad so they survive the switch to scene 4. The
        // player is inactive while PlayerController gets its pivot and camera.
        EngineHost.RegisterScene(3, "Base", () =>
        {
            GameObject cam = Tagged("GameCamera", Vector3.zero);
            cam.AddComponent<DontDestroyOnLoad>();
            GameObject player = Tagged("Player", new Vector3(2, 0, 1));
            player.AddComponent<DontDestroyOnLoad>();
            player.AddComponent<CharacterController>();
            player.SetActive(false);
            Set(player.AddComponent<PlayerController>(), "_cameraPivot", Child(player, "Pivot"), "_activeCam", cam.AddComponent<Camera>());
            player.SetActive(true);
            cam.AddComponent<GameCamera>();
        });
        // These positions are the ones the station test checks: spawn point (5,0,3) for the
        // player, (-4,0,2) for the information NPC, and (9,0,9) for NPC arrivals.
        EngineHost.RegisterScene(4, "L2_BASIC_00", () =>
        {
            Tagged("MainCamera", Vector3.zero).AddComponent<Camera>();
            Tagged("SpawnPoint", new Vector3(5, 0, 3));
            Tagged("InfoSpawnPoint", new Vector3(-4, 0, 2));
            Tagged("NpcSpawnStation", new Vector3(9, 0, 9));
            for (int i = 0; i < 2; i++)
            {
                // Both patrol nodes sit at z = 20, so the guard's z can be checked without knowing
                // which node it uses. Each node points at its own transform.
                PatrolNode node = Tagged("PatrolNode", new Vector3(i * 10, 0, 20)).AddComponent<PatrolNode>();
                node.node = node.transform;
            }
            LevelMgrFor(17);
            Sign<ArrowSign>("LineSign", "_lineKey", LINE_KEY.B);
        });
        Avatar avatar = new Avatar();
        // Each part gets a prefab named Avatar_<part> with an Animator playing "Idle". Reflection
        // then stores that name on the Avatar property with the same name as the part.
        foreach (string part in new[] { "Model", "Hair", "Head", "Torso", "Legs", "Feet" })
        {
            GameObject prefab = new GameObject(part);
            EngineHost.RegisterAsset("Avatar_" + part, prefab);
            prefab.AddComponent<Animator>().Play("Idle");
            ((AvatarElement)typeof(Avatar).GetProperty(part).GetValue(avatar)).Name = "Avatar_" + part;
        }
        Game().CurrentGame = new Game { Avatar = avatar };
        Npcs();
        // Loading takes effect when the frame runs. The entering test then needs one more frame to
        // move on from the base to level 4.
        Application.LoadLevel(3);
        EngineHost.RunFrame();
    }

    [Fact]
    public void RouteGoesThroughTheTransfers()
    {
        Game();
        MapMgr.Instance.LoadMapObject();
        // The call passes the start station and line, then the target station and line. The
        // expected path runs 17–21, goes through 42, then 73 down to 70.
        List<StaNode> path = MapMgr.Instance.GetStationListPath(17, 1, 70, 4);
        Assert.Equal(new[] { 17, 18, 19, 20, 21, 42, 73, 72, 71, 70 }, path.Select(n => n.id));
        // Station 99 yields null rather than an empty list.
        Assert.Null(MapMgr.Instance.GetStationListPath(17, 1, 99, 4));
    }

    [Fact]
    public void EnteringTheBaseDressesThePlayerAndLoadsTheStation()
    {
        Levels();
        Animator[] parts = GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<Animator>();
        // Six Animators are expected, one per avatar part. Each sits at the player's position and
        // has no current state, even though every prefab was told to play "Idle".
        Assert.Equal(6, parts.Length);
        foreach (Animator part in parts)
        {
            Assert.Equal(new Vector3(2, 0, 1), part.transform.position);
            Assert.Null(part.CurrentState);
        }
        Assert.True(GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>().CharacterLoaded);
        // Loading the base has already loaded all five lines of the map.
        Assert.Equal(5, MapMgr.Instance.Map.LinesList.Count);
        EngineHost.RunFrame();
        Assert.Equal(4, Application.loadedLevel);
        NoErrors();
    }

    [Fact]
    public void EnteringAStationPlacesEveryoneAndSetsTheStation()
    {
        Levels();
        EngineHost.RunFrame();
        GameMgr game = GameMgr.Instance;
        Assert.Equal(GameMgr.MISSION_TYPE.EXPLORATION, game.CurrentMissionObjective.Type);
        // The raycaster's first camera must be the station scene's MainCamera, which is
        // Camera.main once level 4 is loaded.
        Assert.Same(Camera.main, game.GetComponent<ScreenRaycaster>().Cameras[0]);
        Assert.Equal(new Vector3(5, 0, 3), GameObject.FindGameObjectWithTag("Player").transform.position);
        Assert.Equal(new Vector3(9, 0, 9), Assert.Single(NPCMgr.Instance.GetComponentsInChildren<NPCBehaviour>()).transform.position);
        Assert.Equal(20, NPCMgr.Instance.SecurityMan.transform.position.z);
        Assert.Equal(new Vector3(-4, 0, 2), NPCMgr.Instance.InformationNpc.transform.position);
        // The current station becomes Line1[0], station 17, matching the LevelMgrFor(17) record.
        Assert.Same(Line1[0], game.CurrentStation);
        Assert.Equal("Línea 3", GameObject.FindGameObjectWithTag("LineSign").GetComponentInChildren<TextMesh>().text);
        // 101 seconds passes the 100-second spawn interval, so a second NPC becomes active.
        EngineHost.RunSeconds(101);
        NPCBehaviour[] npcs = NPCMgr.Instance.GetComponentsInChildren<NPCBehaviour>();
        Assert.Equal(2, npcs.Length);
        // Everyone is moved to the origin and level 4 is reloaded. Both NPCs must end up back at
        // the (9,0,9) spawn and the guard back at z = 20.
        foreach (NPCBehaviour npc in npcs) npc.transform.position = Vector3.zero;
        NPCMgr.Instance.SecurityMan.transform.position = Vector3.zero;
        Application.LoadLevel(4);
        EngineHost.RunFrame();
        Assert.Equal(2, NPCMgr.Instance.GetComponentsInChildren<NPCBehaviour>().Count(n => n.transform.position == new Vector3(9, 0, 9)));
        // Exactly one log line reads "Starting setup. . . ." even though the station scene has
        // loaded twice.
        Assert.Single(EngineHost.Log, l => l == "Starting setup. . . .");
        Assert.Equal(20, NPCMgr.Instance.SecurityMan.transform.position.z);
        NoErrors();
    }

    [Fact]
    public void SignsShowTheCurrentStationAndTheirLines()
    {
        GameMgr game = Game();
        MapMgr.Instance.LoadMapObject();
        // Line1[4] is station 21, the same id given to LevelMgrFor below.
        game.CurrentLine = MapMgr.Instance.Map.LinesList[1];
        game.CurrentStation = Line1[4];
        LevelMgrFor(21);
        TextMesh sign = Sign<Cartel>("Sign"), a = Sign<ArrowSign>("LineSign", "_lineKey", LINE_KEY.A), b = Sign<ArrowSign>("LineSign", "_lineKey", LINE_KEY.B);
        LevelMgr.Instance.RespawnSignsAndTexts(21);
        // The station sign shows the station name, a newline, then the current line's label.
        Assert.Equal("Goya\nLínea 1", sign.text);
        Assert.Equal("Línea 1", a.text);
        Assert.Equal("Línea 3", b.text);
    }

    static InteractiveMapStation MapStation(GameObject parent, int id, string name, Vector3 position)
    {
        // The station name serves as both the object name and StationName.
        InteractiveMapStation s = Child(parent, name).AddComponent<InteractiveMapStation>();
        s.Id = id;
        s.StationName = name;
        s.transform.position = position;
        return s;
    }

    static GameObject Ui(string name, GameObject parent)
    {
        // The RectTransform is made 1 by 1 and parented with worldPositionStays false, so it keeps
        // its local layout.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1, 1);
        return go;
    }

    [Fact]
    public void MapDrawsTheMissionPathZoomsDragsAndReadsStations()
    {
        GameMgr game = Game();
        MapMgr.Instance.LoadMapObject();
        game.CurrentStation = Line1[0];
        game.TargetStation = Line1[2];
        game.CurrentMissionPath = Line1.GetRange(0, 3);
        GameObject piece = new GameObject("Piece", typeof(RectTransform)), mapObj = new GameObject("Map"), stations = new GameObject("Stations");
        EngineHost.RegisterAsset("Piece", piece);
        mapObj.SetActive(false);
        Camera cam = new GameObject("MapCam").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, 10);
        // The path stations sit at (0,0), (3,4) and (3,10).
        List<InteractiveMapStation> list = new List<InteractiveMapStation> { MapStation(stations, 17, "Las Rosas", Vector3.zero),
            MapStation(stations, 18, "Alsacia", new Vector3(3, 4, 0)), MapStation(stations, 19, "La Almudena", new Vector3(3, 10, 0)) };
        InteractiveMap map = Build<InteractiveMap>("InteractiveMap", "_pathSprite", piece, "_stationIdList", list, "_mapObj", mapObj, "_mapCam", cam,
            "_wheelMovSpeed", 10f, "_mapSpriteSize", 1 / 128f, "_maxCamSize", 8f, "_minCamSize", 2f, "_mapLimits", new Vector4(-20, -20, 15, 20), "_dragSpeed", 1f, "_dragZoomK", 0.12f);
        map.Open();
        // The two path pieces have heights equal to the distances between stations: (0,0) to (3,4)
        // gives 5 by the 3-4-5 triangle, and (3,4) to (3,10) gives 6.
        Assert.Equal(new[] { 5f, 6f }, mapObj.GetComponentsInChildren<RectTransform>().Select(r => r.sizeDelta.y));
        foreach (float wheel in new[] { 0.1f, 1f })
        {
            EngineHost.SetAxis("Mouse ScrollWheel", wheel);
            EngineHost.RunFrame();
        }
        // Two scroll frames of 0.1 and 1 leave the orthographic size at _maxCamSize, 8.
        Assert.Equal(8f, cam.orthographicSize);
        EngineHost.SetAxis("Mouse ScrollWheel", 0f);
        EngineHost.SetButton("Fire3", true);
        // With Fire3 held, the mouse moves from x 100 to 300. The camera ends at x 15, the third
        // component of _mapLimits, with y and z unchanged.
        foreach (float x in new[] { 100f, 200f, 300f })
        {
            EngineHost.SetMousePosition(new Vector3(x, 100, 0));
            EngineHost.RunFrame();
        }
        Assert.Equal(new Vector3(15, 0, 10), cam.transform.position);
        map.Close();
        Assert.False(mapObj.activeSelf);
        map.Open();
        EngineHost.RunFrame();
        // Reopening still leaves two path pieces, so a second Open does not stack another set of
        // pieces.
        Assert.Equal(2, mapObj.GetComponentsInChildren<RectTransform>().Length);
        map.Close();
        // ReadStation is only exercised after a current mission and a UIHelper with its texts
        // exist.
        Set(game, "_currentMission", new Mission { Id = 1, Type = GameMgr.MISSION_TYPE.EXPLORATION });
        Text text = Ui("Text", stations).AddComponent<Text>();
        Build<UIHelper>("UIHelper", "_backText", text, "_coloredText", Ui("Colored", stations).AddComponent<Text>(), "_balloon", new GameObject("Balloon"));
        map.ReadStation(list[1].gameObject);
        Assert.Equal("Alsacia", text.text);
        // The clip name is "st_" plus the id padded to three digits, so station 18 gives "st_018".
        Assert.True(AudioController.IsPlaying("st_018"));
        // Setting the id and name directly and then calling ReadStationText reads station 19 the
        // same way, giving "st_019".
        map.SetCurrentStationId(19);
        map.SetCurrentStationName("La Almudena");
        map.ReadStationText();
        Assert.Equal("La Almudena", text.text);
        Assert.True(AudioController.IsPlaying("st_019"));
    }

    static int Future(GameObject content)
    {
        // Instantiated copies of the "Past" image are named "Past(Clone)", so this counts every
        // image except the past footprints.
        return content.GetComponentsInChildren<Image>().Count(i => i.name != "Past(Clone)");
    }

    [Fact]
    public void MetroMapMarksTheStationsAndWalksTheRoute()
    {
        GameMgr game = Game();
        MapMgr.Instance.LoadMapObject();
        game.CurrentStation = Line1[2];
        Set(game, "_currentMission", new Mission { Type = GameMgr.MISSION_TYPE.EXPLORATION });
        GameObject canvas = new GameObject("Canvas"), stations = new GameObject("Stations"), current = new GameObject("Current"), target = new GameObject("Target");
        canvas.AddComponent<Canvas>();
        int[] route = { 17, 18, 19, 20, 21, 42, 73, 72, 71, 70 };
        // The route stations are spaced 10 apart on x, so route index i sits at x = 10 * i.
        for (int i = 0; i < route.Length; i++) MapStation(stations, route[i], "S" + route[i], new Vector3(10 * i, 0, 0));
        Camera cam = new GameObject("MapCam").AddComponent<Camera>();
        GameObject mapGo = Ui("MetroMap", canvas), content = Ui("Content", mapGo);
        // The map starts inactive so its fields are set first. Each later SetActive(true) redraws
        // it from the current game state.
        mapGo.SetActive(false);
        InteractiveMetroMap map = mapGo.AddComponent<InteractiveMetroMap>();
        GameObject image = Ui("Image", canvas);
        Set(map, "_StationsRootObj", stations, "_MetroMapImageObj", image, "_mapCamera", cam, "_minZoomScale", 0.5f, "_maxZoomScale", 2f,
            "_sliderZoom", new GameObject("Zoom").AddComponent<Slider>(), "_StepsSeparation", 4f, "_imagesScale", 1f, "_leftFeetFuture", Ui("Left", canvas).AddComponent<Image>(),
            "_rightFeetFuture", Ui("Right", canvas).AddComponent<Image>(), "_feetsPast", Ui("Past", canvas).AddComponent<Image>(), "_timeBetweenFutureFeets", 0.1f,
            "_CurrentStationImg", current, "_TargetStationImg", target);
        mapGo.SetActive(true);
        // On an exploration mission only the current marker shows, placed on station 19 at x 20.
        Assert.True(current.activeSelf && !target.activeSelf);
        Assert.Equal(new Vector3(20, 0, 0), current.transform.position);
        mapGo.SetActive(false);
        Set(game, "_currentMission", new Mission { Type = GameMgr.MISSION_TYPE.MOBILITY });
        game.CurrentMissionPath = Line1.GetRange(0, 3);
        game.CurrentLine = MapMgr.Instance.Map.LinesList[1];
        Line line4 = game.TargetLine = MapMgr.Instance.Map.LinesList.Find(l => l.Id == 4);
        game.TargetStation = line4.StationsList.Find(s => s.Id == 70);
        mapGo.SetActive(true);
        // Station 70 is the last of the ten route stations, index 9, so the target marker sits at
        // x 90.
        Assert.Equal(new Vector3(90, 0, 0), target.transform.position);
        Assert.Equal(230, cam.orthographicSize);
        Assert.Equal(new[] { 15f, 10f, 5f, 0f }, content.GetComponentsInChildren<Image>().Select(i => i.transform.position.x));
        EngineHost.RunSeconds(0.5f);
        int shown = Future(content);
        EngineHost.RunSeconds(0.5f);
        // With 0.1 seconds between future footprints, more of them appear between 0.5 and 1 second
        // than by 0.5.
        Assert.True(Future(content) > shown && shown > 0);
        map.ZoomIn();
        // One zoom-in moves the scale from 1 to 1.25. Four zoom-outs would go 1.25 → 0.25 in steps
        // of 0.25 but stop at _minZoomScale, 0.5.
        Assert.Equal(1.25f, image.transform.localScale.x);
        for (int i = 0; i < 4; i++) map.ZoomOut();
        Assert.Equal(0.5f, image.transform.localScale.x);
        // While a drag is in progress the footprint count stays the same. It only grows again
        // after OnEndDrag.
        map.OnBeginDrag(new PointerEventData(EventSystem.current));
        shown = Future(content);
        EngineHost.RunSeconds(1);
        Assert.Equal(shown, Future(content));
        map.OnEndDrag(new PointerEventData(EventSystem.current));
        EngineHost.RunSeconds(0.5f);
        Assert.True(Future(content) > shown);
        mapGo.SetActive(false);
        // Deactivating removes every image under content and sets the camera size back to 5.
        Assert.Empty(content.GetComponentsInChildren<Image>());
        Assert.Equal(5, cam.orthographicSize);
        // Target and current are now on the same line, and the target is Line1[4], station 21 at x
        // 40.
        game.CurrentMissionPath = Line1.GetRange(1, 4);
        game.TargetLine = game.CurrentLine;
        game.TargetStation = Line1[4];
        mapGo.SetActive(true);
        Assert.Equal(new Vector3(40, 0, 0), target.transform.position);
        mapGo.SetActive(false);
        Set(game, "_currentMission", new Mission { Type = GameMgr.MISSION_TYPE.EXPLORATION });
        mapGo.SetActive(true);
        EngineHost.RunSeconds(0.5f);
        // An exploration mission draws no future footprints.
        Assert.Equal(0, Future(content));
        mapGo.SetActive(false);
        Set(game, "_currentMission", new Mission { Type = GameMgr.MISSION_TYPE.MOBILITY });
        game.TargetLine = line4;
        mapGo.SetActive(true);
        EngineHost.RunSeconds(0.5f);
        NoErrors();
    }
}
