/*
 * Mirrors the four volume settings of GameMgr's preferences in sliders. Each enable copies the
 * stored values into the sliders, and saving copies the slider values back before persisting them.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsUI : MonoBehaviour {
	[SerializeField]
	private Slider _GlobalSlider;
	[SerializeField]
	private Slider _FXSlider;
	[SerializeField]
	private Slider _DialogsSlider;
	[SerializeField]
	private Slider _MusicSlider;

	private GamePreferences _gamePrefs;

	// Use this for initialization
	void Awake () 
	{
	
	}
	
	void Start () 
	{
	
	}

	void OnEnable()
	{
		_gamePrefs = GameMgr.Instance.GamePrefs;
		LoadCurrentPreferences();
	}

	void Update () 
	{
	
	}


	/// <summary>
	/// Saves the current preferences.
	/// </summary>
	public void SaveCurrentPreferences()
	{
		// Covers a save called before OnEnable has run, while the cached preferences are still
		// unset.
		if (_gamePrefs == null) 
		{
			_gamePrefs = GameMgr.Instance.GamePrefs;
		}

		_gamePrefs.GlobalVolume = _GlobalSlider.value;
		_gamePrefs.FXVolume = _FXSlider.value;
		_gamePrefs.DialogsVolume = _DialogsSlider.value;
		_gamePrefs.MusicVolume = _MusicSlider.value;

		_gamePrefs.SavePreferences();
	}

	public void LoadMainMenu()
	{
		// The scene is loaded by build index, so the main menu must stay at index 1.
		Application.LoadLevel (1);
	}

	private void LoadCurrentPreferences()
	{
		_GlobalSlider.value = _gamePrefs.GlobalVolume;
		_FXSlider.value = _gamePrefs.FXVolume;
		_DialogsSlider.value = _gamePrefs.DialogsVolume;
		_MusicSlider.value = _gamePrefs.MusicVolume;
	}
}
