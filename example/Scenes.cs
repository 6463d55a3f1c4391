/*
 * Builds every scene of the game in code. Register maps build indices 0 to 4 to builder methods
 * and registers the shared assets by path for Resources.Load: avatar part models, seven mission
 * objects, coins, pointer, helper prefabs and NPC materials. The builders use small helpers: Go
 * and Ui create objects, Btn wires click listeners in order, and Add<T> attaches a script with its
 * private serialized fields set through EngineHost.SetField while the object is inactive. Manager
 * singletons are created only when their Instance is null, so revisiting a scene reuses the ones
 * still alive. The menu and the customization screen share the avatar build in Avatars.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

// The game's scenes, built in code with the objects and serialized fields their scene files would hold (blank placeholder art).
static class Scenes
{
    /// <summary>
    /// Each model also gets five parts with two variants each, named like "Chica_Torso2".
    /// </summary>
    static readonly string[] Models = { "Chico", "Chica" };
    static readonly string[] Parts = { "Pelo", "Cabeza", "Torso", "Piernas", "Pies" };
    /// <summary>
    /// Matched to Parts by position: the element script for the part at the same index.
    /// </summary>
    static readonly Type[] ElementScripts = { typeof(hairElement), typeof(headElement), typeof(bodyElement), typeof(legsElement), typeof(feetElement) };
    /// <summary>
    /// PlayerController's masks are built as 1 &lt;&lt; 8 and 1 &lt;&lt; 9, so the floor and the
    /// mission objects must sit on these layers.
    /// </summary>
    const int FloorLayer = 8, ObjLayer = 9;

    public static void Register()
    {
        // The number is the build index used by LoadScene and reported by loadedLevel. The name is
        // what loadedLevelName returns and what loads by name use, as in
        // _ApplicationLoadLevel("Sc_MainMenu").
        EngineHost.RegisterScene(0, "Sc_Splash", SplashScene);
        EngineHost.RegisterScene(1, "Sc_MainMenu", MainMenuScene);
        EngineHost.RegisterScene(2, "Sc_CharacterCustomization", CustomizationScene);
        EngineHost.RegisterScene(3, "Sc_Base", BaseScene);
        EngineHost.RegisterScene(4, "L2_BASIC_00", StationScene);
        foreach (string m in Models)
        {
            Asset(m).AddComponent<Animator>();
            foreach (string p in Parts)
                for (int i = 1; i <= 2; i++) Asset(m + "_" + p + i).AddComponent<Animator>();
        }
        GameObject reward = Asset("Recompensa");
        // A mission object: its trigger box around it and its rally point, two metres in front of it.
        for (int id = 1; id <= 7; id++)
        {
            GameObject o = Asset("MObj_" + id.ToString("00"));
            o.layer = ObjLayer;
            BoxCollider box = o.AddComponent<BoxCollider>();
            box.isTrigger = true;
            // The box spans local z from -3 to 1 and y from 0 to 1, so the rally point at z -2
            // lies inside it.
            box.center = new Vector3(0f, 0.5f, -1f);
            box.size = new Vector3(2f, 1f, 4f);
            GameObject rally = Go("Punto", o);
            rally.transform.localPosition = new Vector3(0f, 0f, -2f);
            // The field names are the script's private serialized names as spelled, each followed
            // by its value.
            Set(o.AddComponent<InteractiveObj>(), "_type", InteractiveObj.I_TYPE.QUEST, "_id", id, "_questObjReward", reward, "_ralyPoint", rally.transform);
        }
        Asset("Prefabs/algun_tipo_de_prefijo_1");
        foreach (string c in new[] { "Watch", "Use", "Talk", "Quest", "Pick" }) Asset("Coin_" + c);
        Asset("Puntero");
        Asset("Ayudante_tren");
        foreach (string m in new[] { "Chest/Camisa", "Legs/Vaqueros", "Feet/Zapato" })
            EngineHost.RegisterAsset("NPC_Boy/" + m + "/Blank", new Material { name = m });
    }

    static GameObject Asset(string path)
    {
        GameObject g = new GameObject(path);
        EngineHost.RegisterAsset(path, g);
        return g;
    }

    static void Set(object target, params object[] fields)
    {
        // Arguments come in pairs: the field name at an even index and its value right after it.
        for (int i = 0; i < fields.Length; i += 2) EngineHost.SetField(target, (string)fields[i], fields[i + 1]);
    }

    // Adds a script with its serialized fields set before Awake, as a scene file does.
    static T Add<T>(GameObject g, params object[] fields) where T : Component
    {
        // An object that was already inactive stays inactive, and its script wakes only when
        // something later activates it, as Crowd does with its root.
        bool active = g.activeSelf;
        g.SetActive(false);
        T c = g.AddComponent<T>();
        Set(c, fields);
        g.SetActive(active);
        return c;
    }

    static GameObject Go(string name, GameObject parent = null, string tag = null)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        if (tag != null) g.tag = tag;
        return g;
    }

    static GameObject Off(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    static GameObject At(string tag, float x, float z, string name = null)
    {
        GameObject g = Go(name ?? tag, null, tag);
        g.transform.position = new Vector3(x, 0f, z);
        return g;
    }

    static GameObject Ui(string name, GameObject parent, bool active = true, float width = 0f, float height = 0f)
    {
        // Created with a RectTransform, so Report's panel scan sees it. The size is zero unless
        // given.
        GameObject g = new GameObject(name, typeof(RectTransform));
        if (parent != null) g.transform.SetParent(parent.transform, false);
        ((RectTransform)g.transform).sizeDelta = new Vector2(width, height);
        g.SetActive(active);
        return g;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static GameObject Btn(string name, GameObject parent, params UnityAction[] calls)
    {
        GameObject g = Ui(name, parent);
        Button b = g.AddComponent<Button>();
        foreach (UnityAction c in calls) b.onClick.AddListener(c);
        return g;
    }

    static UnityAction Show(GameObject from, GameObject to)
    {
        // Hides the current panel and shows the target one. Every Volver button and the start
        // menu's own buttons use it.
        return () => { from.SetActive(false); to.SetActive(true); };
    }

    static InputField Field(string name, GameObject parent)
    {
        return Ui(name, parent).AddComponent<InputField>();
    }

    static GameObject NewCanvas(string name)
    {
        // The Canvas on this 1280×720 root makes its direct children count as top panels in
        // Report.
        GameObject c = Ui(name, null, true, 1280f, 720f);
        c.AddComponent<Canvas>();
        return c;
    }

    static GameObject NewEventSystem()
    {
        GameObject es = Go("EventSystem");
        Add<EventSystem>(es);
        return es;
    }

    // A scroll list: a sized viewport with its "Panel_Content".
    static T Scroll<T>(GameObject panel, params object[] fields) where T : Component
    {
        GameObject scroll = Ui("Scroll", panel, true, 300f, 400f);
        Ui("Panel_Content", scroll, true, 300f, 0f);
        // The script is added after Panel_Content exists, so its Awake already finds that child.
        return Add<T>(scroll, fields);
    }

    static void SplashScene()
    {
        Add<Splash>(Go("Splash"), "_splashVideo", new MovieTexture(), "_fadeInTime", 1f, "_showingTime", 2f, "_fadeOutTime", 1f,
            "_fadeInCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_fadeOutCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f), "_sceneToLoad", 1);
    }

    static void MainMenuScene()
    {
        // Returning to the menu reuses the managers already alive instead of creating second
        // copies.
        if (DataMgr.Instance == null) Add<DataMgr>(Go("DataMgr"));
        if (GameMgr.Instance == null) Game();
        if (AudioMgr.Instance == null) Add<AudioMgr>(Go("AudioMgr"));
        // No name text and no gender panels: here the models only serve the saved-games list.
        Avatars(null, new List<GenderCustomizationUI>());
        GameObject canvas = NewCanvas("Canvas_MainMenu"), es = NewEventSystem();
        GameObject start = Ui("Panel_Inicio", canvas), difficulty = Ui("Panel_Dificultad", canvas, false), register = Ui("Panel_Registro", canvas, false),
            login = Ui("Panel_Login", canvas, false), options = Ui("Panel_Opciones", canvas, false),
            access = Ui("Panel_Accesibilidad", canvas, false);
        // nav is still null here. The Salir lambda reads it only at click time, after it is
        // assigned below.
        MainMenuNavigation nav = null;
        Btn("Nueva partida", start, Show(start, difficulty));
        Btn("Cargar partida", start, Show(start, login));
        Btn("Opciones", start, Show(start, options));
        Btn("Accesibilidad", start, Show(start, access));
        Btn("Salir", start, () => nav._ApplicationQuit());
        List<GameObject> levels = new List<GameObject>();
        string[] names = { "Facil", "Normal", "Dificil" };
        for (int i = 0; i < 3; i++)
        {
            // A copy per iteration, so the buttons pass 0, 1 and 2 rather than the loop's final
            // value.
            int level = i;
            // Listeners run in the order added: the difficulty is set first, then the register
            // panel opens.
            levels.Add(Btn(names[i], difficulty, () => GameMgr.Instance.SetDifficulty(level), Show(difficulty, register)));
        }
        nav = Add<MainMenuNavigation>(es, "_buttonSystem_Dificulty", levels);

        // Both warning labels start hidden.
        NewGameNewPlayer newPlayer = Add<NewGameNewPlayer>(register, "userName", Field("Input_Usuario", register), "fullName", Field("Input_Nombre", register),
            "age", Field("Input_Edad", register), "panelExisting", Off(Label("Panel_UsuarioExistente", register, "Ese nombre de usuario ya existe").gameObject),
            "panelIncomplete", Off(Label("Panel_Incompleto", register, "Rellena todos los campos").gameObject));
        Btn("Registrar", register, newPlayer.registerNewPlayer);
        Btn("Volver", register, Show(register, start));

        InputField loginInput = Field("Input_Login", login);
        GameObject wrong = Off(Label("Panel_UsuarioIncorrecto", login, "No existe ese usuario").gameObject);
        NewGameExistingPlayer existing = Add<NewGameExistingPlayer>(login, "userName", loginInput, "panelWrongUserName", wrong);
        // The template row for saved games is kept inactive and without a parent, outside any
        // canvas, and is passed as the list's _element.
        GameObject row = Off(Ui("Partida", null));
        row.AddComponent<Button>();
        row.AddComponent<AvatarChangeButtonScript>();
        foreach (string t in new[] { "Text_Name", "Text_Coins", "Text_DifficultyReached", "Text_LastSession" }) Label(t, row);
        Off(Btn("Button_Play", row));
        GameObject games = Ui("Panel_Partidas", login, false);
        Label("Titulo", games, "Tus partidas");
        Btn("Jugar", games, () => nav._ApplicationLoadLevel(3));
        ScrollSystem_SavedGames saved = Scroll<ScrollSystem_SavedGames>(login, "_element", row, "_elementHeigthPerWidth", 0.25f,
            "_loginPanel", login, "_loginFailPanel", wrong, "_thigsToActivate", new List<GameObject> { games });
        Btn("Entrar", login, existing.searchForPlayer);
        // One click runs these in order: remove the existing rows from Panel_Content, take the
        // name typed in the login field, then SetUp.
        Btn("Ver partidas", login, () => saved._RemoveButtons(saved.transform.Find("Panel_Content")), () => saved.LoadUserName(loginInput.gameObject), saved.SetUp);
        Btn("Volver", login, Show(login, start));

        Slider[] sliders = new Slider[4];
        string[] volumes = { "Slider_General", "Slider_Efectos", "Slider_Dialogos", "Slider_Musica" };
        // Each volume slider gets a maximum of 10, set before Awake. The minimum stays at the
        // slider's default.
        for (int i = 0; i < 4; i++) sliders[i] = Add<Slider>(Ui(volumes[i], options), "m_MaxValue", 10f);
        OptionsUI optionsUI = Add<OptionsUI>(options, "_GlobalSlider", sliders[0], "_FXSlider", sliders[1], "_DialogsSlider", sliders[2], "_MusicSlider", sliders[3]);
        AudioMgr audio = AudioMgr.Instance;
        // AudioMgr.Instance is captured once at build time. The click saves the preferences first,
        // then pushes each of the four volumes to it.
        Btn("Guardar", options, optionsUI.SaveCurrentPreferences, audio._UpdateGlobalVolumen, audio._UpdateEffectsVolumen, audio._UpdateDialogVolumen, audio._UpdateMusicVolumen);
        Btn("Volver", options, Show(options, start));

        // Starts with the colours and preview targets. The twelve toggles are appended below as
        // name and value pairs.
        List<object> fields = new List<object> { "_Black", Color.black, "_White", Color.white, "_Red", Color.red, "_Yellow", new Color(1f, 0.9f, 0.1f),
            "_BackgroundBlue", new Color(0.1f, 0.2f, 0.7f), "_TextBlue", new Color(0.3f, 0.6f, 1f),
            "_PreviewBackGroundImage", Ui("Vista_Fondo", access).AddComponent<Image>(), "_PreviewText", Label("Vista_Texto", access, "Así se verán los textos") };
        List<Toggle> all = new List<Toggle>();
        foreach (string t in new[] { "SlowSpeedGame", "MediumSpeedGame", "FastSpeedGame", "LittleTextSize", "MediumTextSize", "BigTextSize",
            "ColorBlackWhite", "ColorRedWhite", "ColorWhiteBlue", "ColorYellowBlack", "ColorBlueBlack", "ColorWhiteBlack" })
        {
            all.Add(Ui(t, access).AddComponent<Toggle>());
            // The field name is built from the toggle name, for example "SlowSpeedGame" becomes
            // "_SlowSpeedGameToggle".
            fields.Add("_" + t + "Toggle");
            fields.Add(all[all.Count - 1]);
        }
        AccesibilityUI accessUI = Add<AccesibilityUI>(access, fields.ToArray());
        // Any toggle change refreshes the preview colours; the new value itself is ignored.
        foreach (Toggle t in all) t.onValueChanged.AddListener(on => accessUI.UpdateSelectedTextColors());
        Btn("Guardar", access, () => accessUI.SaveAccesibilityPreferences());
        Btn("Volver", access, Show(access, start));
    }

    static void Game()
    {
        GameObject g = Go("GameMgr");
        g.AddComponent<ScreenRaycaster>();
        List<Mission> missions = new List<Mission>();
        // Two missions per mission type, with ids 1 and 2 inside each type.
        foreach (GameMgr.MISSION_TYPE type in Enum.GetValues(typeof(GameMgr.MISSION_TYPE)))
            for (int id = 1; id <= 2; id++) missions.Add(new Mission { Id = id, Type = type });
        // A single final mission for costume 1, matching the _idList {1} of the station's
        // QuestSpots.
        Add<GameMgr>(g, "_missionList", missions, "_finalMissionsList", new List<FinalMission> { new FinalMission { CostumeId = 1 } },
            "_expMissionFileName", "Missions/exploration_missions", "_mobMissionFileName", "Missions/mobility_missions",
            "_logMissionFileName", "Missions/logic_missions", "_initMissionDelayToShowText", 2f, "_minTicketDrag", 100f);
    }

    // The avatar models shown in the menu's saved games and in the customization screen.
    static void Avatars(Text playerName, List<GenderCustomizationUI> genders)
    {
        GameObject pivot = Go("Avatar");
        List<Model> models = new List<Model>();
        foreach (string m in Models)
        {
            // lists[p] holds the two variants of part p, in the order hair, head, torso, legs,
            // feet.
            List<GameObject>[] lists = new List<GameObject>[5];
            for (int p = 0; p < 5; p++)
            {
                lists[p] = new List<GameObject>();
                for (int i = 1; i <= 2; i++) lists[p].Add(Element(pivot, m + "_" + Parts[p] + i));
            }
            models.Add(new Model { ModelBody = Element(pivot, m), BodyColors = new List<Color> { new Color(1f, 0.85f, 0.75f), new Color(0.8f, 0.6f, 0.45f), new Color(0.45f, 0.3f, 0.2f) },
                HairElements = lists[0], HeadElements = lists[1], TorsoElements = lists[2], LegsElements = lists[3], FeetElements = lists[4] });
        }
        Add<CustomizationMgr>(Go("CustomizationMgr"), "_models", models, "_genderPanelList", genders, "_playerNameText", playerName, "_rotationAngle", 30f);
    }

    static GameObject Element(GameObject pivot, string name)
    {
        GameObject e = Go(name, pivot);
        e.AddComponent<SkinnedMeshRenderer>();
        e.AddComponent<Animator>();
        return e;
    }

    static void CustomizationScene()
    {
        GameObject canvas = NewCanvas("Canvas_Personalizacion"), es = NewEventSystem();
        List<GameObject> panels = new List<GameObject>();
        for (int p = 0; p < 5; p++)
        {
            panels.Add(Ui("Panel_" + Parts[p], canvas));
            // One template button per part, inactive and without a parent, carrying the element
            // script from ElementScripts[p].
            GameObject template = Off(Ui("Boton " + Parts[p], null));
            template.AddComponent<Button>();
            template.AddComponent(ElementScripts[p]);
            Label("Text", template, Parts[p]);
            // Laid out in two columns, each element half as tall as it is wide.
            Scroll<ScrollSystem_CharacterCustomization>(panels[p], "_element", template, "_eventSystem", es, "_myElementsPanel", panels[p],
                "_bodyPart", p, "_columNumber", 2, "_elementHeigthPerWidth", 0.5f);
        }
        List<GameObject>[] colours = new List<GameObject>[4];
        string[] coloured = { "Pelo", "Torso", "Piernas", "Pies" };
        // Only the hair colour panel starts active.
        for (int c = 0; c < 4; c++) colours[c] = new List<GameObject> { Ui("Colores_" + coloured[c], canvas, c == 0) };
        GenderCustomizationUI ui = new GenderCustomizationUI { PanelList = panels, HairColorPanelList = colours[0], ChestColorPanelList = colours[1],
            PantsColorPanelList = colours[2], ShoesColorPanelList = colours[3] };
        // The same GenderCustomizationUI is given for both models, so both share one set of
        // panels.
        Avatars(Label("Text_PlayerName", canvas), new List<GenderCustomizationUI> { ui, ui });
        CustomizationMgr mgr = CustomizationMgr.Instance;
        List<GameObject> genders = new List<GameObject>();
        for (int m = 0; m < 2; m++)
        {
            // A copy per iteration, so the buttons pass model 0 and 1.
            int model = m;
            genders.Add(Btn(Models[m], canvas, () => mgr._ChangeModel(model)));
        }
        for (int p = 0; p < 5; p++)
        {
            int panel = p;
            Btn(Parts[p], canvas, () => mgr.ShowPanel(panel));
        }
        GameObject left = Btn("Girar_izq", canvas, mgr.RotateLeft), right = Btn("Girar_der", canvas, mgr.RotateRight);
        CharacterCustomizationNavigation nav = Add<CharacterCustomizationNavigation>(es, "_panelSystem_ElementSelection", panels,
            "_buttonSystem_GenderSelection", genders, "_panel_CharacterVisualizationButtons", new List<GameObject> { left, right });
        Btn("Aleatorio", canvas, mgr.Randomize);
        Btn("Guardar", canvas, nav._SaveGameAndLoadScene);
        Btn("Volver", canvas, () => nav._ApplicationLoadLevel("Sc_MainMenu"));
    }

    // The base: the map and the player with its camera, kept for the stations by the game's DontDestroyOnLoad script.
    static void BaseScene()
    {
        if (MapMgr.Instance == null) Add<MapMgr>(Go("MapMgr"));
        // When coming back from a station, the rig already exists because it carries
        // DontDestroyOnLoad. Building it again would add a second Player.
        if (GameObject.FindGameObjectWithTag("Player") != null) return;
        GameObject rig = Go("Base");
        rig.AddComponent<DontDestroyOnLoad>();
        GameObject cam = Go("GameCamera", rig, "GameCamera");
        // The camera sits 12 m up and 8 m behind, pitched 55 degrees down.
        cam.transform.position = new Vector3(0f, 12f, -8f);
        cam.transform.rotation = Quaternion.Euler(55f, 0f, 0f);
        Camera camera = cam.AddComponent<Camera>();
        Add<GameCamera>(cam, "_rotationSpeed", 1f);
        GameObject p = Go("Player", rig, "Player");
        p.AddComponent<CharacterController>();
        // The pointer and train helper are the objects Register placed under those paths.
        Add<PlayerController>(p, "_floorMask", (LayerMask)(1 << FloorLayer), "_interactiveMask", (LayerMask)(1 << ObjLayer), "_cameraPivot", Go("Pivot", p),
            "_pointerPrefab", Resources.Load("Puntero"), "_trainMovHelperPref", Resources.Load("Ayudante_tren"), "_playerRefTransform", p.transform,
            "_activeCam", camera, "_walkSpeed", 3f, "_runSpeed", 6f, "_minRalyDistance", 0.15f, "_minRalyRotation", 5f, "_pointerTime", 1f,
            "_doubleClickMaxTime", 0.3f, "_maxInactivityTime", 0.5f, "_heightControllerOffset", 0.5f,
            "_sitAnimationList", new List<AnimationClip> { new AnimationClip { length = 1f } });
    }

    // The first station, Las Rosas (line 1).
    static void StationScene()
    {
        NewEventSystem();
        Go("Main Camera", null, "MainCamera").AddComponent<Camera>();
        GameObject floor = Go("Suelo");
        floor.layer = FloorLayer;
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
        // At places each object at ground height with the given tag. The spawn tag is used twice
        // for two spawn points.
        At("SpawnPoint", 0f, -12f);
        At("InfoSpawnPoint", 6f, -8f);
        At("NpcSpawnStation", -10f, -14f);
        At("NpcSpawnStation", 10f, -14f);
        At("NpcDestinationPlatform", 0f, 20f);
        At("NpcDestinationExit", 0f, -20f);
        // The two nodes are linked a to b through next and b to a through prev.
        PatrolNode a = At("PatrolNode", -8f, 0f).AddComponent<PatrolNode>(), b = At("PatrolNode", 8f, 0f).AddComponent<PatrolNode>();
        a.node = a.transform;
        b.node = b.transform;
        a.next = b;
        b.prev = a;
        // After the location id come the mission object ids. The four spots hold ids 1 to 7
        // between them, matching MObj_01 to MObj_07.
        Spot("Maquinas_billetes", -6f, -8f, 1, 1, 2, 3);
        Spot("Bancos_anden", 4f, 14f, 2, 4, 5);
        Spot("Panel_informacion", -4f, 6f, 3, 6);
        Spot("Maquina_expendedora", 8f, 4f, 4, 7);
        // The final mission's spots for costume 1: where the costume lies, the door, the costume's trigger and the quest item's trigger.
        foreach (QuestSpot.OBJECT_TYPE type in Enum.GetValues(typeof(QuestSpot.OBJECT_TYPE)))
            Add<QuestSpot>(At("QuestSpot", -9f + 6f * (int)type, 16f, "Disfraz_" + type), "_type", type, "_idList", new List<int> { 1 });

        GameObject turnstile = At("Turnstile", 0f, -4f, "Torno");
        BoxCollider gate = turnstile.AddComponent<BoxCollider>();
        gate.size = new Vector3(2f, 2f, 1f);
        gate.isTrigger = true;
        // Doors, blocking object, light and action icon are children of the turnstile. The two
        // sprites are the open and closed textures.
        Add<Turnstile>(turnstile, "_leftDoor", Go("Puerta_izquierda", turnstile), "_rightDoor", Go("Puerta_derecha", turnstile),
            "_blockingCollider", Go("Bloqueo", turnstile), "_light", Go("Luz", turnstile).AddComponent<SpriteRenderer>(),
            "_actionSpriteObj", Off(Go("Accion", turnstile)), "_openTexture", new Sprite { name = "Verde" }, "_closeTexture", new Sprite { name = "Roja" }, "_doorsOffset", 0.5f, "_openingTime", 0.5f);

        StationBuildData data = Go("Estacion").AddComponent<StationBuildData>();
        data.StationName = "Las Rosas";
        data.StationId = 17;
        data.StationType = STATION_TYPE.L2_BASIC_00;
        data.KeyValueLineList = new List<LineKeyValue> { new LineKeyValue { Key = LINE_KEY.A, LineId = 1 } };
        Add<LevelMgr>(Go("LevelMgr"), "_stationBuildDataList", new List<StationBuildData> { data });
        GameObject sign = At("LineSign", 0f, 10f, "Cartel_Linea");
        Go("Texto", sign).AddComponent<TextMesh>();
        sign.AddComponent<ArrowSign>();

        GameObject canvas = NewCanvas("Canvas_Estacion"), panel = Ui("Panel_Texto", canvas, false);
        GameObject box = Ui("Caja_Texto", panel);
        box.AddComponent<Image>();
        Image steps = Ui("Pasos", canvas).AddComponent<Image>();
        List<Text> stepList = new List<Text>();
        for (int i = 1; i <= 4; i++) stepList.Add(Label("Paso" + i, steps.gameObject));
        GameObject ticket = Ui("Billete", canvas);
        ticket.AddComponent<Image>();
        ticket.AddComponent<Button>();
        UIHelper helper = Add<UIHelper>(Go("UIHelper"), "_textBoxRT", box.transform, "_backText", Label("Texto_Fondo", box), "_coloredText", Label("Texto_Leido", box),
            "_stepList", stepList, "_stepsBackground", steps, "_balloon", Off(Ui("Bocadillo", canvas)), "_panelFrame", Ui("Marco", canvas),
            "_panelBackground", Ui("Fondo", canvas), "_ticket", ticket, "_ticketFb", Off(Ui("Billete_Brillo", canvas)), "_mapButtonObj", Ui("Boton_Mapa", canvas),
            "_enabledStepColor", Color.black, "_disabledStepColor", Color.gray, "_disabledTextColor", Color.gray, "_readingTextColor", Color.blue,
            "_charDelay", 0.04f, "_commaDelay", 0.2f, "_periodDelay", 0.4f, "_seekTime", 0.5f);
        Btn("Ayuda", canvas, helper.AskForHelp);
        // The crowd is built only while no NPCMgr exists.
        if (NPCMgr.Instance == null) Crowd();
    }

    static void Spot(string name, float x, float z, int location, params int[] objects)
    {
        Add<MissionObjectSpot>(At("ItemAnchorSpot", x, z, name), "_questLocationIdList", new List<int> { location }, "_questObjectIdList", new List<int>(objects));
    }

    // The crowd: a pool of NPCs, the security guard and the information NPC, kept by NPCMgr from the first station on.
    static void Crowd()
    {
        // The root stays inactive while everything is added, so nothing under it wakes until
        // root.SetActive(true) at the end. The NPC_Boy children are switched off themselves, so
        // they stay inactive after that; the guard and Informador wake.
        GameObject root = Off(Go("NPCMgr"));
        for (int i = 0; i < 3; i++)
        {
            GameObject n = Off(Go("NPC_Boy_" + i, root));
            n.AddComponent<Animator>();
            n.AddComponent<NavMeshAgent>().speed = 1.5f;
            // Look(n, "Zapato") runs twice and makes two separate Zapato objects, one per foot.
            Add<NPCBehaviour>(n, "_hairElements", Look(n, "Pelo"), "_headElement", Look(n, "Cara")[0], "_headTextures", new List<Texture> { new Texture() },
                "_chestElements", Look(n, "Camisa"), "_legsElements", Look(n, "Vaqueros"), "_leftFootElements", Look(n, "Zapato"),
                "_rightFootElements", Look(n, "Zapato"), "_headBone", Go("Hueso_cabeza", n), "_stoppingDistance", 0.2f, "_speedRange", new Vector2(1f, 2f),
                "_breakTimeRange", new Vector2(1f, 3f), "_lookingTimeRange", new Vector2(1f, 2f), "_talkingTimeRange", new Vector2(2f, 4f),
                "_sittingTimeRange", new Vector2(3f, 5f), "_interactionProbability", 0.5f, "_interactionCooldown", 5f);
        }
        GameObject guard = Go("Vigilante", root);
        guard.AddComponent<Animator>();
        guard.AddComponent<NavMeshAgent>();
        SecurityMan security = Add<SecurityMan>(guard, "_head", Go("Cabeza", guard).transform, "_minDistance", 0.2f, "_speed", 1.5f, "_cooldownNodeTime", 3f);
        // 2 initial NPCs out of the pool of three, with a spawn interval of 15.
        Add<NPCMgr>(root, "_securityMan", security, "_informationNpc", Go("Informador", root), "_initialNpcs", 2, "_spawnInterval", 15f);
        root.SetActive(true);
    }

    static List<GameObject> Look(GameObject npc, string name)
    {
        GameObject g = Go(name, npc);
        g.AddComponent<MeshRenderer>();
        return new List<GameObject> { g };
    }
}
