/*
 * Checks the menu and customization navigation helpers, the splash timing, the credits scroll, Tab
 * moving between input fields, objects that survive level loads, and the single GameMgr kept
 * across menus. Btn makes a Button object, optionally as a child, with a given interactable flag.
 * On reads that flag back. Scene lambdas registered with EngineHost build each level's contents
 * when it loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The menus' buttons, the splash, the credits, keyboard navigation and the objects kept between levels.
public class MenuTests : GameTest
{
    static GameObject Btn(string name, bool interactable, GameObject parent = null)
    {
        GameObject g = parent == null ? new GameObject(name) : Child(parent, name);
        g.AddComponent<Button>().interactable = interactable;
        return g;
    }

    static bool On(GameObject button) { return button.GetComponent<Button>().interactable; }

    [Fact]
    public void MainMenuButtonsSetInteractablesLoadLevelsAndQuit()
    {
        // Loading level 1 builds a fresh MainMenuNavigation. The later name-based load goes
        // through the static Instace, not the local nav.
        EngineHost.RegisterScene(1, "Sc_MainMenu", () => Build<MainMenuNavigation>("EventSystem"));
        EngineHost.RegisterScene(2, "Sc_CharacterCustomization", () => new GameObject("Customization"));
        GameObject easy = Btn("Facil", true), hard = Btn("Dificil", true), panel = new GameObject("Panel_Options");
        // Sonido sits two levels under Panel_Options. Enabling all children must reach both it and
        // its parent Audio.
        GameObject nested = Btn("Sonido", false, Btn("Audio", false, panel));
        MainMenuNavigation nav = Build<MainMenuNavigation>("EventSystem", "_buttonSystem_Dificulty", new List<GameObject> { easy, hard });
        nav._ButtonSystem_Dificulty_SetInteractable(false);
        Assert.False(On(easy) || On(hard));
        nav._AllChildrenButtons_SetInteractableTrue(panel);
        Assert.True(On(nested) && On(nested.transform.parent.gameObject));
        // One saved-game button starts non-interactable and one interactable. Afterwards all of
        // them must be interactable.
        nav.Buttons_SavedGames = new List<GameObject> { Btn("Partida1", false), Btn("Partida2", true) };
        nav._Panel_SavedGames_AllInteractables();
        Assert.True(nav.Buttons_SavedGames.TrueForAll(On));
        nav._ApplicationLoadLevel(1);
        EngineHost.RunFrame();
        Assert.Equal(1, Application.loadedLevel);
        MainMenuNavigation.Instace._ApplicationLoadLevel("Sc_CharacterCustomization");
        EngineHost.RunFrame();
        Assert.Equal(2, Application.loadedLevel);
        nav._ApplicationQuit();
        Assert.True(EngineHost.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void CustomizationButtonsShowPanelsSetInteractablesLoadAndQuit()
    {
        EngineHost.RegisterScene(1, "Sc_MainMenu", () => new GameObject("Menu"));
        GameObject hair = new GameObject("Panel_Hair"), body = new GameObject("Panel_Body");
        hair.SetActive(false);
        body.SetActive(false);
        GameObject boy = Btn("Chico", true), girl = Btn("Chica", true), rotate = Btn("Girar", true), scroll = new GameObject("Scroll");
        GameObject item = Btn("Pelo2", false, Btn("Pelo1", false, scroll));
        CharacterCustomizationNavigation nav = Build<CharacterCustomizationNavigation>("EventSystem",
            "_panelSystem_ElementSelection", new List<GameObject> { hair, body },
            "_buttonSystem_GenderSelection", new List<GameObject> { boy, girl },
            "_panel_CharacterVisualizationButtons", new List<GameObject> { rotate });
        // Both element panels start inactive and are switched on together.
        nav._PanelSystem_ElementSelection_SetActive(true);
        Assert.True(hair.activeSelf && body.activeSelf);
        nav._ButtonSystem_GenderSelection_SetInteractable(false);
        nav._Panel_CharacterVisualizationButtons_SetInteractable(false);
        Assert.False(On(boy) || On(girl) || On(rotate));
        nav._AllChildrenButtons_SetInteractableTrue(scroll);
        Assert.True(On(item) && On(item.transform.parent.gameObject));
        nav._ApplicationLoadLevel("Sc_MainMenu");
        EngineHost.RunFrame();
        Assert.Equal(1, Application.loadedLevel);
        nav._ApplicationQuit();
        Assert.True(EngineHost.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void SplashFadesInPlaysShowsFadesOutAndLoadsTheScene()
    {
        EngineHost.RegisterScene(1, "Sc_MainMenu", () => new GameObject("Menu"));
        MovieTexture video = new MovieTexture();
        // The timing works out as: 1 second of fade-in, 2 seconds of showing, 1 second of
        // fade-out, both curves linear.
        Splash splash = Build<Splash>("Splash", "_splashVideo", video, "_fadeInTime", 1f, "_showingTime", 2f, "_fadeOutTime", 1f,
            "_fadeInCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_fadeOutCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f), "_sceneToLoad", 1);
        EngineHost.RunSeconds(0.5f);
        // Halfway through the fade-in, alpha is 0.5 and the video has not started yet.
        Assert.Equal(0.5f, Get<float>(splash, "_alphaValue"), 2);
        Assert.False(video.isPlaying);
        EngineHost.RunSeconds(0.6f);
        // At 1.1 seconds the fade-in is over, alpha holds at 1 and the video plays.
        Assert.True(video.isPlaying);
        Assert.Equal(1f, Get<float>(splash, "_alphaValue"));
        EngineHost.RunSeconds(2.4f);
        // At 3.5 seconds the fade-out is half done, so alpha is about 0.5, and no scene has loaded
        // yet.
        Assert.Equal(0.5f, Get<float>(splash, "_alphaValue"), 1);
        Assert.Equal(0, Application.loadedLevel);
        EngineHost.RunSeconds(0.7f);
        // At 4.2 seconds the fade-out has finished and scene 1 is loaded.
        Assert.Equal(1, Application.loadedLevel);
        NoErrors();
    }

    [Fact]
    public void CreditsScrollFasterWhileAKeyIsHeldAndStopAfterThePanel()
    {
        RectTransform panel = new GameObject("Creditos", typeof(RectTransform)).GetComponent<RectTransform>();
        panel.sizeDelta = new Vector2(400f, 30f);
        panel.anchoredPosition = new Vector2(0f, -50f);
        UICredits credits = Build<UICredits>("Credits", "_movilPanel", panel, "_minSpeed", 1f, "_maxSpeed", 5f, "_deltaSpeed", 1f);
        credits.StartMoving();
        EngineHost.RunFrames(3);
        // After three frames the panel sits at y = 2, not its starting -50.
        Assert.Equal(2f, panel.anchoredPosition.y);
        EngineHost.SetKey(KeyCode.Space, true);
        EngineHost.RunFrames(6);
        // Holding Space raises y by 20 over six frames, against 2 over the first three frames at
        // minimum speed.
        Assert.Equal(22f, panel.anchoredPosition.y);
        EngineHost.SetKey(KeyCode.Space, false);
        EngineHost.RunFrames(3);
        Assert.Equal(29f, panel.anchoredPosition.y);
        EngineHost.RunFrames(5);
        // Five more frames move y only from 29 to 31, just past the panel's height of 30.
        Assert.Equal(31f, panel.anchoredPosition.y);
    }

    [Fact]
    public void TabSelectsTheNextField()
    {
        Build<EventSystem>("EventSystem");
        UISelectable surname = Build<UISelectable>("Apellido");
        surname.gameObject.AddComponent<InputField>();
        UISelectable name = Build<UISelectable>("Nombre", "_first", true, "_nextSelectableObject", surname.GetComponent<Selectable>());
        name.gameObject.AddComponent<InputField>();
        EngineHost.RunFrame();
        // Name is marked _first, so it is selected on the first frame.
        Assert.Same(name.gameObject, EventSystem.current.currentSelectedGameObject);
        EngineHost.SetKey(KeyCode.Tab, true);
        EngineHost.RunFrame();
        // In the frame where Tab goes down the selection stays put. It moves to surname on the
        // following frame.
        Assert.Same(name.gameObject, EventSystem.current.currentSelectedGameObject);
        EngineHost.SetKey(KeyCode.Tab, false);
        EngineHost.RunFrame();
        Assert.Same(surname.gameObject, EventSystem.current.currentSelectedGameObject);
        NoErrors();
    }

    [Fact]
    public void KeptObjectsStayWhenALevelLoads()
    {
        EngineHost.RegisterScene(3, "Sc_Station", () => new GameObject("Station"));
        DontDestroyOnLoad kept = Build<DontDestroyOnLoad>("GameMgr");
        GameObject child = Child(kept.gameObject, "Audio"), menu = new GameObject("Menu");
        // Loading scene 3 destroys Menu but keeps the DontDestroyOnLoad object together with its
        // child. Unity's overloaded == reports destroyed objects as null.
        EngineHost.LoadScene(3);
        Assert.True(kept != null && child != null);
        Assert.True(menu == null);
        Assert.NotNull(GameObject.Find("Station"));
    }

    [Fact]
    public void BackInTheMenuOneGameMgrHandlesEachLevel()
    {
        // Scene 1 builds another GameMgr. After both loads the first one must still be the
        // Instance, and only one GameMgr may exist.
        EngineHost.RegisterScene(1, "Sc_MainMenu", () => BuildGameMgr());
        EngineHost.RegisterScene(2, "Sc_CharacterCustomization", () => new GameObject("Customization"));
        GameMgr kept = BuildGameMgr();
        EngineHost.LoadScene(1);
        EngineHost.LoadScene(2);
        Assert.True(GameMgr.Instance == kept && kept != null);
        Assert.Single(Object.FindObjectsOfType<GameMgr>());
        // Exactly one log line reports level 2 loaded, so only one GameMgr handled it.
        Assert.Single(EngineHost.Log, l => l.Contains("Level loaded: 2"));
        NoErrors();
    }
}
