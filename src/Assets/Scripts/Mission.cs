/*
 * Holds one mission's data: id, type and item-location line, which Unity serializes, plus its
 * texts as lists of CompoundText and IntStringKeyPair, hints, a location, an object text and a
 * minigame flag. Only the first three fields are marked for Unity serialization. The rest are set
 * only through their setters, since nothing else in the class assigns them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Mission {
  [SerializeField]
  private int _id;
  [SerializeField]
  private GameMgr.MISSION_TYPE _type;
  [SerializeField]
  private int _itemLocationLine;

  /// <summary>
  /// These fields carry no [SerializeField], so Unity leaves them out of serialization and they
  /// start as null; each list must be assigned before it is read.
  /// </summary>
  private List<CompoundText> _instructions;
  private List<CompoundText> _steps;
  private List<IntStringKeyPair> _possitiveFeedback;
  private List<IntStringKeyPair> _negativeFeedback;
  private List<IntStringKeyPair> _helpTexts;
  private List<IntStringKeyPair> _endTexts;
  private List<IntStringKeyPair> _minigameInstructions;
  private List<IntStringKeyPair> _minigameIntroTexts;
  /// <summary>
  /// Each Hint couples a difficulty with its text, so one mission can hold hints for several
  /// difficulties.
  /// </summary>
  private List<Hint> _hints;
  private IntStringKeyPair _location;
  private IntStringKeyPair _objectText;
  /// <summary>
  /// Starts false; nothing in this class changes it, so callers flip it through PlayingMinigame.
  /// </summary>
  private bool _playingMinigame;

  public int Id {
    get { return _id; }
    set { _id = value; }
  }

  public GameMgr.MISSION_TYPE Type {
    get { return _type; }
    set { _type = value; }
  }

  public int ItemLocationLine {
    get { return _itemLocationLine; }
    set { _itemLocationLine = value; }
  }

  public List<CompoundText> Instructions {
    get { return _instructions; }
    set { _instructions = value; }
  }

  public List<CompoundText> Steps {
    get { return _steps; }
    set { _steps = value; }
  }

  public List<IntStringKeyPair> PossitiveFeedback {
    get { return _possitiveFeedback; }
    set { _possitiveFeedback = value; }
  }

  public List<IntStringKeyPair> NegativeFeedback {
    get { return _negativeFeedback; }
    set { _negativeFeedback = value; }
  }

  public List<IntStringKeyPair> HelpTexts {
    get { return _helpTexts; }
    set { _helpTexts = value; }
  }

  public List<IntStringKeyPair> EndTexts {
    get { return _endTexts; }
    set { _endTexts = value; }
  }

  public List<IntStringKeyPair> MinigameInstructions {
    get { return _minigameInstructions; }
    set { _minigameInstructions = value; }
  }

  public List<IntStringKeyPair> MinigameIntroTexts {
    get { return _minigameIntroTexts; }
    set { _minigameIntroTexts = value; }
  }

  public List<Hint> Hints {
    get { return _hints; }
    set { _hints = value; }
  }

  public IntStringKeyPair Location {
    get { return _location; }
    set { _location = value; }
  }

  public IntStringKeyPair ObjectText {
    get { return _objectText; }
    set { _objectText = value; }
  }

  public bool PlayingMinigame {
    get { return _playingMinigame; }
    set { _playingMinigame = value; }
  }
}
