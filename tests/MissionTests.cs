/*
 * Exercises GameMgr and UIHelper over a small level built by Level, which every test must call
 * first. The level has a map, a player, mission spots, quest prefabs registered as assets, and a
 * text panel whose box, texts and four step labels the tests read. Play runs Setup, forces one
 * mission into _currentMission, and waits past the text delay and the box opening time. Tests then
 * step the clock in seconds and check which texts show and which audio clips play. Private state
 * is read and written by field name through Get, Set and Call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using T = GameMgr.MISSION_TYPE;

// Missions: generation, texts, help, reward, next and final mission.
public class MissionTests : GameTest
{
    /// <summary>
    /// Delay is given to GameMgr as its wait before the first text. Seek is UIHelper's box opening
    /// time. The waits in the tests are sums of these two.
    /// </summary>
    const float Delay = 1f, Seek = 0.5f;
    GameMgr gm;
    Collider player;
    GameObject panel;
    Text back, colored;
    /// <summary>
    /// Four step labels. Missions use up to three, and the fourth stays hidden.
    /// </summary>
    List<Text> steps = new List<Text>();
    /// <summary>
    /// The only spot that pairs location 1 with objects 1 to 3. The exploration object is expected
    /// to appear here.
    /// </summary>
    Vector3 rightSpot = new Vector3(5, 0, 5);

    /// <summary>
    /// Only the id and type are set. GetMissionTexts and Setup fill in the texts.
    /// </summary>
    static Mission M(int id, T type) { return new Mission { Id = id, Type = type }; }

    static C Ui<C>(string name) where C : Component { return new GameObject(name, typeof(RectTransform)).AddComponent<C>(); }

    /// <summary>
    /// Order matters here. The map must be loaded before CurrentStation is read from
    /// MapMgr.Instance, and the prefabs and spots must exist before SetDifficulty. The mission list
    /// holds one mission of each type, all with id 1.
    /// </summary>
    void Level(int difficulty)
    {
        Build<MapMgr>("MapMgr").LoadMapObject();
        new GameObject("Cam").tag = "GameCamera";
        GameObject p = new GameObject("Player");
        p.tag = "Player";
        // Disabled, so its Update does not run and the player moves only when Walk sets its
        // position.
        p.AddComponent<PlayerController>().enabled = false;
        player = p.GetComponent<Collider>();
        gm = BuildGameMgr("_missionList", new List<Mission> { M(1, T.EXPLORATION), M(1, T.LOGIC), M(1, T.MOBILITY) },
            "_finalMissionsList", new List<FinalMission> { new FinalMission { CostumeId = 1 } }, "_initMissionDelayToShowText", Delay);
        gm.CurrentStation = MapMgr.Instance.Map.LinesList[1].StationsList[0];
        panel = new GameObject("TextPanel");
        panel.SetActive(false);
        Image box = Ui<Image>("TextBox");
        box.transform.SetParent(panel.transform, false);
        back = Ui<Text>("Back");
        colored = Ui<Text>("Colored");
        for (int i = 0; i < 4; i++) steps.Add(Ui<Text>("Step" + i));
        Build<UIHelper>("UIHelper", "_textBoxRT", box.transform, "_backText", back, "_coloredText", colored, "_stepList", steps,
            "_stepsBackground", Ui<Image>("Steps"), "_balloon", new GameObject("Balloon"), "_ticket", new GameObject("Ticket"),
            "_disabledStepColor", Color.gray, "_seekTime", Seek);
        // Each spot gets one location id followed by the object ids it can hold.
        Spot(rightSpot, 1, 1, 2, 3);
        Spot(new Vector3(9, 0, 0), 2, 1, 2, 3);
        Spot(new Vector3(0, 0, 9), 1, 4, 5);
        Spot(new Vector3(3, 0, 3), 3, 6);
        GameObject reward = new GameObject("Reward");
        // One shared reward object, attached to every quest prefab.
        EngineHost.RegisterAsset("Reward", reward);
        // The "00" format pads ids to two digits, so id 6 becomes "MObj_06".
        foreach (int id in new[] { 1, 2, 3, 6 }) Prefab("MObj_" + id.ToString("00"), InteractiveObj.I_TYPE.QUEST, id, reward);
        gm.SetDifficulty(difficulty);
    }

    static void Spot(Vector3 position, int location, params int[] objects)
    {
        MissionObjectSpot s = Build<MissionObjectSpot>("Spot", "_questLocationIdList", new List<int> { location }, "_questObjectIdList", objects.ToList());
        s.tag = "ItemAnchorSpot";
        s.transform.position = position;
    }

    /// <summary>
    /// A trigger BoxCollider plus an InteractiveObj of the given type, id and reward, registered
    /// under the path so it can be loaded as an asset.
    /// </summary>
    static void Prefab(string path, InteractiveObj.I_TYPE type, int id, GameObject reward)
    {
        GameObject o = new GameObject(path);
        EngineHost.RegisterAsset(path, o);
        o.AddComponent<BoxCollider>().isTrigger = true;
        Set(o.AddComponent<InteractiveObj>(), "_type", type, "_id", id, "_questObjReward", reward);
    }

    void Play(Mission m)
    {
        gm.Setup();
        Set(gm, "_currentMission", m);
        // Waits 1.6 s, long enough for the first text box to finish opening.
        EngineHost.RunSeconds(Delay + Seek + 0.1f);
    }

    /// <summary>
    /// Sets the player's current object before moving onto it, then runs a frame so the arrival
    /// takes effect.
    /// </summary>
    void Reach(InteractiveObj o)
    {
        player.GetComponent<PlayerController>().IObj = o;
        Walk(o.transform.position);
    }

    void Walk(Vector3 to)
    {
        player.transform.position = to;
        EngineHost.RunFrame();
    }

    static TriggerSwitch Switch(Vector3 at, bool negative)
    {
        // The switch holds a feedback trigger. The negative flag picks whether it reads positive
        // or negative feedback.
        TriggerSwitch s = Build<TriggerSwitch>("Switch", "_trigger", Build<FeedbackTrigger>("Feedback", "_negative", negative));
        s.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        s.transform.position = at;
        return s;
    }

    static InteractiveObj[] Objects(InteractiveObj.I_TYPE type) { return UnityEngine.Object.FindObjectsOfType<InteractiveObj>().Where(o => o.Type == type).ToArray(); }

    /// <summary>
    /// Concatenates the values of all the parts, so placeholders such as [OBJECT] stay unresolved.
    /// </summary>
    static string Joined(CompoundText c) { return string.Concat(c.TextList.Select(p => p.Value)); }

    [Fact]
    public void StartingPlansTheMissionsAndStartsAnExplorationOne()
    {
        Level(0);
        // Difficulty 3 is rejected and logged. That log line is the only error the test expects at
        // the end.
        gm.SetDifficulty(3);
        for (int d = 2; d >= 0; d--)
        {
            gm.SetDifficulty(d);
            gm.Setup();
            // Difficulty d gives d + 1 missions and 3 - d mission data entries. For example, d = 2
            // gives 3 missions and 1 entry. The loop ends at 0, which starts an exploration
            // mission.
            Assert.Equal(d + 1, Get<int>(gm, "_missionsToPlay"));
            Assert.Equal(3 - d, Get<List<GameMgr.MISSION_DATA_TYPE>>(gm, "_currentMissionData").Count);
        }
        Assert.Equal(T.EXPLORATION, gm.CurrentMissionObjective.Type);
        // The panel is still closed at 0.9 s and open at 1.1 s.
        EngineHost.RunSeconds(Delay - 0.1f);
        Assert.False(panel.activeSelf);
        EngineHost.RunSeconds(0.2f);
        Mission m = gm.CurrentMissionObjective;
        Assert.Equal("las máquinas de billetes", m.Location.Value);
        // Exactly one quest object spawns, at rightSpot, and its id matches the mission's object
        // key.
        Assert.Equal(rightSpot, Assert.Single(Objects(InteractiveObj.I_TYPE.QUEST)).transform.position);
        Assert.Equal(m.ObjectText.Key, gm.CurrentMissionObject.GetComponent<InteractiveObj>().Id);
        Assert.True(panel.activeSelf);
        Assert.Equal("Busca " + m.ObjectText.Value, steps[1].text);
        EngineHost.RunSeconds(Seek);
        Assert.Equal("¡Hola! Soy tu ayudante en el metro. Hoy vamos a explorar la estación.", back.text);
        Assert.Equal(new[] { "ERROR: WRONG dificulty 3" }, EngineHost.Errors);
    }

    [Fact]
    public void MissionTextsOfEveryTypeComeFromTheirFiles()
    {
        Level(0);
        Mission exp = M(1, T.EXPLORATION), log = M(2, T.LOGIC), mob = M(1, T.MOBILITY);
        foreach (Mission m in new[] { exp, log, mob })
        {
            Set(gm, "_currentMission", m);
            // Loads the texts for each mission while it is the current one. The texts keep
            // placeholders such as [OBJECT] and [LOCATION].
            Call(gm, "GetMissionTexts", m.Type);
        }
        Assert.Equal("Una niña ha perdido [OBJECT] cerca de [LOCATION]", Joined(exp.Instructions[1]));
        Assert.Equal(new[] { 3, 3, 2 }, new[] { exp.Instructions.Count, exp.Steps.Count, exp.EndTexts.Count });
        Assert.Equal("Por aquí no está. Prueba en otro sitio.", exp.NegativeFeedback[0].Value);
        Assert.Equal("Fíjate en los carteles de la estación.", exp.Hints.Where(h => h.Dif == GameMgr.DIFFICULTY.MEDIUM).Last().KeyPair.Value);
        Assert.Contains(exp.ObjectText.Key, new[] { 1, 2, 3 });
        Assert.Equal("Elige el zumo y paga el precio justo", Joined(log.Steps[2]));
        Assert.Equal("Mete las monedas que marca el precio.", log.MinigameInstructions[1].Value);
        Assert.Equal("Esta es la máquina expendedora.", Assert.Single(log.MinigameIntroTexts).Value);
        Assert.Equal("¡Qué rico! Gracias por el zumo.", Assert.Single(log.EndTexts).Value);
        Assert.Equal("la máquina expendedora", log.Location.Value);
        Assert.Equal("Tenemos que llegar a la estación [TARGET_STATION]", Joined(mob.Instructions[1]));
        Assert.Equal("¡Muy bien! Ese es el camino correcto.", mob.PossitiveFeedback[0].Value);
        Assert.Equal("Mira el plano del metro si no sabes qué tren coger.", mob.HelpTexts[0].Value);
        Assert.Equal("tu billete", mob.ObjectText.Value);
        Assert.Empty(mob.Hints);
        NoErrors();
    }

    [Fact]
    public void AMobilityMissionGoesToTheSecondStationOfLineOne()
    {
        Level(0);
        Play(M(1, T.MOBILITY));
        Line line = MapMgr.Instance.Map.LinesList[1];
        Assert.Same(line.StationsList[1], gm.TargetStation);
        Assert.Same(line, gm.TargetLine);
        Assert.Equal(GameMgr.DIRECTION.NS, gm.TargetDirection);
        Assert.Equal(new[] { "Las Rosas", "Alsacia" }, gm.CurrentMissionPath.Select(s => s.Name));
        Assert.Empty(Objects(InteractiveObj.I_TYPE.QUEST));
        Assert.Equal("Baja del tren en Alsacia", steps[2].text);
        // After 5 s the next instruction is read with [TARGET_STATION] filled in.
        EngineHost.RunSeconds(5f);
        Assert.Equal("Tenemos que llegar a la estación Alsacia", back.text);
        NoErrors();
    }

    [Fact]
    public void ReadingATextOpensTheBoxColoursItAndPlaysItsParts()
    {
        Level(0);
        gm.Setup();
        EngineHost.RunSeconds(Delay + Seek / 2);
        // Halfway through Seek the box is partly open. Once Seek is done it is 1152 wide.
        float width = panel.transform.GetChild(0).GetComponent<RectTransform>().rect.width;
        Assert.InRange(width, 1f, 1151f);
        EngineHost.RunSeconds(Seek / 2 + 0.04f);
        Assert.Equal(1152f, panel.transform.GetChild(0).GetComponent<RectTransform>().rect.width, 1);
        Assert.Equal("¡Hola! Soy tu ayudante en el metro. Hoy vamos a explorar la estación.", back.text);
        // The coloured copy grows from the start of the text, so a few characters are coloured
        // just after opening.
        Assert.InRange(colored.text.Length, 1, 4);
        Assert.StartsWith(colored.text, back.text);
        // Instruction 0 plays two clips, one for each of its parts.
        Assert.True(AudioController.IsPlaying("exp_01_ins_00_00") && AudioController.IsPlaying("exp_01_ins_00_01"));
        EngineHost.RunSeconds(5f);
        IntStringKeyPair obj = gm.CurrentMissionObjective.ObjectText;
        Assert.Equal("Una niña ha perdido " + obj.Value + " cerca de las máquinas de billetes", back.text);
        // The second instruction plays separate clips for the substituted object and location.
        Assert.True(AudioController.IsPlaying("MObj__" + obj.Key) && AudioController.IsPlaying("location_1"));
        EngineHost.RunSeconds(4.5f);
        Assert.Equal(back.text, colored.text);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("¿Nos ayudas a encontrarlo? Cuando lo veas, tócalo.", back.text);
        EngineHost.RunSeconds(5f + Seek);
        Assert.False(panel.activeSelf || back.gameObject.activeSelf);
        // Station 18 is padded to three digits in its clip name. Starting another reading stops
        // clips still playing.
        UIHelper.Instance.ReadText(new IntStringKeyPair(18, "Alsacia"), UIHelper.TEXT_TYPE.ST);
        Assert.True(AudioController.IsPlaying("st_018"));
        UIHelper.Instance.ReadCompoundText(gm.CurrentMissionObjective.Instructions[0], UIHelper.TEXT_TYPE.INS);
        Assert.False(AudioController.IsPlaying("st_018"));
        UIHelper.Instance.ReadText(new IntStringKeyPair(19, "La Almudena"), UIHelper.TEXT_TYPE.ST);
        Assert.False(AudioController.IsPlaying("exp_01_ins_00_01"));
        NoErrors();
    }

    [Fact]
    public void StepsAreListedHighlightedAndRead()
    {
        Level(0);
        Play(M(1, T.EXPLORATION));
        Assert.Equal(new[] { "Ve a las máquinas de billetes", "Toca el objeto para recogerlo" }, new[] { steps[0].text, steps[2].text });
        // The mission uses three step labels, and the fourth stays hidden.
        Assert.Equal(new[] { true, true, true, false }, steps.Select(s => s.gameObject.activeSelf));
        // The current step is black and the others take _disabledStepColor. NextStep moves the
        // black highlight forward.
        Assert.Equal(new[] { Color.black, Color.gray, Color.gray }, steps.Take(3).Select(s => s.color));
        UIHelper.Instance.NextStep();
        Assert.Equal(new[] { Color.gray, Color.black, Color.gray }, steps.Take(3).Select(s => s.color));
        // PlayStep reads that step's text and plays its clip.
        UIHelper.Instance.PlayStep(2);
        Assert.Equal("Toca el objeto para recogerlo", back.text);
        Assert.True(AudioController.IsPlaying("exp_01_step_02_00"));
        NoErrors();
    }

    [Fact]
    public void HelpReadsTheHintsOfTheDifficultyOrAStep()
    {
        Level(0);
        Play(M(1, T.EXPLORATION));
        var read = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            // At difficulty 0 help goes through two hints, first, second, then first again.
            // Difficulty 1 gives a different hint.
            UIHelper.Instance.AskForHelp();
            read.Add(back.text);
        }
        gm.SetDifficulty(1);
        UIHelper.Instance.AskForHelp();
        read.Add(back.text);
        Assert.Equal(new[] { "Las máquinas de billetes están junto a la entrada.", "Mira bien a tu alrededor, el objeto se ve fácilmente.",
            "Las máquinas de billetes están junto a la entrada.", "Busca donde la gente compra sus billetes." }, read);
        Play(M(1, T.LOGIC));
        // Help on a logic mission reads one of its step texts. On mobility, after NextStep, it
        // reads step 1.
        UIHelper.Instance.AskForHelp();
        Assert.Contains(back.text, steps.Take(3).Select(s => s.text));
        Play(M(1, T.MOBILITY));
        UIHelper.Instance.NextStep();
        UIHelper.Instance.AskForHelp();
        Assert.Equal("Espera el tren detrás de la línea", back.text);
        Assert.True(AudioController.IsPlaying("mob_01_step_01_00"));
        NoErrors();
    }

    [Fact]
    public void ReadingKeepsItsListTypeDelaysAndHints()
    {
        Level(0);
        Play(M(1, T.EXPLORATION));
        UIHelper.Instance.AskForHelp();
        // Playing the mission again restarts the hints, so the first hint is read again.
        Play(M(1, T.EXPLORATION));
        UIHelper.Instance.AskForHelp();
        Assert.Equal("Las máquinas de billetes están junto a la entrada.", back.text);
        Play(M(1, T.LOGIC));
        // With PlayingMinigame set, the text shown 5.1 s after asking for help is step 1.
        gm.CurrentMissionObjective.PlayingMinigame = true;
        UIHelper.Instance.AskForHelp();
        EngineHost.RunSeconds(5.1f);
        Assert.Equal(steps[1].text, back.text);
        UIHelper.Instance.ShowTextBox(new IntStringKeyPair(0, "Hola amigos"), UIHelper.TEXT_TYPE.NF);
        EngineHost.RunSeconds(Seek + 0.1f);
        // The clip name is built from the current mission's type prefix and id plus the text type.
        Assert.True(AudioController.IsPlaying("log_01_nf_00"));
        // At 0.1 s per character, 2 to 4 characters are coloured after 0.25 s.
        Set(UIHelper.Instance, "_charDelay", 0.1f);
        UIHelper.Instance.ReadText(new IntStringKeyPair(0, "Hola amigos"), UIHelper.TEXT_TYPE.NF);
        EngineHost.RunSeconds(0.25f);
        Assert.InRange(colored.text.Length, 2, 4);
        NoErrors();
    }

    [Fact]
    public void ReachingTheQuestObjectShowsTheRewardAndThenTheNextMission()
    {
        Level(1);
        gm.Setup();
        EngineHost.RunSeconds(Delay + 0.1f);
        InteractiveObj quest = Objects(InteractiveObj.I_TYPE.QUEST)[0];
        Reach(quest);
        Transform reward = quest.transform.GetChild(0);
        // The reward starts 2 units above the quest object and is between 2.5 and 3 after another
        // 2.9 s. The object is gone a moment later.
        Assert.Equal(2f, reward.localPosition.y, 3);
        EngineHost.RunSeconds(2.9f);
        Assert.InRange(reward.localPosition.y, 2.5f, 3f);
        EngineHost.RunSeconds(0.2f + Seek);
        // Uses Unity's == null, which is true for a destroyed object.
        Assert.True(quest == null);
        Assert.Equal("¡Lo has encontrado! Muchas gracias por tu ayuda.", back.text);
        EngineHost.RunSeconds(5f);
        Assert.Equal("La niña ya tiene otra vez sus cosas. ¡Buen trabajo!", back.text);
        EngineHost.RunSeconds(4f);
        // The end texts take about 9 s. After that the next mission starts with a type other than
        // exploration and reads its first instruction.
        Assert.Equal(T.EXPLORATION, gm.CurrentMissionObjective.Type);
        EngineHost.RunSeconds(0.5f + Seek);
        Assert.NotEqual(T.EXPLORATION, gm.CurrentMissionObjective.Type);
        Assert.Equal(Joined(gm.CurrentMissionObjective.Instructions[0]), back.text);
        NoErrors();
    }

    [Fact]
    public void TheFinalMissionFollowsTheCostume()
    {
        Level(0);
        // One QuestSpot per OBJECT_TYPE value for each of ids 1 and 2, placed at x = the type's
        // number and y = the id.
        foreach (QuestSpot.OBJECT_TYPE type in Enum.GetValues(typeof(QuestSpot.OBJECT_TYPE)))
            for (int id = 1; id <= 2; id++)
                Build<QuestSpot>("QuestSpot", "_type", type, "_idList", new List<int> { id }).transform.position = new Vector3((int)type, id, 0);
        foreach (QuestSpot q in UnityEngine.Object.FindObjectsOfType<QuestSpot>()) q.tag = "QuestSpot";
        Prefab("Prefabs/algun_tipo_de_prefijo_1", InteractiveObj.I_TYPE.COSTUME, 1, null);
        gm.Setup();
        EngineHost.RunSeconds(Delay + 0.1f);
        gm.EndMission();
        EngineHost.RunSeconds(10.1f);
        FinalMission fm = Get<FinalMission>(gm, "_currentFinalMission");
        Assert.Equal(FinalMission.STATE.START, fm.FM_STATE);
        // Costumes appear only at the id 1 spots (y = 1), one for each of the four types.
        Assert.Equal(new[] { 0f, 1f, 2f, 3f }, Objects(InteractiveObj.I_TYPE.COSTUME).Select(o => o.transform.position.x).OrderBy(x => x));
        Assert.All(Objects(InteractiveObj.I_TYPE.COSTUME), o => Assert.Equal(1f, o.transform.position.y));
        // The trigger does nothing until a costume has been picked. After a pick it moves the
        // state to COSTUME_USED.
        gm.CostumeQuestTriggerEntered();
        Assert.Equal(FinalMission.STATE.START, fm.FM_STATE);
        Reach(Objects(InteractiveObj.I_TYPE.COSTUME)[0]);
        Assert.Equal(FinalMission.STATE.COSTUME_PICKED, fm.FM_STATE);
        gm.CostumeQuestTriggerEntered();
        Assert.Equal(FinalMission.STATE.COSTUME_USED, fm.FM_STATE);
        NoErrors();
        // Spots without their tag log errors on their first frame.
        Build<QuestSpot>("Untagged");
        Build<RewardAnchorSpot>("Untagged");
        EngineHost.RunFrame();
        Assert.Equal(new[] { "ERROR: This object need the tag -QuestSpot-", "ERROR: Tag RewardSpot unassigned!" }, EngineHost.Errors);
    }

    [Fact]
    public void ASwitchReadsTheFeedbackOfItsTriggerOnce()
    {
        Level(0);
        Play(M(1, T.EXPLORATION));
        // Waits 15 s plus Seek so the opening texts finish and the panel closes.
        EngineHost.RunSeconds(15f + Seek);
        TriggerSwitch good = Switch(new Vector3(-4, 0, 0), false), bad = Switch(new Vector3(-8, 0, 0), true);
        // The positive switch reads the positive feedback and plays its clip. The text stays in
        // place after the panel closes.
        Walk(good.transform.position);
        EngineHost.RunSeconds(Seek + 0.1f);
        Assert.Equal("¡Muy bien! Vas por buen camino.", back.text);
        Assert.True(colored.gameObject.activeSelf);
        Assert.InRange(colored.text.Length, 1, 8);
        Assert.StartsWith(colored.text, back.text);
        Assert.True(AudioController.IsPlaying("exp_01_pf_00"));
        EngineHost.RunSeconds(5f + Seek);
        Assert.False(panel.activeSelf);
        Assert.Equal("¡Muy bien! Vas por buen camino.", back.text);
        Assert.Equal(back.text, colored.text);
        // The negative switch reads the negative feedback. The panel is closed again after 5 s
        // plus twice Seek.
        Walk(bad.transform.position);
        EngineHost.RunSeconds(Seek + 0.1f);
        Assert.Equal("Por aquí no está. Prueba en otro sitio.", back.text);
        EngineHost.RunSeconds(5f + 2 * Seek);
        Assert.False(panel.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheSecondMissionIsOfAnotherTypeThanTheFirst()
    {
        Level(2);
        gm.Setup();
        foreach (T first in Enum.GetValues(typeof(T)))
        {
            var seen = new HashSet<T>();
            for (int i = 0; i < 20; i++)
            {
                // Forces the first mission played to each type in turn.
                Set(gm, "_missionsPlayed", new List<T> { first });
                Call(gm, "GenerateMission");
                seen.Add(gm.CurrentMissionObjective.Type);
            }
            // Over 20 runs the generated type covers every other type and never repeats the forced
            // one.
            Assert.Equal(Enum.GetValues(typeof(T)).Cast<T>().Where(t => t != first), seen.OrderBy(t => t));
        }
    }

    [Fact]
    public void EventsAreLoggedForTheirDifficulty()
    {
        Level(2);
        gm.GenerateEvent();
        // Level(2) logs HARD. The explicit EASY_PLUS logs as "EASY+".
        gm.GenerateEvent(true, GameMgr.DIFFICULTY.EASY_PLUS);
        gm.EndEvent();
        Assert.Equal(new[] { "Generating event for HARD", "Generating event for EASY+", "Event finished!" }, EngineHost.Log.Skip(EngineHost.Log.Count - 3));
    }
}
