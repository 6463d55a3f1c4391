using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The save file, registering a player and logging in, in the main menu as the game runs them.
public class PlayersTests : GameTest
{
    /// <summary>
    /// The save file lives directly under the test data path, and the first test checks that it is
    /// created there.
    /// </summary>
    string SaveFile { get { return DataPath + "\\SavedData.xml"; } }

    void MainMenu()
    {
        // Scene 2 is registered first so that a successful registration or login has a
        // customization scene to load.
        EngineHost.RegisterScene(2, "Sc_CharacterCustomization", () => new GameObject("CustomizationScene"));
        Build<DataMgr>("DataMgr");
        BuildGameMgr();
    }

    static InputField Field(string text)
    {
        InputField f = new GameObject("Input").AddComponent<InputField>();
        f.text = text;
        return f;
    }

    /// <summary>
    /// The two panels are the only feedback a refused registration gives. The "taken name" panel
    /// comes first, then the "incomplete" panel.
    /// </summary>
    NewGameNewPlayer Registration(string user, string full, string age, GameObject existing, GameObject incomplete)
    {
        return Build<NewGameNewPlayer>("Register", "userName", Field(user), "fullName", Field(full), "age", Field(age),
            "panelExisting", existing, "panelIncomplete", incomplete);
    }

    /// <summary>
    /// Panels start hidden, so an active panel afterwards means the component itself showed it.
    /// </summary>
    static GameObject Panel()
    {
        GameObject p = new GameObject("Panel");
        p.SetActive(false);
        return p;
    }

    [Fact]
    public void FirstStartWritesTheEmptySave()
    {
        // No save exists before the menu starts, so any file found afterwards was written by
        // starting the menu.
        Assert.False(File.Exists(SaveFile));
        MainMenu();
        Assert.True(File.Exists(SaveFile));
        // Reloading from disk makes the check read what was written, not what is held in memory.
        DataMgr.Instance.load();
        Assert.Empty(DataMgr.Instance.Data.Players);
        NoErrors();
    }

    [Fact]
    public void RegisteringSavesThePlayerAndOpensCustomization()
    {
        MainMenu();
        GameObject existing = Panel(), incomplete = Panel();
        Registration("ana", "Ana García", "12", existing, incomplete).registerNewPlayer();
        // The scene change is only asserted after a frame has run.
        EngineHost.RunFrame();
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal("ana", GameMgr.Instance.CurrentPlayer.Id);
        DataMgr.Instance.load();
        Player saved = Assert.Single(DataMgr.Instance.Data.Players);
        Assert.Equal("Ana García", saved.Name);
        // The age is typed as the text "12" and read back from the save as the integer 12.
        Assert.Equal(12, saved.Age);
        Assert.False(existing.activeSelf || incomplete.activeSelf);
        NoErrors();
    }

    [Fact]
    public void RegisteringRefusesAnEmptyFieldOrATakenName()
    {
        MainMenu();
        Registration("ana", "Ana García", "12", Panel(), Panel()).registerNewPlayer();
        GameObject existing = Panel(), incomplete = Panel();
        // Same user id with a different name: the taken-name panel opens and the first player is
        // kept unchanged.
        Registration("ana", "Otra Ana", "13", existing, incomplete).registerNewPlayer();
        Assert.True(existing.activeSelf);
        // An empty full name is refused with the incomplete panel, even for a free user id.
        Registration("luis", "", "13", existing, incomplete).registerNewPlayer();
        Assert.True(incomplete.activeSelf);
        DataMgr.Instance.load();
        Assert.Equal("Ana García", Assert.Single(DataMgr.Instance.Data.Players).Name);
    }

    [Fact]
    public void LoggingInFindsTheSavedPlayer()
    {
        MainMenu();
        Registration("ana", "Ana García", "12", Panel(), Panel()).registerNewPlayer();
        EngineHost.RunFrame();
        // The current player is cleared and the menu reloaded, so only a successful login can set
        // it again.
        GameMgr.Instance.CurrentPlayer = null;
        Application.LoadLevel(1);
        GameObject wrong = Panel();
        NewGameExistingPlayer login = Build<NewGameExistingPlayer>("Login", "userName", Field("nadie"), "panelWrongUserName", wrong);
        login.searchForPlayer();
        Assert.True(wrong.activeSelf);
        Assert.Null(GameMgr.Instance.CurrentPlayer);
        Set(login, "userName", Field("ana"));
        login.searchForPlayer();
        EngineHost.RunFrame();
        Assert.Equal("Ana García", GameMgr.Instance.CurrentPlayer.Name);
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void BackInTheMenuTheKeptSaveManagerStays()
    {
        MainMenu();
        // Every later load of the main menu builds another DataMgr. The first instance must
        // survive, and the copy must leave no second DataMgr behind.
        EngineHost.RegisterScene(1, "Sc_MainMenu", () => Build<DataMgr>("DataMgr"));
        DataMgr kept = DataMgr.Instance;
        kept.load();
        EngineHost.LoadScene(1);
        EngineHost.LoadScene(2);
        Assert.True(DataMgr.Instance == kept && kept != null);
        Assert.NotNull(DataMgr.Instance.Data);
        Assert.Single(Object.FindObjectsOfType<DataMgr>());
        NoErrors();
    }
}
