/*
 * Holds the player's settings (four volumes, text size, game speed, text and background colours)
 * and moves them to and from an XML file under Application.persistentDataPath. GetSavedPreferences
 * returns a defaulted instance when the file is absent and otherwise deserializes it.
 * SavePreferences overwrites that same file with this instance. XmlSerializer writes the public
 * read/write properties, not the private [SerializeField] fields, so the properties are what carry
 * values through the file.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

[System.Serializable]
public class GamePreferences {
  /// <summary>
  /// The members are numbers (20, 30 and 40), so a cast to int gives a size directly; XmlSerializer
  /// stores the names, not the numbers.
  /// </summary>
  public enum TEXT_SIZE { LITTLE = 20, MEDIUM = 30, BIG = 40 };

  public enum GAME_SPEED { SLOW, NORMAL, FAST };

  [SerializeField]
  private float _globalVolume;
  [SerializeField]
  private float _fxVolume;
  [SerializeField]
  private float _dialogsVolume;
  [SerializeField]
  private float _musicVolume;
  [SerializeField]
  private GamePreferences.TEXT_SIZE _textSize;
  [SerializeField]
  private GamePreferences.GAME_SPEED _gameSpeed;
  [SerializeField]
  private Color _textColor;
  [SerializeField]
  private Color _backgroundColor;

  /// <summary>
  /// Defaults are every volume 10, medium text, normal speed, and black text on white.
  /// XmlSerializer calls this constructor too, so a property missing from a saved file keeps its
  /// default.
  /// </summary>
  public GamePreferences() {
    _globalVolume = _fxVolume = _dialogsVolume = _musicVolume = 10;
    _textSize = TEXT_SIZE.MEDIUM;
    _gameSpeed = GAME_SPEED.NORMAL;
    _textColor = Color.black;
    _backgroundColor = Color.white;
  }

  public static GamePreferences GetSavedPreferences() {
    if (!File.Exists(Application.persistentDataPath + "\\GamePreferences.xml")) {
      return new GamePreferences();
    }
    using (FileStream stream = File.OpenRead(Application.persistentDataPath + "\\GamePreferences.xml")) {
      return (GamePreferences)new XmlSerializer(typeof(GamePreferences)).Deserialize(stream);
    }
  }

  public void SavePreferences() {
    using (FileStream stream = File.Create(Application.persistentDataPath + "\\GamePreferences.xml")) {
      new XmlSerializer(typeof(GamePreferences)).Serialize(stream, this);
    }
  }

  public float GlobalVolume {
    get { return _globalVolume; }
    set { _globalVolume = value; }
  }

  public float FXVolume {
    get { return _fxVolume; }
    set { _fxVolume = value; }
  }

  public float DialogsVolume {
    get { return _dialogsVolume; }
    set { _dialogsVolume = value; }
  }

  public float MusicVolume {
    get { return _musicVolume; }
    set { _musicVolume = value; }
  }

  public GamePreferences.TEXT_SIZE TextSize {
    get { return _textSize; }
    set { _textSize = value; }
  }

  public GamePreferences.GAME_SPEED GameSpeed {
    get { return _gameSpeed; }
    set { _gameSpeed = value; }
  }

  public Color TextColor {
    get { return _textColor; }
    set { _textColor = value; }
  }

  public Color BackgroundColor {
    get { return _backgroundColor; }
    set { _backgroundColor = value; }
  }
}
