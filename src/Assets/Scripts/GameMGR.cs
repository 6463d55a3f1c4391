/*
 * Runs one play session as a persistent singleton. On start it copies the three mission XML text
 * assets to files under the persistent data path, and on each scene load it spawns the avatar,
 * NPCs and signs. Setup turns the difficulty into an objective count, and GenerateMission picks a
 * mission type and then a random mission of that type. Update starts the first mission after a
 * delay, and each later one comes from EndMission through a delayed GenerateNextMission that reads
 * texts, loads and places the object, and shows instructions. After the last objective, a random
 * final mission spawns quest items and advances on costume events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;

/// <summary>
/// Lives on one GameObject kept across scene loads, and other scripts reach it through Instance.
/// Station, line, path and game state are shared with them through the public properties at the end
/// of the class.
/// </summary>
public class GameMgr : MonoBehaviour {
  /// <summary>
  /// Set by the first instance to wake. Any later copy destroys its own GameObject in Awake, so
  /// every caller shares the same manager.
  /// </summary>
  public static GameMgr Instance;

  /// <summary>
  /// Pool assigned in the inspector that GenerateMission filters by Type. It needs at least one
  /// mission of every type that can be chosen, because picking from an empty match indexes an empty
  /// list.
  /// </summary>
  [SerializeField]
  private List<Mission> _missionList;
  /// <summary>
  /// Pool that GenerateFinalMission picks from at random once the objective count is reached. It
  /// must not be empty.
  /// </summary>
  [SerializeField]
  private List<FinalMission> _finalMissionsList;

  [SerializeField]
  private Text _textUIObject;

  /// <summary>
  /// Resources paths of the three mission text assets. Awake copies each one to a fixed file name
  /// under the persistent data path, and GetMissionTexts reads only those copies.
  /// </summary>
  [SerializeField]
  private string _expMissionFileName;
  [SerializeField]
  private string _logMissionFileName;
  [SerializeField]
  private string _mobMissionFileName;
  [SerializeField]
  private string _trainingTextsFileName;

  /// <summary>
  /// Seconds that Update waits after Setup before loading and starting the first mission. For
  /// example, 3 seconds at 60 frames per second is about 180 frames.
  /// </summary>
  [SerializeField]
  private float _initMissionDelayToShowText;

  /// <summary>
  /// Total drag length that OnDrag needs before it opens the turnstile, summed from the gesture's
  /// per-event movement magnitudes.
  /// </summary>
  [SerializeField]
  private float _minTicketDrag;

  public enum GAME_MODE { ADVENTURE, SANDBOX };

  public enum MISSION_TYPE { EXPLORATION, MOBILITY, LOGIC };

  /// <summary>
  /// SetMissionPath counts steps as target index minus current index for NS, and current index
  /// minus target index for SN.
  /// </summary>
  public enum DIRECTION { NS, SN };

  public enum MISSION_DATA_TYPE { WHERE, WHEN, HOW };

  /// <summary>
  /// Setup maps each pair of levels to one objective count: EASY and EASY_PLUS give 1, MEDIUM and
  /// MEDIUM_PLUS give 2, HARD and HARD_PLUS give 3. SetDifficulty can only set the three base
  /// levels; the PLUS levels come in through the Difficulty property.
  /// </summary>
  public enum DIFFICULTY { EASY, EASY_PLUS, MEDIUM, MEDIUM_PLUS, HARD, HARD_PLUS };

  private GameMgr.GAME_MODE _mode;
  /// <summary>
  /// Types of finished objectives, appended by EndMission and cleared by Setup. Its count drives
  /// both the type choice in GenerateMission and the switch to the final mission in
  /// GenerateNextMission.
  /// </summary>
  private List<GameMgr.MISSION_TYPE> _missionsPlayed;
  private GameMgr.MISSION_TYPE _currentObjectiveType;
  private GameMgr.DIFFICULTY _currentDifficulty;
  private Station _targetStation;
  private Line _targetLine;
  private GameMgr.DIRECTION _targetDirection;
  private STATION_TYPE _previousSType;

  /// <summary>
  /// Data kinds chosen in Setup for the objective count: all three kinds for one mission, two for
  /// two missions, one for three missions.
  /// </summary>
  private List<GameMgr.MISSION_DATA_TYPE> _currentMissionData;
  private Queue<GameMgr.MISSION_DATA_TYPE> _missionDataBuffer;

  private GameObject _objectSpawnPoint;

  /// <summary>
  /// Objective count derived from difficulty in Setup. GenerateNextMission compares the number of
  /// finished objectives against it.
  /// </summary>
  private int _missionsToPlay;
  private int _eventsToGenerate;

  private bool _playingFinalMission;

  private Mission _currentMission;
  private Station _currentStation;
  private FinalMission _currentFinalMission;
  private Line _currentLine;
  private List<Station> _currentMissionPath;
  private List<Station> _totalPath;
  /// <summary>
  /// Final-mission progress counter. StartFinalMission resets it to 0, and UpdateQuestSteps raises
  /// it by one on each costume event.
  /// </summary>
  private int _currentQuestStep;
  private int _currentInstructionStep;
  /// <summary>
  /// Index, in the station list of LinesList[1], of the station held when a mobility mission
  /// starts. SetMissionPath starts its path from this index. IndexOf gives -1 when that station is
  /// not on that line.
  /// </summary>
  private int _currentStationLnIndex;

  private bool _skip; ///<Auxiliar to get out of reading loop
  private bool _read; ///<Controls the correct reading of mission data

  /// <summary>
  /// Set by Setup and cleared by Update once the delay passes, so the delayed start in Update runs
  /// once per Setup.
  /// </summary>
  private bool _waitingInit;///<Waits for the delay to show the text of a new mission

  private bool _onTrain;

  private bool _baseLevelLoaded;

  private Player _currentPlayer;

  private GameObject _train;

  private Game _currentGame;

  private float _currentGameTime;

  private float _currentMissionTime;

  /// <summary>
  /// Holds the prefab loaded by LoadMissionObject, not the instance that PlaceMissionObject creates
  /// from it.
  /// </summary>
  private GameObject _currentMissionObject;
  private GameObject _gameCam;

  /// <summary>
  /// Running drag total for the current ticket gesture, reset at each gesture start.
  /// </summary>
  private float _totalDragMov;

  /// <summary>
  /// Loaded lazily by the GamePrefs getter.
  /// </summary>
  private GamePreferences _gamePreferences;

  /// <summary>
  /// A duplicate destroys itself and returns before the XML copying, so only the surviving instance
  /// writes the files. The copies are rewritten from the bundled assets every time a first instance
  /// wakes.
  /// </summary>
  void Awake() {
    if (Instance == null) {
      Instance = this;
    } else if (Instance != this) {
      Destroy(gameObject);
      return;
    }
    // Keeps the manager and its mission state through the scene changes that OnLevelWasLoaded
    // reacts to.
    DontDestroyOnLoad(gameObject);
    _read = _baseLevelLoaded = false;

    TextAsset xmlAsset;
    XmlDocument xmlDoc;

    // Each asset is parsed and saved again under persistentDataPath so that GetMissionTexts can
    // stream it with XmlTextReader from a file path. With XmlResolver null, no external DTDs or
    // entities are fetched. A missing resource makes the as cast yield null, and the text access
    // then throws.
    xmlAsset = Resources.Load(_expMissionFileName) as TextAsset;
    xmlDoc = new XmlDocument();
    xmlDoc.XmlResolver = null;
    xmlDoc.LoadXml(xmlAsset.text);
    xmlDoc.Save(Application.persistentDataPath+"\\Exploration.xml");

    xmlAsset = Resources.Load(_mobMissionFileName) as TextAsset;
    xmlDoc = new XmlDocument();
    xmlDoc.XmlResolver = null;
    xmlDoc.LoadXml(xmlAsset.text);
    xmlDoc.Save(Application.persistentDataPath+"\\Mobility.xml");

    xmlAsset = Resources.Load(_logMissionFileName) as TextAsset;
    xmlDoc = new XmlDocument();
    xmlDoc.XmlResolver = null;
    xmlDoc.LoadXml(xmlAsset.text);
    xmlDoc.Save(Application.persistentDataPath+"\\Logic.xml");
  }

  /// <summary>
  /// Game time always accumulates. Mission time accumulates in both branches, but only the waiting
  /// branch compares it with the delay and resets it.
  /// </summary>
  void Update() {
    _currentGameTime += Time.deltaTime;
    if (_waitingInit) {
      _currentMissionTime += Time.deltaTime;
      // Example: with a delay of 2 and half-second frames, the fourth frame reaches 2.0 and the
      // mission starts. Texts must be read before LoadMissionObject, because the object key comes
      // from the parsed ObjectText, and placement needs the loaded prefab.
      if (_currentMissionTime >= _initMissionDelayToShowText) {
        _currentMissionTime = 0;
        _waitingInit = false;
        Debug.Log("TYPE " + _currentMission.Type);
        GetMissionTexts(_currentMission.Type);
        LoadMissionObject();
        // Mobility missions get no object in the scene; StartMission builds a station path for
        // them instead.
        if (_currentMission.Type != GameMgr.MISSION_TYPE.MOBILITY) {
          PlaceMissionObject();
        }
        StartMission(_currentMission);
      }

    } else {
      _currentMissionTime += Time.deltaTime;
    }
  }

  /// <summary>
  /// Dispatches on build index. Indices 1 and 2 only log, 3 prepares the avatar and map and
  /// requests scene 4, and every other index, including 0, takes the default branch.
  /// </summary>
  void OnLevelWasLoaded(int level) {
    Debug.Log("Level loaded: " + level);
    if (_currentGame == null) {
      Debug.Log("C G is null");
    }
    if (_currentPlayer == null) {
      Debug.Log("C P is null");
    }
    switch (level) {
      case 1:
      //MAIN MENU
      Debug.Log("MAIN MENU");
      break;
      case 2:
      //CHAR CUSTOM
      Debug.Log("CHAR CUSTOM");
      break;
      case 3:
      //BASE
      Debug.Log("BASE");
      // The map must be loaded before the sign setup below. The avatar parts are parented to the
      // Player found in the scene current at this call.
      MapMgr.Instance.LoadMapObject();
      LoadPlayerAvatar();
      _previousSType = STATION_TYPE.L2_BASIC_00;
      Application.LoadLevel(4);
      GameObject[] lineSigns = GameObject.FindGameObjectsWithTag("LineSign");
      foreach (GameObject s in lineSigns) {
        s.GetComponent<ArrowSign>().Setup();
      }
      GameObject[] signs = GameObject.FindGameObjectsWithTag("Sign");
      foreach (GameObject s in signs) {
        // Cartel.Setup reads the Id of _currentLine and _currentStation, so both must be non-null
        // here or this loop throws.
        s.GetComponent<Cartel>().Setup(_currentLine.Id, _currentStation.Id);
      }
      break;
      default:
      Debug.Log("Loading level default (>3)");
      // _baseLevelLoaded makes the full Setup and the station reset run only on the first load of
      // a playable scene. Later loads only respawn NPCs and reposition the guard and the
      // information NPC.
      if (!_baseLevelLoaded) {
        _baseLevelLoaded = true;
        // Setup picks the first objective and sets _waitingInit, so Update begins counting toward
        // the first mission from this point.
        Setup();
        // Points the raycaster's first camera at the main camera of the newly loaded scene.
        GetComponent<ScreenRaycaster>().Cameras[0] = Camera.main;
        // Needs objects tagged Player and SpawnPoint. FindGameObjectWithTag returns null when a
        // tag is missing, and this line then throws.
        GameObject.FindGameObjectWithTag("Player").transform.position = GameObject.FindGameObjectWithTag("SpawnPoint").transform.position;

        NPCMgr.Instance.ScanSceneForNpcPoints();
        NPCMgr.Instance.SpawnInitialNPCS();
        NPCMgr.Instance.TurnContiniousNPCSpawnOn(true);

        GameObject[] pNodes = GameObject.FindGameObjectsWithTag("PatrolNode");
        Debug.Log("Fetched pNodes: " + pNodes.Length);
        // Random.Range with int arguments excludes the upper bound, so any of the pNodes.Length
        // nodes can be chosen. The scene needs at least one PatrolNode, or the index fails.
        NPCMgr.Instance.SecurityMan.SetNode(pNodes[Random.Range(0, pNodes.Length)].GetComponent<PatrolNode>());
        NPCMgr.Instance.SecurityMan.Start();

        //NPCMgr Information NPC

        NPCMgr.Instance.InformationNpc.transform.position = GameObject.FindGameObjectWithTag("InfoSpawnPoint").transform.position;
        NPCMgr.Instance.InformationNpc.transform.rotation = GameObject.FindGameObjectWithTag("InfoSpawnPoint").transform.rotation;

        // The starting station is fixed to the first station of LinesList[1], overriding any
        // earlier value.
        GameMgr.Instance.CurrentStation = MapMgr.Instance.Map.LinesList[1].StationsList[0];
        signs = GameObject.FindGameObjectsWithTag("LineSign");
        foreach (GameObject s in signs) {
          s.GetComponent<ArrowSign>().Setup();
        }
      } else {
        //spawn npcs
        NPCMgr.Instance.ScanSceneForNpcPoints();
        NPCMgr.Instance.RespawnNPCS();
        NPCMgr.Instance.TurnContiniousNPCSpawnOn(true);
        GameObject[] pNodes = GameObject.FindGameObjectsWithTag("PatrolNode");
        Debug.Log("Fetched pNodes: " + pNodes.Length);
        NPCMgr.Instance.SecurityMan.SetNode(pNodes[Random.Range(0, pNodes.Length)].GetComponent<PatrolNode>());
        NPCMgr.Instance.SecurityMan.Start();

        //NPCMgr Information NPC

        NPCMgr.Instance.InformationNpc.transform.position = GameObject.FindGameObjectWithTag("InfoSpawnPoint").transform.position;
        NPCMgr.Instance.InformationNpc.transform.rotation = GameObject.FindGameObjectWithTag("InfoSpawnPoint").transform.rotation;
      }
      break;
    }
  }

  public void GenerateEvent(bool customDifficulty, GameMgr.DIFFICULTY diff) {
    GameMgr.DIFFICULTY D;
    if (customDifficulty) {
      D = diff;
    } else {
      D = _currentDifficulty;
    }
    switch (D) {
      case DIFFICULTY.EASY:
      Debug.Log("Generating event for EASY");
      break;
      case DIFFICULTY.EASY_PLUS:
      Debug.Log("Generating event for EASY+");
      break;
      case DIFFICULTY.MEDIUM:
      Debug.Log("Generating event for MEDIUM");
      break;
      case DIFFICULTY.MEDIUM_PLUS:
      Debug.Log("Generating event for MEDIUM+");
      break;
      case DIFFICULTY.HARD:
      Debug.Log("Generating event for HARD");
      break;
      case DIFFICULTY.HARD_PLUS:
      Debug.Log("Generating event for HARD+");
      break;
      default:
      break;
    }
  }

  public void GenerateEvent() {
    switch (_currentDifficulty) {
      case DIFFICULTY.EASY:
      Debug.Log("Generating event for EASY");
      break;
      case DIFFICULTY.EASY_PLUS:
      Debug.Log("Generating event for EASY+");
      break;
      case DIFFICULTY.MEDIUM:
      Debug.Log("Generating event for MEDIUM");
      break;
      case DIFFICULTY.MEDIUM_PLUS:
      Debug.Log("Generating event for MEDIUM+");
      break;
      case DIFFICULTY.HARD:
      Debug.Log("Generating event for HARD");
      break;
      case DIFFICULTY.HARD_PLUS:
      Debug.Log("Generating event for HARD+");
      break;
      default:
      break;
    }
  }

  public void EndEvent() {
    Debug.Log("Event finished!");
  }

  /// <summary>
  /// Resets per-session state and prepares the first objective. A missing game camera only logs an
  /// error, and setup goes on.
  /// </summary>
  public void Setup() {
    _gameCam = GameObject.FindGameObjectWithTag("GameCamera");
    if (_gameCam == null) {
      Debug.LogError("No game camera found!!");
    }
    //Init game stuffs
    Debug.Log("Starting setup. . . .");
    if (_missionsPlayed == null) {
      _missionsPlayed = new List<MISSION_TYPE>();
    } else {
      _missionsPlayed.Clear();
    }
    // The default branch is reached only by values outside the enum, and it leaves _missionsToPlay
    // at its previous value.
    switch (_currentDifficulty) {
      case DIFFICULTY.EASY:
      //1 mission only
      _missionsToPlay = 1;
      _eventsToGenerate = 1;
      break;
      case DIFFICULTY.EASY_PLUS:
      //1 mission only
      _missionsToPlay = 1;
      _eventsToGenerate = 1;
      break;
      case DIFFICULTY.MEDIUM:
      //2 mission only
      _missionsToPlay = 2;
      _eventsToGenerate = 1;
      break;
      case DIFFICULTY.MEDIUM_PLUS:
      //2 mission only
      _missionsToPlay = 2;
      _eventsToGenerate = 1;
      break;
      case DIFFICULTY.HARD:
      //3 mission only
      _missionsToPlay = 3;
      _eventsToGenerate = 1;
      break;
      case DIFFICULTY.HARD_PLUS:
      //3 mission only
      _missionsToPlay = 3;
      _eventsToGenerate = 1;
      break;
      default:
      break;
    }
    if (_currentMissionData == null) {
      _currentMissionData = new List<MISSION_DATA_TYPE>();
    } else {
      _currentMissionData.Clear();
    }
    Debug.Log("Diff: " + _currentDifficulty + " so we have to generate " + _missionsToPlay + " objectives");
    // Example: MEDIUM gives 2 missions; a draw of f = 0.5 falls in the second band and adds HOW
    // and WHERE. Float Random.Range includes 1, so the last band covers 0.66 through 1.
    switch (_missionsToPlay) {
      case 1:
      //the 3 data are how when where
      _currentMissionData.Add(MISSION_DATA_TYPE.HOW);
      _currentMissionData.Add(MISSION_DATA_TYPE.WHEN);
      _currentMissionData.Add(MISSION_DATA_TYPE.WHERE);
      break;
      case 2:
      //first two are random
      float f = Random.Range(0f, 1f);
      if (f < 0.33f) {
        Debug.Log("2 missions, first two data is when where");
        _currentMissionData.Add(MISSION_DATA_TYPE.WHEN);
        _currentMissionData.Add(MISSION_DATA_TYPE.WHERE);
      } else if (f < 0.66f) {
        Debug.Log("2 missions, first two data is how where");
        _currentMissionData.Add(MISSION_DATA_TYPE.HOW);
        _currentMissionData.Add(MISSION_DATA_TYPE.WHERE);
      } else {
        Debug.Log("2 missions, first two data is how when");
        _currentMissionData.Add(MISSION_DATA_TYPE.HOW);
        _currentMissionData.Add(MISSION_DATA_TYPE.WHEN);
      }
      break;
      case 3:
      //one of the 3 is random
      f = Random.Range(0f, 1f);
      if (f < 0.33f) {
        Debug.Log("1 selected, HOW");
        _currentMissionData.Add(MISSION_DATA_TYPE.HOW);
      } else if (f < 0.66f) {
        Debug.Log("1 selected, WHEN");
        _currentMissionData.Add(MISSION_DATA_TYPE.WHEN);
      } else {
        Debug.Log("1 selected, WHERE");
        _currentMissionData.Add(MISSION_DATA_TYPE.WHERE);
      }
      break;
      default:
      Debug.LogError("There are no objectives! Can't generate mission data!");
      break;
    }

    // Zeroing both timers and setting _waitingInit hands the first start to Update.
    // GenerateMission runs now so that Update can read the mission's Type when the delay ends.
    _currentGameTime = _currentMissionTime = 0;
    _waitingInit = true;
    GenerateMission();
  }

  /// <summary>
  /// Only 0, 1 and 2 are accepted; any other value logs an error and keeps the current difficulty.
  /// </summary>
  public void SetDifficulty(int i) {
    switch (i) {
      case 0:
      _currentDifficulty = DIFFICULTY.EASY;
      break;
      case 1:
      _currentDifficulty = DIFFICULTY.MEDIUM;
      break;
      case 2:
      _currentDifficulty = DIFFICULTY.HARD;
      break;
      default:
      Debug.LogError("WRONG dificulty " + i);
      break;
    }
  }

  /// <summary>
  /// Sets the final mission state directly, whatever it was before, then raises the quest step.
  /// Unlike CostumeQuestTriggerEntered, it has no state guard.
  /// </summary>
  public void CostumePickedUp() {
    _currentFinalMission.FM_STATE = FinalMission.STATE.COSTUME_PICKED;
    UpdateQuestSteps();
    ShowQuestInstructions();
  }

  public void EndMission() {
    Debug.Log("showing UI text.. ");
    UIHelper.Instance.ShowTextBox(_currentMission.EndTexts, UIHelper.TEXT_TYPE.END);
    // The type must be recorded before the next call. GenerateMission reads _missionsPlayed to
    // pick the next type, and GenerateNextMission compares its count with _missionsToPlay.
    _missionsPlayed.Add(_currentMission.Type);
    // Invoke finds the method by its name string, so renaming GenerateNextMission stops this call
    // without a compile error.
    Invoke("GenerateNextMission", 10f);
  }

  /// <summary>
  /// Runs the same start sequence as the delayed branch in Update, but immediately. Example: with
  /// HARD, the third EndMission makes the count 3, so this call starts the final mission instead.
  /// </summary>
  public void GenerateNextMission() {
    if (_missionsPlayed.Count >= _missionsToPlay) {
      GenerateFinalMission();
    } else {
      GenerateMission();
      GetMissionTexts(_currentMission.Type);
      LoadMissionObject();
      if (_currentMission.Type != MISSION_TYPE.MOBILITY) {
        PlaceMissionObject();
      }
      StartMission(_currentMission);
    }
  }

  public void PlaceMissionObject() {
    // With ItemLocationLine at -1 from here on, the line filter below is skipped, and spots are
    // matched on location and object only.
    _currentMission.ItemLocationLine = -1; //Forcing, beacause some "locations missing"
    List<GameObject> _anchorSpots;
    int count = -1;
    _anchorSpots = new List<GameObject>();
    Debug.Log("Spot- - - - - - - - - - -  " + _currentMission.Location.Key);
    // A spot is kept when its QuestLocationIdList contains the mission's location key.
    foreach (GameObject spot in GameObject.FindGameObjectsWithTag("ItemAnchorSpot")) {
      Debug.Log("SPOTNAME_>>>>>>>>>>>>>>>>>>>> " + spot.name);
      var MObjSpot = spot.GetComponent<MissionObjectSpot>();
      Debug.Log(spot.GetComponent<MissionObjectSpot>().QuestLocationIdList.Count);
      if (spot.GetComponent<MissionObjectSpot>().QuestLocationIdList.Contains(_currentMission.Location.Key)) {
        _anchorSpots.Add(spot);
        Debug.Log("spot added!");
      }
    }
    if (_currentMission.ItemLocationLine != -1) {
      count = _anchorSpots.Count;
      // Both filters walk backwards, so a removal does not shift entries that are still to be
      // checked.
      for (int i = count - 1; i >= 0; i--) {
        if (_anchorSpots[i].GetComponent<MissionObjectSpot>().QuestIdLine != _currentMission.ItemLocationLine) {
          Debug.Log("Removing line i " + i);
          _anchorSpots.Remove(_anchorSpots[i]);
        }
      }
    }
    //Once filtered by line
    count = _anchorSpots.Count;
    Debug.Log("Starting filtering, looking for key: " + _currentMission.ObjectText.Key + "and name: " + _currentMission.ObjectText.Value);
    for (int i = count - 1; i >= 0; i--) {
      if (!_anchorSpots[i].GetComponent<MissionObjectSpot>().QuestObjectIdList.Contains(_currentMission.ObjectText.Key)) {
        Debug.Log("Removing item i " + i);
        _anchorSpots.Remove(_anchorSpots[i]);
      }
    }
    // With no matching spot, the method returns without spawning anything.
    if (_anchorSpots.Count == 0) {
      Debug.LogError("No elements after filtering");
      return;
    }
    // Each surviving spot has the same chance of being picked. Only the spot is stored; the
    // spawned instance is not kept.
    _objectSpawnPoint = _anchorSpots[Random.Range(0, _anchorSpots.Count)];
    GameObject missionObject = (GameObject)Instantiate(_currentMissionObject, _objectSpawnPoint.transform.position, _objectSpawnPoint.transform.rotation);
    _objectSpawnPoint.SetActive(true);
  }

  public void EndFinalMission() {
    Debug.Log("Final mission ended");
  }

  public void CostumeQuestTriggerEntered() {
    // Only a picked-up costume advances to COSTUME_USED; entering the trigger in any other state
    // changes nothing.
    if (_currentFinalMission.FM_STATE == FinalMission.STATE.COSTUME_PICKED) {
      _currentFinalMission.FM_STATE = FinalMission.STATE.COSTUME_USED;
      UpdateQuestSteps();
      ShowQuestInstructions();
    } else {
      //What are you doing there?
    }
  }

  /// <summary>
  /// Opens whichever turnstile Turnstile.CurrentSelectTurnstile holds, so that must be set before
  /// this call.
  /// </summary>
  public void OpenTurnstile() {
    Turnstile.CurrentSelectTurnstile.GetComponent<Turnstile>().Open();
  }

  ///<summary>Selects a new current mission objective</summary>
  private void GenerateMission() {
    List<Mission> possibleMissions;
    // The first objective is EXPLORATION, unless the scene check below overrides it.
    if (_missionsPlayed == null || _missionsPlayed.Count == 0) {
      Debug.Log("This is the first mission objective... ");
      _currentObjectiveType = MISSION_TYPE.EXPLORATION;
      Debug.Log("Type issss : " + _currentObjectiveType.ToString());
    } else if (_missionsPlayed.Count == 1) {
      // Example: after one LOGIC objective, r = 0.7 is not below 0.5, so the next type is
      // MOBILITY.
      float r = Random.Range(0f, 1f);
      switch (_missionsPlayed[0]) {
        case MISSION_TYPE.EXPLORATION:
        Debug.Log("There was one EXPLORATION mission already played");
        if (r < 0.5f) {
          Debug.Log("New mission type: logic");
          _currentObjectiveType = MISSION_TYPE.LOGIC;
        } else {
          Debug.Log("New mission type: mobility");
          _currentObjectiveType = MISSION_TYPE.MOBILITY;
        }
        break;
        case MISSION_TYPE.LOGIC:
        Debug.Log("There was one LOGIC mission already played");
        if (r < 0.5f) {
          Debug.Log("New mission type: exploration");
          _currentObjectiveType = MISSION_TYPE.EXPLORATION;
        } else {
          Debug.Log("New mission type: mobility");
          _currentObjectiveType = MISSION_TYPE.MOBILITY;
        }
        break;
        case MISSION_TYPE.MOBILITY:
        Debug.Log("There was one MOBILITY mission already played");
        if (r < 0.5f) {
          Debug.Log("New mission type: exploration");
          _currentObjectiveType = MISSION_TYPE.EXPLORATION;
        } else {
          Debug.Log("New mission type: logic");
          _currentObjectiveType = MISSION_TYPE.LOGIC;
        }
        break;
      }
    } else if (_missionsPlayed.Count == 2) {
      Debug.Log("2 mission Objectives already played");
      Debug.Log("the third type is MOBILITY");
      _currentObjectiveType = MISSION_TYPE.MOBILITY;
    } else {
      Debug.LogWarning("Can't generate new MObjective, 3 already played!");
    }
    // Scene index 2 forces EXPLORATION regardless of the count.
    if (Application.loadedLevel == 2) { //Only for customization
      _currentObjectiveType = MISSION_TYPE.EXPLORATION;
    }
    // FindAll returns a new list. An empty one makes Random.Range(0, 0) return 0 and the indexer
    // throw.
    possibleMissions = _missionList.FindAll(m => m.Type == _currentObjectiveType);
    _currentMission = possibleMissions[Random.Range(0, possibleMissions.Count)];
    Debug.Log("Selected mission objective is -> " + _currentMission.Id);
  }

  private void StartMission(Mission mission) {

    int line = -1, station = -1;

    Debug.Log("------------------------------------------>Starting mission objective... " + mission.Type.ToString());
    // For mobility, the start is station 0 and the target is station 1 of LinesList[1], heading
    // NS, so SetMissionPath counts one step.
    if (mission.Type == GameMgr.MISSION_TYPE.MOBILITY) {
      line = 0;
      _targetStation = MapMgr.Instance.Map.LinesList[1].StationsList[1];
      // This index comes from the station held before the next statement resets it. The path
      // therefore starts where the player was, not at station 0.
      _currentStationLnIndex = MapMgr.Instance.Map.LinesList[1].StationsList.IndexOf(_currentStation);
      _currentStation = MapMgr.Instance.Map.LinesList[1].StationsList[0];
      _currentLine = MapMgr.Instance.Map.LinesList[1];
      Debug.Log("Target st is :" + _targetStation.Name);
      _targetLine = MapMgr.Instance.Map.LinesList[1];
      _targetDirection = GameMgr.DIRECTION.NS;
      SetMissionPath();
    } else {
      _currentStation = MapMgr.Instance.Map.LinesList[1].StationsList[0];
    }
    // Instructions and steps must already have been parsed by GetMissionTexts, which replaces both
    // lists.
    UIHelper.Instance.ShowTextBox(mission.Instructions, UIHelper.TEXT_TYPE.INS);
    UIHelper.Instance.SetSteps(mission.Steps);
  }

  private void StartFinalMission() {
    Debug.Log("* * * Starting Final Mission!* * *");
    _currentFinalMission.FM_STATE = FinalMission.STATE.START;
    _currentQuestStep = 0;
    EnableInteractiveQuestItems();
  }

  private void GenerateFinalMission() {
    Debug.Log("No more objectives to generate, so it's time for Generating FINAL MISSION");
    _playingFinalMission = true;
    // The picked final mission's CostumeId decides which quest spots EnableInteractiveQuestItems
    // uses.
    _currentFinalMission = _finalMissionsList[Random.Range(0, _finalMissionsList.Count)];
    StartFinalMission();
  }

  private void ShowQuestSteps() {
    for (int i = 0; i < 1; i++) {
    }
  }

  private void UpdateQuestSteps() {
    _currentQuestStep++;
  }

  private void ShowQuestInstructions() {
    switch (_currentFinalMission.FM_STATE) {
      case FinalMission.STATE.START:
      break;
      case FinalMission.STATE.STATION_REACHED:
      break;
      case FinalMission.STATE.COSTUME_PICKED:
      break;
      case FinalMission.STATE.COSTUME_USED:
      break;
      case FinalMission.STATE.MINIGAME:
      break;
      case FinalMission.STATE.FINISH:
      break;
      default:
      Debug.LogError("Wrong switch result!");
      break;
    }
  }

  private void EnableInteractiveQuestItems() {
    List<GameObject> itemsPicked = new List<GameObject>();
    List<GameObject> doors = new List<GameObject>();
    List<GameObject> triggers = new List<GameObject>();
    List<GameObject> objectsPicked = new List<GameObject>();

    List<GameObject> cGameObjects;

    GameObject gameObj;

    // Each QuestSpot-tagged object joins at most one list, chosen by its O_TYPE, and only when its
    // IdList contains the final mission's CostumeId.
    foreach (GameObject spot in GameObject.FindGameObjectsWithTag("QuestSpot")) {
      if (spot.GetComponent<QuestSpot>().O_TYPE == QuestSpot.OBJECT_TYPE.COSTUME
        && spot.GetComponent<QuestSpot>().IdList.Contains(_currentFinalMission.CostumeId)) {
        itemsPicked.Add(spot);
      } else if (spot.GetComponent<QuestSpot>().O_TYPE == QuestSpot.OBJECT_TYPE.DOOR
        && spot.GetComponent<QuestSpot>().IdList.Contains(_currentFinalMission.CostumeId)) {
        doors.Add(spot);
      } else if (spot.GetComponent<QuestSpot>().O_TYPE == QuestSpot.OBJECT_TYPE.COSTUME_TRIGGER
        && spot.GetComponent<QuestSpot>().IdList.Contains(_currentFinalMission.CostumeId)) {
        triggers.Add(spot);
      } else if (spot.GetComponent<QuestSpot>().O_TYPE == QuestSpot.OBJECT_TYPE.QUEST_ITEM_TRIGGER
        && spot.GetComponent<QuestSpot>().IdList.Contains(_currentFinalMission.CostumeId)) {
        objectsPicked.Add(spot);
      }
    }

    // One random spot from each list receives an instance of the same resource, whose path ends in
    // the CostumeId. Each of the four lists needs at least one spot or its indexer throws, and
    // Resources.Load returns null when the resource does not exist.
    cGameObjects = itemsPicked;
    gameObj = cGameObjects[Random.Range(0, cGameObjects.Count)];
    GameObject gPlace1 = ((GameObject)Instantiate(Resources.Load("Prefabs/algun_tipo_de_prefijo_" + _currentFinalMission.CostumeId), gameObj.transform.position, Quaternion.identity));

    cGameObjects = doors;
    gameObj = cGameObjects[Random.Range(0, cGameObjects.Count)];
    GameObject gPlace2 = ((GameObject)Instantiate(Resources.Load("Prefabs/algun_tipo_de_prefijo_" + _currentFinalMission.CostumeId), gameObj.transform.position, Quaternion.identity));

    cGameObjects = triggers;
    gameObj = cGameObjects[Random.Range(0, cGameObjects.Count)];
    GameObject gPlace3 = ((GameObject)Instantiate(Resources.Load("Prefabs/algun_tipo_de_prefijo_" + _currentFinalMission.CostumeId), gameObj.transform.position, Quaternion.identity));

    cGameObjects = objectsPicked;
    gameObj = cGameObjects[Random.Range(0, cGameObjects.Count)];
    GameObject gPlace4 = ((GameObject)Instantiate(Resources.Load("Prefabs/algun_tipo_de_prefijo_" + _currentFinalMission.CostumeId), gameObj.transform.position, Quaternion.identity));
  }

  private void GetMissionTexts(GameMgr.MISSION_TYPE type) {
    XmlTextReader textReader = null;
    // Mission ids are matched as two-digit strings, so id 7 becomes "07" and must appear with that
    // exact id attribute in the file.
    string missionId = _currentMission.Id.ToString("00");
    Debug.Log("missionId: " + missionId);
    int count, i, j;
    j = i = count = 0;
    // Every text list is replaced before parsing, so texts from the previous mission do not carry
    // over. Location is overwritten only when the mission has a location element.
    _currentMission.Instructions = new List<CompoundText>();
    _currentMission.Steps = new List<CompoundText>();
    _currentMission.PossitiveFeedback = new List<IntStringKeyPair>();
    _currentMission.NegativeFeedback = new List<IntStringKeyPair>();
    _currentMission.HelpTexts = new List<IntStringKeyPair>();
    CompoundText ct;
    List<IntStringKeyPair> missionObjectTexts = new List<IntStringKeyPair>();
    _currentMission.Hints = new List<Hint>();
    _currentMission.EndTexts = new List<IntStringKeyPair>();
    _currentMission.MinigameInstructions = new List<IntStringKeyPair>();
    _currentMission.MinigameIntroTexts = new List<IntStringKeyPair>();
    string path;

    // _skip is a field shared by all three nested loops. Setting it at the mission's end tag ends
    // every loop, and it must be reset here or a later call would read nothing.
    _skip = false;

    switch (type) {
      case MISSION_TYPE.EXPLORATION:
      path = Application.persistentDataPath+"\\Exploration.xml";
      // Each branch opens only its own copied file. It first finds the root element, then the
      // mission whose id attribute matches, and then reads that mission's children.
      textReader = new XmlTextReader(path);
      textReader.XmlResolver = null;
      //Set current values
      while (textReader.Read() && !_skip) {
        Debug.Log("this node : " + textReader.Name + " has attributes? => " + textReader.HasAttributes);
        if (textReader.NodeType == XmlNodeType.Element && textReader.IsStartElement() && textReader.Name.CompareTo("exploration_missions") == 0) {
          while (textReader.Read() && !_skip) {
            Debug.Log("this node : " + textReader.Name + " has attributes? => " + textReader.HasAttributes);
            // Every mission element needs an id attribute, because GetAttribute returns null for a
            // missing one and Equals on null throws.
            if (textReader.IsStartElement() && textReader.Name.Equals("mission") && textReader.GetAttribute("id").Equals(missionId)) {
              while (textReader.Read() && !_skip) {
                Debug.Log("Reading XML <"+textReader.Name+">");
                // The count attribute says how many instruction_part nodes to collect, and other
                // nodes in between are skipped. Parts are matched by name only, so they must be
                // self-closing: a closing tag has the same name, and its attributes read as null,
                // which int.Parse rejects.
                if (textReader.IsStartElement() && textReader.Name.Equals("instruction")) {
                  ct = new CompoundText();
                  ct.Key = int.Parse(textReader.GetAttribute("id"));
                  ct.TextList = new List<IntStringKeyPair>();
                  count = int.Parse(textReader.GetAttribute("count"));
                  // Example: with count 2, the loop reads forward until two parts are added and
                  // stops on the second one, leaving the reader there for the enclosing loop.
                  for (i = 0; i < count && textReader.Read();) {
                    if (textReader.Name.Equals("instruction_part")) {
                      Debug.Log("reader field: " + textReader.Name);
                      ct.TextList.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                      i++;
                    }
                  }
                  _currentMission.Instructions.Add(ct);
                } else if (textReader.IsStartElement() && textReader.Name.Equals("ui_step")) {
                  // ui_step is read the same way as instruction, collecting count ui_step_part
                  // nodes into one CompoundText.
                  ct = new CompoundText();
                  ct.Key = int.Parse(textReader.GetAttribute("id"));
                  ct.TextList = new List<IntStringKeyPair>();
                  count = int.Parse(textReader.GetAttribute("count"));
                  for (i = 0; i < count && textReader.Read();) {
                    if (textReader.Name.Equals("ui_step_part")) {
                      ct.TextList.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                      i++;
                    }
                  }
                  _currentMission.Steps.Add(ct);
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("possitive_feedback") == 0) {
                  _currentMission.PossitiveFeedback.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("negative_feedback") == 0) {
                  _currentMission.NegativeFeedback.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("help_text") == 0) {
                  _currentMission.HelpTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("hint") == 0) {
                  // Hint levels are given as difficulty names; any other value adds no hint.
                  switch (textReader.GetAttribute("difficulty")) {
                    case "EASY":
                    _currentMission.Hints.Add(new Hint(GameMgr.DIFFICULTY.EASY, new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"))));
                    break;
                    case "EASY_PLUS":
                    _currentMission.Hints.Add(new Hint(GameMgr.DIFFICULTY.EASY_PLUS, new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"))));
                    break;
                    case "MEDIUM":
                    _currentMission.Hints.Add(new Hint(GameMgr.DIFFICULTY.MEDIUM, new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"))));
                    break;
                    case "MEDIUM_PLUS":
                    _currentMission.Hints.Add(new Hint(GameMgr.DIFFICULTY.MEDIUM_PLUS, new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"))));
                    break;
                    case "HARD":
                    _currentMission.Hints.Add(new Hint(GameMgr.DIFFICULTY.HARD, new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"))));
                    break;
                    case "HARD_PLUS":
                    _currentMission.Hints.Add(new Hint(GameMgr.DIFFICULTY.HARD_PLUS, new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"))));
                    break;
                  }
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("end_texts") == 0) {
                  count = int.Parse(textReader.GetAttribute("count"));
                  for (i = 0; i < count && textReader.Read();) {
                    if (textReader.Name.Equals("end_text")) {
                      Debug.Log("EEEND TEXTTTTTTTTT");
                      _currentMission.EndTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                      i++;
                    }
                  }
                } else if (textReader.Name.CompareTo("mission") == 0 && textReader.NodeType == XmlNodeType.EndElement) {
                  _skip = true;
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("location") == 0) {
                  _currentMission.Location = new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("object") == 0) {
                  Debug.Log("PArsing . . . . objct");
                  missionObjectTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                }
              }
              Debug.Log("We have " + missionObjectTexts.Count + " to select");
              // One object text is picked at random for this run. A mission with no object
              // elements leaves the list empty, and this index throws.
              _currentMission.ObjectText = missionObjectTexts[Random.Range(0, missionObjectTexts.Count)];
            }
          }
        }
      }
      break;
      // Parses the same way as exploration, plus minigame intro texts and minigame instructions,
      // with end_text read directly.
      case MISSION_TYPE.LOGIC:
      path = Application.persistentDataPath+"\\Logic.xml";
      textReader = new XmlTextReader(path);
      textReader.XmlResolver = null;
      //Set current values
      while (textReader.Read() && !_skip) {
        Debug.Log("this node : " + textReader.Name + " has attributes? => " + textReader.HasAttributes);
        if (textReader.NodeType == XmlNodeType.Element && textReader.IsStartElement() && textReader.Name.CompareTo("logic_missions") == 0) {
          while (textReader.Read() && !_skip) {
            if (textReader.IsStartElement() && textReader.Name.Equals("mission") && textReader.GetAttribute("id").Equals(missionId)) {
              while (textReader.Read() && !_skip) {
                if (textReader.IsStartElement() && textReader.Name.Equals("instruction")) {
                  ct = new CompoundText();
                  ct.Key = int.Parse(textReader.GetAttribute("id"));
                  ct.TextList = new List<IntStringKeyPair>();
                  count = int.Parse(textReader.GetAttribute("count"));
                  for (i = 0; i < count && textReader.Read();) {
                    if (textReader.Name.Equals("instruction_part")) {
                      Debug.Log("text "+i);
                      ct.TextList.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                      i++;
                    }
                  }
                  _currentMission.Instructions.Add(ct);
                } else if (textReader.IsStartElement() && textReader.Name.Equals("ui_step")) {
                  ct = new CompoundText();
                  ct.Key = int.Parse(textReader.GetAttribute("id"));
                  ct.TextList = new List<IntStringKeyPair>();
                  count = int.Parse(textReader.GetAttribute("count"));
                  for (i = 0; i < count && textReader.Read();) {
                    if (textReader.Name.Equals("ui_step_part")) {
                      ct.TextList.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                      i++;
                    }
                  }
                  _currentMission.Steps.Add(ct);
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("minigame_intro_text") == 0) {
                  _currentMission.MinigameIntroTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("minigame_instruction") == 0) {
                  _currentMission.MinigameInstructions.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("possitive_feedback") == 0) {
                  _currentMission.PossitiveFeedback.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("negative_feedback") == 0) {
                  _currentMission.NegativeFeedback.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("help_text") == 0) {
                  _currentMission.HelpTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("end_text") == 0) {
                  _currentMission.EndTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.Name.CompareTo("mission") == 0 && textReader.NodeType == XmlNodeType.EndElement) {
                  _skip = true;
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("location") == 0) {
                  _currentMission.Location = new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("object") == 0) {
                  missionObjectTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                }
              }
              Debug.Log("We have " + missionObjectTexts.Count + " to select");
              _currentMission.ObjectText = missionObjectTexts[Random.Range(0, missionObjectTexts.Count)];
            }
          }
        }
      }
      break;
      // Parses the same way as logic, without the minigame elements.
      case MISSION_TYPE.MOBILITY:
      path = Application.persistentDataPath+"\\Mobility.xml";
      textReader = new XmlTextReader(path);
      textReader.XmlResolver = null;
      //Set current values
      while (textReader.Read() && !_skip) {
        Debug.Log("this node : " + textReader.Name + " has attributes? => " + textReader.HasAttributes);
        if (textReader.NodeType == XmlNodeType.Element && textReader.IsStartElement() && textReader.Name.CompareTo("mobility_missions") == 0) {
          while (textReader.Read() && !_skip) {
            if (textReader.IsStartElement() && textReader.Name.Equals("mission") && textReader.GetAttribute("id").Equals(missionId)) {
              while (textReader.Read() && !_skip) {
                if (textReader.IsStartElement() && textReader.Name.Equals("instruction")) {
                  ct = new CompoundText();
                  ct.Key = int.Parse(textReader.GetAttribute("id"));
                  ct.TextList = new List<IntStringKeyPair>();
                  Debug.Log("Instruction id fetch: " + ct.Key);
                  count = int.Parse(textReader.GetAttribute("count"));
                  for (i = 0; i < count && textReader.Read();) {
                    if (textReader.Name.Equals("instruction_part")) {
                      ct.TextList.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                      i++;
                    }
                  }
                  _currentMission.Instructions.Add(ct);
                } else if (textReader.IsStartElement() && textReader.Name.Equals("ui_step")) {
                  ct = new CompoundText();
                  ct.Key = int.Parse(textReader.GetAttribute("id"));
                  ct.TextList = new List<IntStringKeyPair>();
                  count = int.Parse(textReader.GetAttribute("count"));
                  for (i = 0; i < count && textReader.Read();) {
                    if (textReader.Name.Equals("ui_step_part")) {
                      ct.TextList.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                      i++;
                    }
                  }
                  _currentMission.Steps.Add(ct);
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("possitive_feedback") == 0) {
                  _currentMission.PossitiveFeedback.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("negative_feedback") == 0) {
                  _currentMission.NegativeFeedback.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("help_text") == 0) {
                  _currentMission.HelpTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("end_text") == 0) {
                  _currentMission.EndTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                } else if (textReader.Name.CompareTo("mission") == 0 && textReader.NodeType == XmlNodeType.EndElement) {
                  _skip = true;
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("location") == 0) {
                  _currentMission.Location = new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text"));
                } else if (textReader.IsStartElement() && textReader.Name.CompareTo("object") == 0) {
                  missionObjectTexts.Add(new IntStringKeyPair(int.Parse(textReader.GetAttribute("id")), textReader.GetAttribute("text")));
                }
              }
              Debug.Log("We have " + missionObjectTexts.Count + " to select");
              _currentMission.ObjectText = missionObjectTexts[Random.Range(0, missionObjectTexts.Count)];
            }
          }
        }
      }
      break;
    }
    // If no mission matches the id, the loops run to the end of the file, and every list stays
    // empty.
    textReader.Close();
  }

  private void LoadPlayerAvatar() {
    Debug.Log("______________________Current game: " + _currentGame);
    // Each of the six avatar parts is loaded by its Name from Resources and spawned at the origin.
    // Each prefab needs an Animator, or its Rebind call throws.
    GameObject model = (GameObject)Instantiate(Resources.Load(_currentGame.Avatar.Model.Name), Vector3.zero, Quaternion.identity);
    GameObject hair = (GameObject)Instantiate(Resources.Load(_currentGame.Avatar.Hair.Name), Vector3.zero, Quaternion.identity);
    GameObject head = (GameObject)Instantiate(Resources.Load(_currentGame.Avatar.Head.Name), Vector3.zero, Quaternion.identity);
    GameObject torso = (GameObject)Instantiate(Resources.Load(_currentGame.Avatar.Torso.Name), Vector3.zero, Quaternion.identity);
    GameObject legs = (GameObject)Instantiate(Resources.Load(_currentGame.Avatar.Legs.Name), Vector3.zero, Quaternion.identity);
    GameObject feet = (GameObject)Instantiate(Resources.Load(_currentGame.Avatar.Feet.Name), Vector3.zero, Quaternion.identity);

    model.GetComponent<Animator>().Rebind();
    hair.GetComponent<Animator>().Rebind();
    head.GetComponent<Animator>().Rebind();
    torso.GetComponent<Animator>().Rebind();
    legs.GetComponent<Animator>().Rebind();
    feet.GetComponent<Animator>().Rebind();

    GameObject player = GameObject.FindGameObjectWithTag("Player");
    if (player != null) {
      // All parts are parented to the Player with zero local position and rotation, so they move
      // with it. Without a Player, they stay unparented at the world origin.
      model.transform.parent = hair.transform.parent = head.transform.parent = torso.transform.parent = legs.transform.parent = feet.transform.parent = player.transform;
      model.transform.localPosition = hair.transform.localPosition = head.transform.localPosition = torso.transform.localPosition = legs.transform.localPosition = feet.transform.localPosition = Vector3.zero;
      model.transform.localRotation = hair.transform.localRotation = head.transform.localRotation = torso.transform.localRotation = legs.transform.localRotation = feet.transform.localRotation = Quaternion.identity;
    } else {
      Debug.LogError("No player found!");
    }

    // Needs an object tagged GameCamera that has a GameCamera component. The flag is set even when
    // no Player was found.
    GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>().CharacterLoaded = true;
  }

  private void LoadMissionObject() {
    Debug.Log("Attempting to load. . . ."+_currentMission.ObjectText.Key.ToString());
    // Key 5 loads "MObj_05". The result is null when no such resource exists, and
    // PlaceMissionObject cannot instantiate a null prefab.
    _currentMissionObject = (GameObject)Resources.Load("MObj_" + _currentMission.ObjectText.Key.ToString("00"));
  }

  private void SetStartStation() {
    // ADVENTURE starts at the fourth station of LinesList[1] and looks up its line. SANDBOX starts
    // at the first station and leaves _currentLine unchanged.
    switch (_mode) {
      case GAME_MODE.ADVENTURE:
        _currentStation = MapMgr.Instance.Map.LinesList[1].StationsList[3];
        _currentLine = GetCurrentLine();
      break;
      case GAME_MODE.SANDBOX:
        _currentStation = MapMgr.Instance.Map.LinesList[1].StationsList[0];
      break;
    }
  }

  private Line GetCurrentLine() {
    // Returns the first line whose stations include _currentStation, or null when no line does.
    return MapMgr.Instance.Map.LinesList.Find((Line l) => {
      return l.StationsList.Contains(_currentStation);
    });
  }

  private void SetMissionPath() {
    Debug.Log("-Set Mission Path-");
    int steps = -1;

    if (_targetDirection == DIRECTION.NS) {
      // Example from StartMission: target index 1 minus current index 0 gives 1 step, so two
      // stations are added, at _currentStationLnIndex and the one after it.
      steps = _currentLine.StationsList.IndexOf(_targetStation) - _currentLine.StationsList.IndexOf(_currentStation);
    } else {
      steps = _currentLine.StationsList.IndexOf(_currentStation) - _currentLine.StationsList.IndexOf(_targetStation);
    }

    if (_currentMissionPath == null) {
      _currentMissionPath = new List<Station>();
    } else {
      _currentMissionPath.Clear();
    }

    // The path always walks up the list from _currentStationLnIndex, in either direction, and a
    // negative step count adds nothing.
    for (int i = 0; i <= steps; i++) {
      Debug.Log("Adding to path[" + i + "]     " + _currentLine.StationsList[_currentStationLnIndex + i].Name);
      _currentMissionPath.Add(_currentLine.StationsList[_currentStationLnIndex + i]);
    }
  }

  public void OnDrag(DragGesture gesture) {
    // Acts only while the UI ticket is pressed and the dragged selection is tagged Turnstile;
    // every other drag only logs.
    if (!UIHelper.Instance.TicketPressed || gesture.Selection == null || !gesture.Selection.CompareTag("Turnstile")) {
      if(gesture.Selection == null){
        Debug.Log("Selection was null!");
      }else{
        Debug.Log("Selection wasn't turnstile");
      }
      return;
    }
    switch (gesture.State) {
      case GestureRecognitionState.Started:
      _totalDragMov = 0;
      break;
      case GestureRecognitionState.InProgress:
      _totalDragMov += gesture.DeltaMove.magnitude;
      Debug.Log("Total movement: " + _totalDragMov);
      // Example: with _minTicketDrag at 100 and moves of 40, 40 and 30, the total reaches 110 on
      // the third event and the turnstile opens. Clearing TicketPressed makes later events of the
      // same drag return early, so Open runs once per press.
      if (_totalDragMov >= _minTicketDrag) {
        Turnstile.CurrentSelectTurnstile.GetComponent<Turnstile>().Open();
        UIHelper.Instance.TicketPressed = false;
        UIHelper.Instance.Ticket.transform.position = UIHelper.Instance.TicketInitPos;
      }
      break;
      case GestureRecognitionState.Ended:
      // Ending the drag returns the ticket to its start even when the distance was not reached.
      UIHelper.Instance.TicketPressed = false;
      UIHelper.Instance.Ticket.transform.position = UIHelper.Instance.TicketInitPos;
      break;
    }
  }

  public Mission CurrentMissionObjective {
    // Returns the mission chosen by GenerateMission; its texts are filled only after
    // GetMissionTexts has run.
    get { return _currentMission; }
    private set { }
  }

  public GameObject CurrentMissionObject {
    // Returns the loaded prefab, not the placed instance.
    get { return _currentMissionObject; }
    private set { }
  }

  public Station TargetStation {
    get { return _targetStation; }
    set { _targetStation = value; }
  }

  public Line TargetLine {
    get { return _targetLine; }
    set { _targetLine = value; }
  }

  public Line CurrentLine {
    get { return _currentLine; }
    set { _currentLine = value; }
  }

  public GameMgr.DIRECTION TargetDirection {
    get { return _targetDirection; }
    set { _targetDirection = value; }
  }

  public GameMgr.DIFFICULTY Difficulty {
    get { return _currentDifficulty; }
    set { _currentDifficulty = value; }
  }

  public Station CurrentStation {
    get { return _currentStation; }
    set { _currentStation = value; }
  }

  public List<Station> CurrentMissionPath {
    // SetMissionPath clears and refills this list in place, so a caller holding it sees the
    // contents change on the next mobility mission.
    get { return _currentMissionPath; }
    set { _currentMissionPath = value; }
  }

  public List<Station> TotalPath {
    get { return _totalPath; }
    set { _totalPath = value; }
  }

  public Player CurrentPlayer {
    get { return _currentPlayer; }
    set { _currentPlayer = value; }
  }

  public Game CurrentGame {
    get { return _currentGame; }
    set { _currentGame = value; }
  }

  public GameObject GameCamera {
    get { return _gameCam; }
    set { _gameCam = value; }
  }

  public bool OnTrain {
    get { return _onTrain; }
    set { _onTrain = value; }
  }

  public STATION_TYPE PreviousSType {
    // Set to L2_BASIC_00 when scene 3 loads.
    get { return _previousSType; }
    set { _previousSType = value; }
  }

  public GameObject Train {
    get { return _train; }
    set { _train = value; }
  }

  public GamePreferences GamePrefs {
    get {
      // Loads the saved preferences on first read and caches them; assigning null makes the next
      // read load them again.
      if (_gamePreferences == null) {
        _gamePreferences = GamePreferences.GetSavedPreferences();
      }
      return _gamePreferences;
    }
    set { _gamePreferences = value; }
  }

}
