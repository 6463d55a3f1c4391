/*
 * Tests for avatar customization, the element and saved-game scroll lists, new games and the XML
 * save file. Menu sets up the data and game managers with a current player. Customization builds
 * two models, each a body with three elements for every part in Parts, plus a panel set per
 * gender. It keeps them in _models and _panels, so Shown, BodyColor and Visible can read back what
 * the manager changed. WriteSave writes a file with two players for the saved-game tests, whose
 * rows come from the template that Row builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Avatar customization, new game and saved games.
public class CustomizationTests : GameTest
{
    /// <summary>
    /// Part order fixes the element field names (Torso gives _torsoElements), the avatar XML tags
    /// and the columns of Shown.
    /// </summary>
    static readonly string[] Parts = { "Hair", "Head", "Torso", "Legs", "Feet" };
    static readonly Color[] Skin = { Color.white, Color.gray, Color.black };
    /// <summary>
    /// Both lists grow with each Customization call; _panels keeps every panel in creation order
    /// for Visible.
    /// </summary>
    readonly List<Model> _models = new List<Model>();
    readonly List<GameObject> _panels = new List<GameObject>();

    void Menu()
    {
        Build<DataMgr>("DataMgr");
        BuildGameMgr();
        GameMgr.Instance.CurrentPlayer = new Player { Id = "ana", Name = "Ana García" };
    }

    void WriteSave()
    {
        // Game 0 gets two sessions, the second being the first with its day changed, plus 5 coins
        // and Easy. Game 1 has no sessions, and the second player has no Games element at all.
        string s1 = "<Session id='0'><Date>01/03/2016</Date><Time>10:00</Time><Difficulty>Easy</Difficulty><Duration>20</Duration></Session>";
        string games = Game(0, s1 + s1.Replace("01/", "02/"), 5, "Easy", 0) + Game(1, "", 0, "None", 1);
        File.WriteAllText(SaveFile, "<SaveData><Tutors/><Players><Player id='ana' name='Ana García' age='12'><Games>" + games +
            "</Games></Player><Player id='luis' name='Luis' age='13'/></Players></SaveData>");
    }

    /// <summary>
    /// Avatar ids follow p % 3, giving Hair 0, Head 1, Torso 2, Legs 0 and Feet 1, which a clicked
    /// row shows as B 0 1 2 0 1.
    /// </summary>
    static string Game(int id, string sessions, int coins, string difficulty, int model)
    {
        string avatar = "<Model id='" + model + "' name='m'/>";
        for (int p = 0; p < 5; p++) avatar += "<" + Parts[p] + " id='" + (p % 3) + "' name='e'/>";
        return "<Game id='" + id + "'><Sessions>" + sessions + "</Sessions><Coins>" + coins + "</Coins><DifficultyReached>" + difficulty +
            "</DifficultyReached><Avatar>" + avatar + "</Avatar></Game>";
    }

    string SaveFile { get { return DataPath + "\\SavedData.xml"; } }

    /// <summary>
    /// Each gender gets a pivot holding the body (Chico for 0, Chica for 1) and three elements per
    /// part. It also gets one panel list for parts and one per color kind, 25 panels per gender.
    /// Index 0 is G0 0 and index 5 is G0 HairColor0, the two panels turned on. A second call
    /// appends, so its manager gets all four models, while indices 0 and 5 still point at the first
    /// call's panels.
    /// </summary>
    CustomizationMgr Customization(Text name = null)
    {
        List<GenderCustomizationUI> genders = new List<GenderCustomizationUI>();
        for (int m = 0; m < 2; m++)
        {
            GameObject pivot = new GameObject("Pivot");
            Model model = new Model { ModelBody = Element(pivot, m == 0 ? "Chico" : "Chica"), BodyColors = new List<Color>(Skin) };
            foreach (string part in Parts)
                Set(model, "_" + part.ToLower() + "Elements", new List<GameObject> { Element(pivot, part + "0"), Element(pivot, part + "1"), Element(pivot, part + "2") });
            _models.Add(model);
            GenderCustomizationUI ui = new GenderCustomizationUI();
            foreach (string list in new[] { "", "HairColor", "ChestColor", "PantsColor", "ShoesColor" }) Set(ui, list + "PanelList", Panels("G" + m + " " + list));
            genders.Add(ui);
        }
        _panels[0].SetActive(true);
        _panels[5].SetActive(true);
        return Build<CustomizationMgr>("CustomizationMgr", "_models", _models, "_genderPanelList", genders, "_playerNameText", name, "_rotationAngle", 30f);
    }

    static GameObject Element(GameObject pivot, string name)
    {
        GameObject e = Child(pivot, name);
        e.AddComponent<SkinnedMeshRenderer>();
        e.AddComponent<Animator>();
        return e;
    }

    List<GameObject> Panels(string name)
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < 5; i++)
        {
            list.Add(new GameObject(name + i));
            list[i].SetActive(false);
        }
        _panels.AddRange(list);
        return list;
    }

    /// <summary>
    /// Encodes what is active: B or - for the body, then for each part the indices of its active
    /// elements, or - if none. For example, hair 1, head 2 and the rest at 0 give B 1 2 0 0 0.
    /// </summary>
    string Shown(int model)
    {
        string shown = _models[model].ModelBody.activeSelf ? "B" : "-";
        foreach (string part in Parts)
        {
            string ids = "";
            List<GameObject> list = Get<List<GameObject>>(_models[model], "_" + part.ToLower() + "Elements");
            for (int i = 0; i < list.Count; i++) if (list[i].activeSelf) ids += i;
            shown += " " + (ids == "" ? "-" : ids);
        }
        return shown;
    }

    Color BodyColor(int model) { return _models[model].ModelBody.GetComponent<Renderer>().material.color; }

    /// <summary>
    /// Names of the active panels in creation order, joined by commas.
    /// </summary>
    string Visible() { return string.Join(",", _panels.FindAll(p => p.activeSelf).ConvertAll(p => p.name)); }

    static RectTransform Rect(Transform parent, string name, float width, float height)
    {
        RectTransform r = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        r.SetParent(parent, false);
        r.sizeDelta = new Vector2(width, height);
        return r;
    }

    /// <summary>
    /// The scroll is 300 by 400, with an empty Panel_Content as child 0. The component is added
    /// while the object is inactive and its fields are set before activation, so its layout starts
    /// with them.
    /// </summary>
    static T Scroll<T>(GameObject panel, params object[] fields) where T : Component
    {
        RectTransform scroll = Rect(panel.transform, "Scroll", 300, 400);
        Rect(scroll, "Panel_Content", 300, 0);
        scroll.gameObject.SetActive(false);
        T c = scroll.gameObject.AddComponent<T>();
        Set(c, fields);
        scroll.gameObject.SetActive(true);
        return c;
    }

    /// <summary>
    /// An inactive template that the scroll systems receive as _element, carrying the given
    /// scripts.
    /// </summary>
    static GameObject Template(string name, params Type[] scripts)
    {
        GameObject t = new GameObject(name, typeof(RectTransform));
        t.SetActive(false);
        foreach (Type s in scripts) t.AddComponent(s);
        return t;
    }

    /// <summary>
    /// A saved-game row template: texts in the order name, coins, difficulty and last session, plus
    /// a hidden Button_Play.
    /// </summary>
    static GameObject Row()
    {
        GameObject row = Template("Partida", typeof(Button), typeof(AvatarChangeButtonScript));
        foreach (string t in new[] { "Text_Name", "Text_Coins", "Text_DifficultyReached", "Text_LastSession" }) Child(row, t).AddComponent<Text>();
        Child(row, "Button_Play").AddComponent<Button>().gameObject.SetActive(false);
        return row;
    }

    static string Texts(GameObject row) { return string.Join("|", Array.ConvertAll(row.GetComponentsInChildren<Text>(), t => t.text)); }

    [Fact]
    public void CustomizingChangesTheAvatarAndThePanels()
    {
        Menu();
        Text name = new GameObject("Text_PlayerName").AddComponent<Text>();
        CustomizationMgr mgr = Customization(name);
        // After one frame, the name label holds the current player's name, model 0 shows element 0
        // of every part and model 1 is hidden.
        EngineHost.RunFrame();
        Assert.Equal("Ana García", name.text);
        Assert.Equal("B 0 0 0 0 0", Shown(0));
        Assert.Equal("- - - - - -", Shown(1));
        // The head index also sets the body color: head 2 gives Skin[2].
        mgr._ChangeHair(1);
        mgr._ChangeHead(2);
        mgr._ChangeTorso(1);
        mgr._ChangeLegs(2);
        mgr._ChangeFeet(1);
        Assert.Equal("B 1 2 1 2 1", Shown(0));
        Assert.Equal(Skin[2], BodyColor(0));
        // Randomize keeps exactly one element per part active.
        mgr.Randomize();
        Assert.Matches("^B [012] [012] [012] [012] [012]$", Shown(0));
        // Two left turns and one right turn at 30 degrees leave the pivot at 30, so a left turn
        // adds 30 degrees about y.
        mgr.RotateLeft();
        mgr.RotateLeft();
        mgr.RotateRight();
        Transform pivot = _models[0].ModelBody.transform.parent;
        Assert.Equal(30f, pivot.eulerAngles.y, 3);
        mgr.ResetRotation();
        Assert.True(pivot.rotation == Quaternion.identity);
        // Switching to model 1 hides model 0, shows model 1 with its default elements, and moves
        // the visible panels to gender 1's first part panel and first hair color panel.
        mgr._ChangeModel(1);
        Assert.Equal("- - - - - -", Shown(0));
        Assert.Equal("B 0 0 0 0 0", Shown(1));
        Assert.Equal("G1 0,G1 HairColor0", Visible());
        // Panel 1 is the head, which has no color list, so it is skipped. Panel 2, for example,
        // calls ShowChestColorPanel(1) and leaves G1 2 and G1 ChestColor1 shown.
        string[] colors = { "Hair", "", "Chest", "Pants", "Shoes" };
        foreach (int panel in new[] { 0, 2, 3, 4 })
        {
            mgr.ShowPanel(panel);
            Call(mgr, "Show" + colors[panel] + "ColorPanel", 1);
            Assert.Equal("G1 " + panel + ",G1 " + colors[panel] + "Color1", Visible());
        }
        NoErrors();
    }

    [Fact]
    public void ElementButtonsAreLaidOutAndChangeTheAvatar()
    {
        Menu();
        Customization();
        CharacterCustomizationNavigation nav = Build<CharacterCustomizationNavigation>("EventSystem");
        Type[] scripts = { typeof(hairElement), typeof(headElement), typeof(bodyElement), typeof(legsElement), typeof(feetElement) };
        GameObject[] panels = new GameObject[5];
        for (int p = 0; p < 5; p++)
        {
            panels[p] = new GameObject("Panel_" + Parts[p]);
            GameObject template = Template("Boton " + Parts[p], typeof(Button), scripts[p]);
            Child(template, "Text").AddComponent<Text>().text = Parts[p];
            // Each part's scroll has two columns, a cell height of half the width and the part's
            // index.
            Scroll<ScrollSystem_CharacterCustomization>(panels[p], "_element", template, "_eventSystem", nav.gameObject, "_myElementsPanel", panels[p],
                "_bodyPart", p, "_columNumber", 2, "_elementHeigthPerWidth", 0.5f);
        }
        // A plain ScrollSystem that lays out 4 copies in 3 columns of square cells; content is its
        // child 0.
        Transform content = Scroll<ScrollSystem>(new GameObject("Panel_Copies"), "_element", Template("Copia"), "_columNumber", 3, "_elementNumber", 4, "_elementHeigthPerWidth", 1f).transform.GetChild(0);
        EngineHost.RunFrame();
        List<GameObject> hair = nav.ButtonSystem_HairElemts;
        // One button per element, numbered from 1.
        Assert.Equal(new[] { "Boton Hair 1", "Boton Hair 2", "Boton Hair 3" }, hair.ConvertAll(b => b.name));
        Assert.Equal("Hair 3", hair[2].GetComponentInChildren<Text>(true).text);
        // With two columns across 300 units, a cell is 150 wide and 75 high. The third button,
        // index 2, falls in row 1, column 0, so anchorMax x is 0.5 and its center sits at -(1 +
        // 0.5) * 75 = -112.5.
        RectTransform third = hair[2].GetComponent<RectTransform>();
        Assert.Equal(new Vector2(0.5f, 1f), third.anchorMax);
        Assert.Equal(new Vector2(0f, -112.5f), third.anchoredPosition);
        // Cells here are 100 by 100, so copy index 3, in row 1, is centered at -150.
        Assert.Equal(4, content.childCount);
        Assert.Equal(new Vector2(0f, -150f), ((RectTransform)content.GetChild(3)).anchoredPosition);
        foreach (GameObject p in panels) p.SetActive(true);
        EngineHost.RunFrame();
        // Hair button 1, head button 2 and feet button 1 give B 1 2 0 0 1, and head 2 sets
        // Skin[2].
        hair[1].GetComponent<Button>().onClick.Invoke();
        nav.ButtonSystem_HeadElemts[2].GetComponent<Button>().onClick.Invoke();
        nav.ButtonSystem_FeetElemts[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal("B 1 2 0 0 1", Shown(0));
        Assert.Equal(Skin[2], BodyColor(0));
        // The buttons of the selected elements become non-interactable: hair 1 reads 101, head 2
        // reads 110, and the parts left at 0 read 011.
        nav._SetSelectedElements();
        List<GameObject>[] lists = { hair, nav.ButtonSystem_HeadElemts, nav.ButtonSystem_BodyElemts, nav.ButtonSystem_LegsElemts, nav.ButtonSystem_FeetElemts };
        Assert.Equal("101 110 011 011 101", string.Join(" ", Array.ConvertAll(lists, l => string.Concat(l.ConvertAll(b => b.GetComponent<Button>().interactable ? "1" : "0")))));
        NoErrors();
    }

    [Fact]
    public void SavingTheNewGameStoresTheAvatarAndLoadsTheStation()
    {
        Menu();
        // The player is added to the save file first, so the new game can be written under that
        // player's entry.
        DataMgr.Instance.AddNewPlayerXML(new Player { Id = "ana", Name = "Ana García", Age = 12 });
        EngineHost.RegisterScene(3, "Sc_Base", () => new GameObject("Base"));
        CustomizationMgr mgr = Customization();
        CharacterCustomizationNavigation nav = Build<CharacterCustomizationNavigation>("EventSystem");
        EngineHost.RunFrame();
        mgr._ChangeModel(1);
        mgr._ChangeHair(2);
        mgr._ChangeHead(1);
        // Saving sets up game 0 and loads scene 3, registered as Sc_Base; the next frame completes
        // the load.
        nav._SaveGameAndLoadScene();
        EngineHost.RunFrame();
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal("0 Hair2", GameMgr.Instance.CurrentGame.Id + " " + GameMgr.Instance.CurrentGame.Avatar.Hair.Name);
        XmlDocument doc = new XmlDocument();
        doc.Load(SaveFile);
        XmlElement saved = (XmlElement)doc.SelectSingleNode("//Player[@id='ana']/Games/Game[@id='0']");
        // A new game starts with 0 coins and difficulty None. The avatar tags keep Parts order
        // after Model, each with the element index as id and the element object's name.
        Assert.Equal("0 None", saved["Coins"].InnerText + " " + saved["DifficultyReached"].InnerText);
        string avatar = "";
        foreach (XmlElement e in saved["Avatar"].ChildNodes) avatar += e.Name + e.GetAttribute("id") + "=" + e.GetAttribute("name") + " ";
        Assert.Equal("Model1=Chica Hair2=Hair2 Head1=Head1 Torso0=Torso0 Legs0=Legs0 Feet0=Feet0 ", avatar);
    }

    [Fact]
    public void ASecondCustomizationScreenKeepsItsManagerPastTheNextLoad()
    {
        Menu();
        EngineHost.RegisterScene(3, "Sc_Base", () => new GameObject("Base"));
        Customization();
        EngineHost.RunFrame();
        // A second manager is built after the first; after scene 3 loads, an instance must still
        // be set.
        Customization();
        Application.LoadLevel(3);
        EngineHost.RunFrame();
        Assert.True(CustomizationMgr.Instance != null);
    }

    [Fact]
    public void SavedGamesListThePlayersGamesOrOpenTheLogin()
    {
        WriteSave();
        Menu();
        MainMenuNavigation menu = Build<MainMenuNavigation>("EventSystem");
        // Panel_0 is shown on success, Panel_1 is the login panel and Panel_2 is the failure
        // panel.
        List<GameObject> panels = Panels("Panel_");
        GameObject shown = panels[0], login = panels[1], fail = panels[2];
        InputField loginInput = Child(login, "Input_Login").AddComponent<InputField>();
        loginInput.text = "ana";
        InputField user = new GameObject("Input_User").AddComponent<InputField>();
        user.text = "ana";
        ScrollSystem_SavedGames saved = Scroll<ScrollSystem_SavedGames>(new GameObject("Panel_SavedGames"), "_element", Row(), "_elementHeigthPerWidth", 0.25f,
            "_loginPanel", login, "_loginFailPanel", fail, "_thigsToActivate", new List<GameObject> { shown });
        // The user name is read from the input on the given object, then SetUp fills one row per
        // saved game.
        saved.LoadUserName(user.gameObject);
        saved.SetUp();
        Assert.True(shown.activeSelf);
        List<GameObject> rows = menu.Buttons_SavedGames;
        // Rows show the later session's date as the last session, and ---- for a game without
        // sessions.
        Assert.Equal("Nombre: Ana García|Monedas: 5|Dificultad alcanzada: Easy|Ultima partida: 02/03/2016", Texts(rows[0]));
        Assert.Equal("Nombre: Ana García|Monedas: 0|Dificultad alcanzada: None|Ultima partida: ----", Texts(rows[1]));
        // Selecting row 0 and then row 1 disables only row 1 and shows its play button.
        menu._Panel_SavedGames_SaveSelection(rows[0]);
        menu._Panel_SavedGames_SaveSelection(rows[1]);
        Assert.True(rows[0].GetComponent<Button>().interactable);
        Assert.False(rows[1].GetComponent<Button>().interactable);
        Assert.True(rows[1].transform.Find("Button_Play").gameObject.activeSelf);
        Transform content = saved.transform.GetChild(0);
        // The children are counted after a frame, by which time the removed rows are gone.
        saved._RemoveButtons(content);
        EngineHost.RunFrame();
        Assert.Equal(0, content.childCount);
        // An unknown user opens the login and failure panels and clears the login input.
        user.text = "nadie";
        saved.LoadUserName(user.gameObject);
        saved.SetUp();
        Assert.True(login.activeSelf && fail.activeSelf);
        Assert.Equal("", loginInput.text);
        // A known player without games becomes current and leaves the list empty.
        user.text = "luis";
        saved.LoadUserName(user.gameObject);
        saved.SetUp();
        Assert.Equal("Luis", GameMgr.Instance.CurrentPlayer.Name);
        Assert.Equal(0, content.childCount);
    }

    [Fact]
    public void ClickingASavedGameShowsItsAvatarAndMakesItCurrent()
    {
        WriteSave();
        Menu();
        MainMenuNavigation menu = Build<MainMenuNavigation>("EventSystem");
        Customization();
        ScrollSystem_SavedGames saved = Scroll<ScrollSystem_SavedGames>(new GameObject("Panel_SavedGames"), "_element", Row(), "_elementHeigthPerWidth", 0.25f,
            "_thigsToActivate", new List<GameObject>());
        // UserName is set directly instead of through LoadUserName.
        saved.UserName = "ana";
        saved.SetUp();
        EngineHost.RunFrame();
        // Row 1 holds game 1: model 1 with ids 0 1 2 0 1 from Game. Its head 1 gives Skin[1], and
        // it becomes the current game.
        menu.Buttons_SavedGames[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal("- - - - - -", Shown(0));
        Assert.Equal("B 0 1 2 0 1", Shown(1));
        Assert.Equal(Skin[1], BodyColor(1));
        Assert.Equal(1, GameMgr.Instance.CurrentGame.Id);
        NoErrors();
    }

    [Fact]
    public void ANewGameTakesTheIdAfterTheSavedOnes()
    {
        WriteSave();
        Menu();
        EngineHost.RegisterScene(3, "Sc_Base", () => new GameObject("Base"));
        Customization();
        EngineHost.RunFrame();
        // The saved games use ids 0 and 1, so the new one takes 2, and the player now has three
        // games.
        Build<CharacterCustomizationNavigation>("EventSystem")._SaveGameAndLoadScene();
        Assert.Equal(2, GameMgr.Instance.CurrentGame.Id);
        Assert.Equal(3, GameMgr.Instance.CurrentPlayer.Games.Count);
    }
}
