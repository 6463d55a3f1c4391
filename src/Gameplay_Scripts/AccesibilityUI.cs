/*
 * Drives an accessibility settings screen that edits the shared GamePreferences held by GameMgr:
 * game speed, text size and a text/background colour pair. OnEnable gets the preferences, turns
 * off the toggles under this object, then turns on the ones that match the stored values and
 * paints the preview. That order matters, because loading before the reset would leave old
 * selections on. UpdateSelectedTextColors writes the toggle state into the preferences in memory
 * and refreshes the preview. SaveAccesibilityPreferences does the same write and then persists it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccesibilityUI : MonoBehaviour
{

    [SerializeField]
    private Color _Black;

    [SerializeField]
    private Color _White;

    [SerializeField]
    private Color _Red;

    [SerializeField]
    private Color _Yellow;

    [SerializeField]
    private Color _BackgroundBlue;

    [SerializeField]
    private Color _TextBlue;

    [SerializeField]
    private Toggle _FastSpeedGameToggle;

    [SerializeField]
    private Toggle _MediumSpeedGameToggle;

    [SerializeField]
    private Toggle _SlowSpeedGameToggle;

    [SerializeField]
    private Toggle _BigTextSizeToggle;

    [SerializeField]
    private Toggle _MediumTextSizeToggle;

    [SerializeField]
    private Toggle _LittleTextSizeToggle;

    [SerializeField]
    private Toggle _ColorBlackWhiteToggle;

    [SerializeField]
    private Toggle _ColorRedWhiteToggle;

    [SerializeField]
    private Toggle _ColorWhiteBlueToggle;

    [SerializeField]
    private Toggle _ColorYellowBlackToggle;

    [SerializeField]
    private Toggle _ColorBlueBlackToggle;

    [SerializeField]
    private Toggle _ColorWhiteBlackToggle;

    [SerializeField]
    private Image _PreviewBackGroundImage;

    [SerializeField]
    private Text _PreviewText;

    /// <summary>
    /// Taken from GameMgr in OnEnable and null before then, so the public methods below need this
    /// component to have been enabled first.
    /// </summary>
    private GamePreferences _gamePrefs;

    // Use this for initialization
	void Awake () {
	}

    void Start()
    {
    }

    // Update is called once per frame
	void Update () {
	}

    void OnEnable()
    {
        _gamePrefs = GameMgr.Instance.GamePrefs;
        ResetUIElements();
        LoadCurrentPreferences();
    }

    /// <summary>
    /// Passes false so toggle changes only update the preferences in memory and the preview,
    /// without persisting them.
    /// </summary>
    public void UpdateSelectedTextColors()
    {
        SaveAccesibilityPreferences(false);
        _PreviewBackGroundImage.color = _gamePrefs.BackgroundColor;
        _PreviewText.color = _gamePrefs.TextColor;
        // The TEXT_SIZE value cast to int is used directly as the font size, so the enum's numeric
        // values must be usable point sizes.
        _PreviewText.fontSize = (int)_gamePrefs.TextSize;
    }

    public void SaveAccesibilityPreferences(bool save = true)
    {
        // Each group is checked in order and later matches overwrite earlier ones, so if Fast and
        // Slow were both on, SLOW would be kept. If no toggle in a group is on, that preference
        // keeps its previous value.
        if (_FastSpeedGameToggle.isOn) // ACELERAR
        {
            _gamePrefs.GameSpeed = GamePreferences.GAME_SPEED.FAST;
        }
        if (_MediumSpeedGameToggle.isOn) // VELOCIDAD NORMAL
        {
            _gamePrefs.GameSpeed = GamePreferences.GAME_SPEED.NORMAL;
        }
        if (_SlowSpeedGameToggle.isOn)   // BAJAR VELOCIDAD DE JUEGO
        {
            _gamePrefs.GameSpeed = GamePreferences.GAME_SPEED.SLOW;
        }
        if (_BigTextSizeToggle.isOn)
        {
            _gamePrefs.TextSize = GamePreferences.TEXT_SIZE.BIG;
        }
        if (_MediumTextSizeToggle.isOn)
        {
            _gamePrefs.TextSize = GamePreferences.TEXT_SIZE.MEDIUM;
        }
        if (_LittleTextSizeToggle.isOn)
        {
            _gamePrefs.TextSize = GamePreferences.TEXT_SIZE.LITTLE;
        }
        // Each colour toggle sets text colour first and background second. The two white-text
        // options differ only in their background.
        if (_ColorBlackWhiteToggle.isOn)
        {
            _gamePrefs.TextColor = _Black;
            _gamePrefs.BackgroundColor = _White;
        }
        if (_ColorRedWhiteToggle.isOn)
        {
            _gamePrefs.TextColor = _Red;
            _gamePrefs.BackgroundColor = _White;
        }
        if (_ColorWhiteBlueToggle.isOn)
        {
            _gamePrefs.TextColor = _White;
            _gamePrefs.BackgroundColor = _BackgroundBlue;
        }
        if (_ColorYellowBlackToggle.isOn)
        {
            _gamePrefs.TextColor = _Yellow;
            _gamePrefs.BackgroundColor = _Black;
        }
        if (_ColorBlueBlackToggle.isOn)
        {
            _gamePrefs.TextColor = _TextBlue;
            _gamePrefs.BackgroundColor = _Black;
        }
        if (_ColorWhiteBlackToggle.isOn)
        {
            _gamePrefs.TextColor = _White;
            _gamePrefs.BackgroundColor = _Black;
        }

        // False is passed by UpdateSelectedTextColors for live preview, and true by default for an
        // explicit save.
        if(save)
        {
            _gamePrefs.SavePreferences();
        }
    }

    private void ResetUIElements()
    {
        // Collects Toggle components in the scene, then clears only those whose GameObject name
        // matches a child of this transform.
        Toggle[] allToggles = UnityEngine.Object.FindObjectsOfType(typeof(Toggle)) as Toggle[];

        for (int i = 0; i < allToggles.Length; i++)
        {
            // make sure that we do not find something in a prefab, but only in the scene hierarchy
            if (transform.FindChild(allToggles[i].gameObject.name) != null)
            {
                allToggles[i].isOn = false;
            }
        }
    }

    private void LoadCurrentPreferences()
    {
        // There is no default case, so a speed value outside these three leaves every speed toggle
        // off. The same holds for text size below.
        switch (_gamePrefs.GameSpeed)
        {
            case GamePreferences.GAME_SPEED.SLOW:
                _SlowSpeedGameToggle.isOn = true;
                break;
            case GamePreferences.GAME_SPEED.NORMAL:
                _MediumSpeedGameToggle.isOn = true;
                break;
            case GamePreferences.GAME_SPEED.FAST:
                _FastSpeedGameToggle.isOn = true;
                break;
        }

        switch(_gamePrefs.TextSize)
        {
            case GamePreferences.TEXT_SIZE.LITTLE:
                _LittleTextSizeToggle.isOn = true;
            break;

            case GamePreferences.TEXT_SIZE.MEDIUM:
                _MediumTextSizeToggle.isOn = true;
            break;

            case GamePreferences.TEXT_SIZE.BIG:
                _BigTextSizeToggle.isOn = true;
            break;
        }

        // Colours are compared exactly against the serialized fields. Black, red, yellow and blue
        // text are matched on text colour alone. White text also needs the background checked,
        // because two pairs share it. A stored colour that matches no field leaves every colour
        // toggle off.
        if (_gamePrefs.TextColor == _Black)
        {
            _ColorBlackWhiteToggle.isOn = true;
        }
        if (_gamePrefs.TextColor == _Red)
        {
            _ColorRedWhiteToggle.isOn = true;
        }
        if(_gamePrefs.TextColor == _Yellow)
        {
            _ColorYellowBlackToggle.isOn = true;
        }
        if (_gamePrefs.TextColor == _TextBlue)
        {
            _ColorBlueBlackToggle.isOn = true;
        }

        if (_gamePrefs.TextColor == _White && _gamePrefs.BackgroundColor == _Black)
        {
            _ColorWhiteBlackToggle.isOn = true;
        }

        if (_gamePrefs.TextColor == _White && _gamePrefs.BackgroundColor == _BackgroundBlue)
        {
            _ColorWhiteBlueToggle.isOn = true;
        }

        // Same preview update as UpdateSelectedTextColors, shown here without writing anything
        // back.
        _PreviewBackGroundImage.color = _gamePrefs.BackgroundColor;
        _PreviewText.color = _gamePrefs.TextColor;
        _PreviewText.fontSize = (int)_gamePrefs.TextSize;
    }
}
