/*
 * Checks that the options, accessibility and audio components show the saved GamePreferences and
 * write the user's choices back, and that in-game texts and defaults follow them. Most tests save
 * preferences first, build GameMgr, then build the component under test and assert what it shows.
 * The accessibility panel is reopened to make it check its toggles again, and saved values are
 * read back with GamePreferences.GetSavedPreferences or by resetting the host and building again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Options, accessibility preferences and audio volumes, saved and read back as the game runs them.
public class PreferencesTests : GameTest
{
    /// <summary>
    /// Colours given to the accessibility UI and the preview, so that assertions can name them.
    /// </summary>
    static readonly Color Blue = new Color(0.1f, 0.2f, 0.7f), TextBlue = new Color(0.3f, 0.6f, 1f), Yellow = new Color(1f, 0.9f, 0.1f);
    Toggle[] _speed, _size, _colour;
    Image _previewBack;
    Text _previewText;

    void Game()
    {
        BuildGameMgr();
    }

    /// <summary>
    /// One slider per volume, all with maximum 10, in the order Options hands them to OptionsUI.
    /// </summary>
    static Slider[] Sliders()
    {
        return new[] { "Global", "FX", "Dialogs", "Music" }.Select(n => Build<Slider>(n, "m_MaxValue", 10f)).ToArray();
    }

    static OptionsUI Options(Slider[] s)
    {
        return Build<OptionsUI>("Options", "_GlobalSlider", s[0], "_FXSlider", s[1], "_DialogsSlider", s[2], "_MusicSlider", s[3]);
    }

    static float[] Values(Slider[] s) { return s.Select(x => x.value).ToArray(); }

    /// <summary>
    /// Builds the accessibility panel with three toggle groups and a preview; the panel is inactive
    /// while its fields are set, then activated.
    /// </summary>
    AccesibilityUI Accessibility()
    {
        GameObject panel = new GameObject("Accessibility");
        panel.SetActive(false);
        // Toggle order inside each group is the order the choices are checked in: slow, medium,
        // fast; little, medium, big; then six colour pairs.
        _speed = new[] { "Slow", "Medium", "Fast" }.Select(n => Child(panel, n).AddComponent<Toggle>()).ToArray();
        _size = new[] { "Little", "MediumSize", "Big" }.Select(n => Child(panel, n).AddComponent<Toggle>()).ToArray();
        _colour = new[] { "BlackWhite", "RedWhite", "WhiteBlue", "YellowBlack", "BlueBlack", "WhiteBlack" }
            .Select(n => Child(panel, n).AddComponent<Toggle>()).ToArray();
        _previewBack = Child(panel, "Preview").AddComponent<Image>();
        _previewText = Child(panel, "PreviewText").AddComponent<Text>();
        AccesibilityUI ui = panel.AddComponent<AccesibilityUI>();
        Set(ui, "_Black", Color.black, "_White", Color.white, "_Red", Color.red, "_Yellow", Yellow, "_BackgroundBlue", Blue, "_TextBlue", TextBlue,
            "_SlowSpeedGameToggle", _speed[0], "_MediumSpeedGameToggle", _speed[1], "_FastSpeedGameToggle", _speed[2],
            "_LittleTextSizeToggle", _size[0], "_MediumTextSizeToggle", _size[1], "_BigTextSizeToggle", _size[2],
            "_ColorBlackWhiteToggle", _colour[0], "_ColorRedWhiteToggle", _colour[1], "_ColorWhiteBlueToggle", _colour[2],
            "_ColorYellowBlackToggle", _colour[3], "_ColorBlueBlackToggle", _colour[4], "_ColorWhiteBlackToggle", _colour[5],
            "_PreviewBackGroundImage", _previewBack, "_PreviewText", _previewText);
        panel.SetActive(true);
        return ui;
    }

    /// <summary>
    /// Turns on exactly the toggle at i and turns the rest off; an i outside the group turns all of
    /// them off.
    /// </summary>
    static void Choose(Toggle[] group, int i)
    {
        for (int j = 0; j < group.Length; j++) group[j].isOn = j == i;
    }

    /// <summary>
    /// Reads a group as a string of 1s and 0s, such as "010" for the middle of three.
    /// </summary>
    static string Checks(Toggle[] group) { return string.Concat(group.Select(t => t.isOn ? "1" : "0")); }

    /// <summary>
    /// Deactivating and reactivating the panel is what the tests use to make it redo its checks and
    /// preview from the preferences.
    /// </summary>
    static void Reopen(AccesibilityUI ui)
    {
        ui.gameObject.SetActive(false);
        ui.gameObject.SetActive(true);
    }

    [Fact]
    public void OptionsShowTheSavedVolumesAndSaveTheSliders()
    {
        // Scene 1, the main menu, is registered so LoadMainMenu has something to load.
        EngineHost.RegisterScene(1, "Sc_MainMenu", () => new GameObject("MainMenuScene"));
        // Saved before GameMgr is built; the first sliders show these values.
        new GamePreferences { GlobalVolume = 7, FXVolume = 5, DialogsVolume = 3, MusicVolume = 1 }.SavePreferences();
        Game();
        Slider[] s = Sliders();
        OptionsUI options = Options(s);
        Assert.Equal(new float[] { 7, 5, 3, 1 }, Values(s));
        s[0].value = 2;
        s[3].value = 9;
        // Saves 2 and 9 over 7 and 1. After the host reset on the same data path, new sliders show
        // 2, 5, 3, 9, so the saved values outlived the reset.
        options.SaveCurrentPreferences();
        EngineHost.Reset(DataPath);
        EngineHost.RegisterScene(1, "Sc_MainMenu", () => new GameObject("MainMenuScene"));
        Game();
        s = Sliders();
        options = Options(s);
        Assert.Equal(new float[] { 2, 5, 3, 9 }, Values(s));
        // LoadMainMenu takes effect after one frame, leaving level 1 loaded.
        options.LoadMainMenu();
        EngineHost.RunFrame();
        Assert.Equal(1, Application.loadedLevel);
        NoErrors();
    }

    [Fact]
    public void AccessibilityChecksTheSavedChoicesPreviewsAndSaves()
    {
        new GamePreferences { GameSpeed = GamePreferences.GAME_SPEED.SLOW, TextSize = GamePreferences.TEXT_SIZE.BIG,
            TextColor = Color.white, BackgroundColor = Blue }.SavePreferences();
        Game();
        AccesibilityUI ui = Accessibility();
        // Checks made before reopening are overwritten: reopening brings back the saved slow
        // speed, big size and WhiteBlue pair.
        Choose(_speed, 2);
        Choose(_colour, 0);
        Reopen(ui);
        Assert.Equal("100", Checks(_speed));
        Assert.Equal("001", Checks(_size));
        Assert.Equal("001000", Checks(_colour));
        Assert.Equal(Blue, _previewBack.color);
        Assert.Equal(Color.white, _previewText.color);
        Assert.Equal((int)GamePreferences.TEXT_SIZE.BIG, _previewText.fontSize);
        // Picking YellowBlack and little text changes only the preview. The saved background stays
        // Blue until SaveAccesibilityPreferences, which keeps the saved slow speed.
        Choose(_colour, 3);
        Choose(_size, 0);
        ui.UpdateSelectedTextColors();
        Assert.Equal(Color.black, _previewBack.color);
        Assert.Equal(Yellow, _previewText.color);
        Assert.Equal((int)GamePreferences.TEXT_SIZE.LITTLE, _previewText.fontSize);
        Assert.Equal(Blue, GamePreferences.GetSavedPreferences().BackgroundColor);
        ui.SaveAccesibilityPreferences();
        GamePreferences saved = GamePreferences.GetSavedPreferences();
        Assert.Equal(Yellow, saved.TextColor);
        Assert.Equal(Color.black, saved.BackgroundColor);
        Assert.Equal(GamePreferences.TEXT_SIZE.LITTLE, saved.TextSize);
        Assert.Equal(GamePreferences.GAME_SPEED.SLOW, saved.GameSpeed);
        NoErrors();
    }

    [Fact]
    public void PreviewShowsEachPairAndAccessibilityMgrKeepsTheChoice()
    {
        Text text = Build<Text>("PvText");
        Image back = Build<Image>("PvBack");
        // Colours come in pairs of text then background, so pair i uses entries 2i and 2i+1: pair
        // 2 gives white text on Blue and pair 3 yellow on black.
        PrevisualizationText pv = Build<PrevisualizationText>("Preview", "_pvText", text, "_pvBkgrd", back, "_colorList",
            new List<Color> { Color.black, Color.white, Color.red, Color.white, Color.white, Blue, Yellow, Color.black, TextBlue, Color.black, Color.white, Color.black });
        pv.UpdatePvColors(2);
        Assert.Equal(Color.white, text.color);
        Assert.Equal(Blue, back.color);
        pv.UpdatePvColors(3);
        Assert.Equal(Yellow, text.color);
        Assert.Equal(Color.black, back.color);
        AccessibilityMgr mgr = Build<AccessibilityMgr>("AccessibilityMgr");
        Toggle autoSave = Build<Toggle>("AutoSave");
        // The manager maps indices to its enums: speed 2 is FAST, size 0 is SMALL and colour 5 is
        // WHTBLK. A freshly built toggle leaves auto-save off.
        mgr._ChangeGameSpeed(2);
        mgr._ChangeTextSize(0);
        mgr._ChangeTextColor(5);
        mgr._ChangeAutoSave(autoSave.gameObject);
        Assert.Equal(AccessibilityMgr.SPEED.FAST, Get<AccessibilityMgr.SPEED>(mgr, "_gameSpeed"));
        Assert.Equal(AccessibilityMgr.SIZE.SMALL, Get<AccessibilityMgr.SIZE>(mgr, "_textSize"));
        Assert.Equal(AccessibilityMgr.COLOR.WHTBLK, Get<AccessibilityMgr.COLOR>(mgr, "_textColor"));
        Assert.False(Get<bool>(mgr, "_autoSave"));
    }

    [Fact]
    public void AudioPlaysTheMusicAndSetsTheSavedVolumes()
    {
        // Volumes are saved on a 0 to 10 scale and reach the audio controller divided by 10, so 8
        // becomes a global 0.8. Effects use the "SFX" category and dialogs "Dialog".
        new GamePreferences { GlobalVolume = 8, FXVolume = 6, DialogsVolume = 4, MusicVolume = 2 }.SavePreferences();
        Game();
        AudioMgr audio = Build<AudioMgr>("AudioMgr");
        // One frame lets the manager start the music.
        EngineHost.RunFrame();
        Assert.True(AudioController.IsPlaying("Music"));
        audio._PlaySound("Click");
        Assert.True(AudioController.IsPlaying("Click"));
        audio._UpdateGlobalVolumen();
        audio._UpdateEffectsVolumen();
        audio._UpdateDialogVolumen();
        audio._UpdateMusicVolumen();
        Assert.Equal(0.8f, AudioController.GetGlobalVolume(), 4);
        Assert.Equal(0.6f, AudioController.GetCategoryVolume("SFX"), 4);
        Assert.Equal(0.4f, AudioController.GetCategoryVolume("Dialog"), 4);
        Assert.Equal(0.2f, AudioController.GetCategoryVolume("Music"), 4);
        NoErrors();
    }

    [Fact]
    public void TextsInGameTakeTheSavedColoursAndSize()
    {
        new GamePreferences { TextSize = GamePreferences.TEXT_SIZE.BIG, TextColor = Yellow, BackgroundColor = Color.black }.SavePreferences();
        Game();
        // The text box needs a RectTransform, which UIHelper takes as _textBoxRT.
        GameObject box = new GameObject("TextBox", typeof(RectTransform));
        Image boxImage = box.AddComponent<Image>();
        Image steps = Build<Image>("Steps");
        Text back = Build<Text>("Back"), coloured = Build<Text>("Coloured"), step0 = Build<Text>("Step0"), step1 = Build<Text>("Step1");
        Build<UIHelper>("UIHelper", "_textBoxRT", box.GetComponent<RectTransform>(), "_ticket", new GameObject("Ticket"),
            "_stepsBackground", steps, "_backText", back, "_coloredText", coloured, "_stepList", new List<Text> { step0, step1 },
            "_disabledStepColor", Color.gray);
        // After one frame the backgrounds are black, the coloured text and first step are yellow,
        // the second step has the disabled gray, and every text has the big size.
        EngineHost.RunFrame();
        Assert.Equal(Color.black, steps.color);
        Assert.Equal(Color.black, boxImage.color);
        Assert.Equal(Yellow, coloured.color);
        Assert.Equal(Yellow, step0.color);
        Assert.Equal(Color.gray, step1.color);
        Assert.All(new[] { back, coloured, step0, step1 }, t => Assert.Equal((int)GamePreferences.TEXT_SIZE.BIG, t.fontSize));
        NoErrors();
    }

    [Fact]
    public void EachCheckedChoiceIsSavedAndCheckedOnANewStart()
    {
        Game();
        AccesibilityUI ui = Accessibility();
        // For each group and each choice: check it, save, load the saved preferences into GameMgr,
        // check the next toggle too, then reopen. Only the saved choice may stay checked. The
        // modulo wraps the last choice's neighbour to the first, so for size with i 2, toggle 0 is
        // the one disturbed.
        foreach (Toggle[] group in new[] { _speed, _size, _colour })
            for (int i = 0; i < group.Length; i++)
            {
                Choose(group, i);
                ui.SaveAccesibilityPreferences();
                GameMgr.Instance.GamePrefs = GamePreferences.GetSavedPreferences();
                group[(i + 1) % group.Length].isOn = true;
                Reopen(ui);
                Assert.Equal(new string('0', i) + "1" + new string('0', group.Length - i - 1), Checks(group));
            }
        // The last choice saved is the sixth colour pair, white on black.
        Assert.Equal(Color.black, _previewBack.color);
        Assert.Equal(Color.white, _previewText.color);
    }

    [Fact]
    public void NothingSavedGivesFullVolumesMediumTextNormalSpeedAndBlackOnWhite()
    {
        Game();
        Slider[] s = Sliders();
        // With nothing saved, every slider is at its maximum, 10.
        Options(s);
        Assert.Equal(new float[] { 10, 10, 10, 10 }, Values(s));
        Accessibility();
        Assert.Equal("010", Checks(_speed));
        Assert.Equal("010", Checks(_size));
        Assert.Equal("100000", Checks(_colour));
        // The default is black text on white at medium size, and building these components wrote
        // no preferences file under DataPath.
        Assert.Equal(Color.white, _previewBack.color);
        Assert.Equal(Color.black, _previewText.color);
        Assert.Equal((int)GamePreferences.TEXT_SIZE.MEDIUM, _previewText.fontSize);
        Assert.False(File.Exists(DataPath + "\\GamePreferences.xml"));
    }
}
