/*
 * Runs an in-game help panel: it animates a text box open, reads texts aloud while highlighting
 * them character by character, then closes the box. The ShowTextBox overloads store a text in one
 * of four buffers and start the opening animation. When the animation ends, Update hands that
 * buffer to ReadText or ReadCompoundText, which fill the labels, start audio with ids from
 * CreateAudioId and reset the reading timers. Update then reveals characters into the overlay
 * label, moves through multi-text lists on a fixed timer, and starts the closing animation. The
 * class also handles step highlighting, hints that rotate by difficulty, and a draggable ticket
 * that snaps back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHelper : MonoBehaviour
{
	private const int HolderSpeed = 24;
	private const int TBSpeed = 24;

	/// <summary>
	/// Awake sets this to the first instance created; any later instance only logs a warning and
	/// leaves it unchanged.
	/// </summary>
	public static UIHelper Instance;

	#region UI 1 HELP SCREEN
	[SerializeField]
	private Image _stepsBackground;
	[SerializeField]
	private GameObject _balloon, _panelFrame, _panelBackground, _ticket, _ticketFb, _mapButtonObj;
	[SerializeField]
	private RectTransform _textBoxRT;
	[SerializeField]
	private Text _backText, _coloredText;
	[SerializeField]
	private List<Text> _stepList;
	[SerializeField]
	private Color _enabledStepColor, _disabledStepColor, _disabledTextColor, _readingTextColor;

	#endregion

	#region READING CONFIG
	
	[SerializeField]
	private float _periodDelay, _commaDelay, _charDelay;

	#endregion

	#region ANIMATION
	[SerializeField]
	
	private float _seekTime;

	[SerializeField]
	
	private Vector2 _hiddenPos, _shownPos;
	#endregion

	/// <summary>
	/// Only AVAILABLE makes AskForHelp do anything. Nothing here assigns _state, so it keeps its
	/// default, AVAILABLE.
	/// </summary>
	public enum STATE { AVAILABLE, NO_SIGNAL, NO_BATTERIES }
	private STATE _state;
	private PlayerController _controller;
	private Mission _currentMission;
	private GameMgr.DIFFICULTY _currentDiff;

	
	/// <summary>
	/// Picks the segment that CreateAudioId appends after the mission prefix.
	/// </summary>
	public enum TEXT_TYPE { INS, STEP, PF, NF, HELP, HINT, END, MG_INS, MG_INTRO, ST,TR };
	private TEXT_TYPE _currentTextType;
	/// <summary>
	/// Pending texts for the opening animation. Update passes the first non-null buffer in
	/// declaration order, and each Read method nulls its own buffer once it has been consumed.
	/// </summary>
	private IntStringKeyPair _singleSimpleTextBuffer;
	private List<IntStringKeyPair> _listSimpleTextBuffer;
	private CompoundText _singleCompoundTextBuffer;
	private List<CompoundText> _listCompoundTextBuffer;
	/// <summary>
	/// The list that Update steps through by _currentTextIndex. The compound list is checked first,
	/// so ReadText(list) clears it.
	/// </summary>
	private List<IntStringKeyPair> _readingTextList;
	private List<CompoundText> _readingCTextList;

	private Vector2 _ticketInitPos;
	
    /// <summary>
    /// Set to 5 seconds in Start: every text stays on screen this long, whatever its length or
    /// audio duration.
    /// </summary>
    private float _readingTime;
	private float _charColorTime;
	#region reading attributes
	
	private float _currentCharColorTime;
	private float _currentReadingTime, _currentBoxAnimTime, _initRTPos;
	private int	_currentTextIndex, _currentStepIndex, _currentHintIndex, _currentKey;
	private string _currentText;
	/// <summary>
	/// _textListLenght is the count that ends a multi-text reading; ReadText(list) updates it only
	/// for lists longer than one.
	/// </summary>
	private int _currentParentKey, _textListLenght, _coloringCharIndex;
	
	private bool _reading, _pendingText, _coloring;

	private bool _showingTextBox, _readSimpleText, _hideTextBox,_ticketPressed;
	#endregion

	private string _currentAudioId;
	private char _charToColor;
	private GamePreferences _gamePrefs;

	private void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
		}
		else {
			Debug.LogWarning("Instace already created!");
		}
	}

	void Start ()
	{
		_readingTime = 5f;
		SetTextsColor();
		_initRTPos = _textBoxRT.transform.position.x;
		// Stored so that the end of a drag returns the ticket to this position.
		_ticketInitPos = _ticket.transform.position;
		// Must be fetched before LoadTextPreferences, which reads it.
		_gamePrefs = GameMgr.Instance.GamePrefs;
		LoadTextPreferences();
		Debug.Log("OFFSET MAX IS: " + _textBoxRT.offsetMax+"OFFSET MIN: "+_textBoxRT.offsetMin);
		Debug.Log("Delta rect isssssssssssssssssssss "+_textBoxRT.sizeDelta);

	}
	
	// Update is called once per frame
	void Update ()
	{
		
		// The branches are exclusive, so reading cannot progress while the box is opening or
		// closing.
		if (_showingTextBox)
		{
			_currentBoxAnimTime += Time.deltaTime;

			// Width grows from 0 to 90% of the screen over _seekTime; Lerp clamps t, so
			// overshooting frames stay at 90%. For example, with _seekTime 0.5, the box is 45% of
			// screen width after 0.25 s.
			_textBoxRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(0, Screen.width * 0.9f, _currentBoxAnimTime / _seekTime));
		
			if (_currentBoxAnimTime >= _seekTime)
			{
				_showingTextBox = false;

				if (_singleSimpleTextBuffer != null)
				{
					ReadText(_singleSimpleTextBuffer,_currentTextType);
				}
				else if (_listSimpleTextBuffer != null)
				{
					ReadText(_listSimpleTextBuffer, _currentTextType);
				}
				else if(_singleCompoundTextBuffer != null)
				{
					ReadCompoundText(_singleCompoundTextBuffer, _currentTextType);
				}
				else
				{
					// Used when none of the other three buffers is set.
					ReadCompoundText(_listCompoundTextBuffer, _currentTextType);
				}
			}
		}
		else if (_hideTextBox)
		{
			_currentBoxAnimTime += Time.deltaTime;

			_textBoxRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(Screen.width*0.9f, 0, _currentBoxAnimTime / _seekTime));

	
			if (_currentBoxAnimTime >= _seekTime)
			{
				_hideTextBox = false;
				// Hides the parent only after the shrink has reached zero width.
				_textBoxRT.parent.gameObject.SetActive(false);
			}
		}
		else if (_reading)
		{
			if (_coloring)
			{
				_currentCharColorTime += Time.deltaTime;

				// The wait before the next character depends on the character just appended, so a
				// pause of _commaDelay follows a ',' and a pause of _periodDelay follows a '.'.
				if (_currentCharColorTime >= _charColorTime)
				{
					_coloringCharIndex++;
					_currentCharColorTime = 0;

					// Index 0 was already appended by the Read method, so coloring stops once the
					// index reaches the text length.
					if (_coloringCharIndex == _backText.text.Length)
					{
						_coloring = false;

					}
					else
					{
						_charToColor = _backText.text[_coloringCharIndex];
						
						switch (_charToColor)
						{
							case ',':
								_charColorTime = _commaDelay;
								break;
							case '.':
								_charColorTime = _periodDelay;
								break;
							default:
								_charColorTime = _charDelay;
								break;
						}

						_coloredText.text += _charToColor;
					}
				}
			}

			// This timer runs alongside coloring, so a text whose summed delays exceed
			// _readingTime moves on before it is fully colored.
			_currentReadingTime += Time.deltaTime;
			if (_currentReadingTime >= _readingTime)
			{
				
				// _pendingText is set only for lists with more than one item.
				if (_pendingText)
				{
					_currentTextIndex++;
					
					Debug.Log("Text index: " + _currentTextIndex);
					

					// For a list of 3, item 0 shows at once, item 1 at 5 s and item 2 at 10 s; at
					// 15 s the index equals 3 and the box closes.
					if (_currentTextIndex == _textListLenght)
					{

						_pendingText = _reading = false;
						HideTextBox();
						_backText.gameObject.SetActive(false);
						_coloredText.gameObject.SetActive(false);
						if (AudioController.IsPlaying(_currentAudioId))
						{
							AudioController.Stop(_currentAudioId);
						}
					}
					else
					{
						if (_readingCTextList != null)
						{
							
							ReadCompoundText(_readingCTextList[_currentTextIndex], _currentTextType);
						}
						else
						{
							ReadText(_readingTextList[_currentTextIndex], _currentTextType);
						}
					}
				}
				else
				{
					
					_reading = false;
					_backText.gameObject.SetActive(false);

					HideTextBox();
					
					if (AudioController.IsPlaying(_currentAudioId))
					{
						AudioController.Stop(_currentAudioId);
					}
				}
			}
		}
	}
	
	public void AskForHelp()
	{
        int index = -1;
		
		switch (_state)
		{
			case STATE.NO_BATTERIES:

				break;

			case STATE.NO_SIGNAL:

				break;

			case STATE.AVAILABLE:

				_currentMission = GameMgr.Instance.CurrentMissionObjective;
				
				// The hint index is reset when the difficulty changes, so it starts at the first
				// hint of the new difficulty's list.
				if (_currentDiff != GameMgr.Instance.Difficulty)
				{
					_currentDiff = GameMgr.Instance.Difficulty;
					_currentHintIndex = 0;
				}

				switch (_currentMission.Type)
				{
					case GameMgr.MISSION_TYPE.EXPLORATION:
						
						Debug.Log("Total count: " + _currentMission.Hints.Count);
						
						for (var i = 0; i < _currentMission.Hints.Count; i++)
						{
							Debug.Log("hint diff de [" + i + "]: "+_currentMission.Hints[i].Dif);
						}
						
						var hintList = _currentMission.Hints.FindAll((h) => h.Dif == _currentDiff);
						Debug.Log("Hints count " + hintList.Count);
						if (hintList.Count == 0)
						{
							break;
						}

						ReadText(hintList[_currentHintIndex].KeyPair, TEXT_TYPE.HINT);

						// Rotates through the hints: with 3 hints, successive calls read 0, 1, 2,
						// 0.
						_currentHintIndex = (_currentHintIndex + 1) % (hintList.Count);
						
						break;
					case GameMgr.MISSION_TYPE.LOGIC:
						
						if (_currentMission.PlayingMinigame)
						{
							// During a minigame all steps are read in sequence; otherwise one step
							// is picked at random.
							ReadCompoundText(_currentMission.Steps, TEXT_TYPE.MG_INS);
						}
						else
						{
							index = Random.Range(0, _currentMission.Steps.Count);
							ReadCompoundText(_currentMission.Steps[index], TEXT_TYPE.STEP);
						}
						
						break;
					case GameMgr.MISSION_TYPE.MOBILITY:
						// Reads the step that NextStep has advanced to.
						ReadCompoundText(_currentMission.Steps[_currentStepIndex], TEXT_TYPE.STEP);

						break;
				}

				break;
		}
	}

	public void ReadText(IntStringKeyPair text, TEXT_TYPE type)
	{
	
		
		Debug.Log("reading. . .  " + text.Value);
		_currentMission = GameMgr.Instance.CurrentMissionObjective;
	
		// These must be set before CreateAudioId, which builds the id from them.
		_currentKey = text.Key;
		_currentText = text.Value;
		_currentTextType = type;

		
		_backText.text = text.Value;
		_backText.gameObject.SetActive(true);
		_balloon.SetActive(true);
		
		_reading = true;
		_coloring = true;
		_currentReadingTime = 0;
		_currentCharColorTime = 0;
		_coloringCharIndex = 0;
		_charColorTime = _charDelay;

		_coloredText.text = string.Empty;
		// Shows the first character at once; an empty Value makes this index throw.
		_coloredText.text += _backText.text[_coloringCharIndex];
		_coloredText.gameObject.SetActive(true);

		// Stops the previous clip so that two texts never play over each other.
		if (AudioController.IsPlaying(_currentAudioId))
		{
			AudioController.Stop(_currentAudioId);
		}

		_currentAudioId = CreateAudioId(type);

		
		AudioController.Play(_currentAudioId);

		_singleSimpleTextBuffer = null;
	}

	public void ReadText(List<IntStringKeyPair> textList, TEXT_TYPE type)
	{
		
		_currentTextIndex = 0;
		_readingTextList = textList;
		_readingCTextList = null;

		if (textList.Count > 1)
		{
			_textListLenght = textList.Count;
			_pendingText = true;
		}
		
		// An empty list throws here. A one-item list reads like a single text.
		ReadText(textList[0], type);
		_listSimpleTextBuffer = null;
	}
	
	public void ReadCompoundText(List<CompoundText> cTextList, TEXT_TYPE type)
	{
		
		_currentTextIndex = 0;
		_readingCTextList = cTextList;
		// Unlike ReadText(list), this sets the length even for a single-item list.
		_textListLenght = cTextList.Count;
		if (cTextList.Count > 1)
		{
			_pendingText = true;
		}

		ReadCompoundText(cTextList[0],type);
		_listCompoundTextBuffer = null;
	}

	/// <summary>
	/// Builds the displayed string by joining the parts and substituting placeholders, and queues
	/// each part's clip back to back.
	/// </summary>
	public void ReadCompoundText(CompoundText cText, TEXT_TYPE type)
	{
		var audioString = string.Empty;
		string currAudioId;
		AudioObject auObject = null;
		float currDelay = 0f;
		
		Debug.Log("reading c text. . .  " + cText.Key);
		if (AudioController.IsPlaying(_currentAudioId))
		{
			AudioController.Stop(_currentAudioId);
		}

		for (var i = 0; i < cText.TextList.Count; i++)
		{
			
			Debug.Log("TExt value ->>>> " + cText.TextList[i].Value);
	
			// Only the first matching placeholder per part is replaced, so a part holding both
			// [OBJECT] and [LOCATION] keeps [LOCATION] literally.
			if (cText.TextList[i].Value.Contains("[OBJECT]") || cText.TextList[i].Value.Contains("[OBJECT]."))
			{
				Debug.Log("Sustituimos [OBJECT] por " + _currentMission.ObjectText.Value);
				audioString += cText.TextList[i].Value.Replace("[OBJECT]", _currentMission.ObjectText.Value);
				
			}
			else if (cText.TextList[i].Value.Contains("[LOCATION]") || cText.TextList[i].Value.Contains("[LOCATION]."))
			{
				Debug.Log("Sustituimos [LOCATION] por " + _currentMission.Location.Value);
				audioString += cText.TextList[i].Value.Replace("[LOCATION]", _currentMission.Location.Value);
				
			}
			else if (cText.TextList[i].Value.Contains("[TARGET_STATION]") || cText.TextList[i].Value.Contains("[TARGET_STATION]."))
			{
				Debug.Log("Sustituimos [TARGET_STATION] por " + GameMgr.Instance.CurrentStation.Name);
				audioString += cText.TextList[i].Value.Replace("[TARGET_STATION]", GameMgr.Instance.TargetStation.Name);
			
			}
			else
			{
				audioString += cText.TextList[i].Value;
			}
			
			// These are set per part so that CreateAudioId makes that part's id; after the loop
			// they, and _currentAudioId, hold the last part's values.
			_currentParentKey = cText.Key;
			_currentKey = cText.TextList[i].Key;
			_currentText = cText.TextList[i].Value;
			
			currAudioId = CreateAudioId(type);
			_currentAudioId = currAudioId;

			//Schedule audios
			if (i == 0)
			{
				// The first clip plays immediately, and its length becomes the start offset of the
				// next clip.
				auObject = AudioController.Play(currAudioId);
				currDelay = auObject.clipLength;
			}
			else
			{
				// The offset accumulates: for parts of 2 s, 3 s and 1 s, the clips start at
				// dspTime, dspTime+2 and dspTime+5.
				auObject = AudioController.PlayScheduled(currAudioId,AudioSettings.dspTime + currDelay,Vector3.zero);
				currDelay += auObject.clipLength;
			}
			
			Debug.Log("delay time for " + i + " is " + currDelay);
		}
		Debug.Log("Full text is: " + audioString);
		_currentMission = GameMgr.Instance.CurrentMissionObjective;

		_reading = true;
		_coloring = true;
		_currentReadingTime = 0;
		_currentCharColorTime = 0;
		_coloringCharIndex = 0;
		_charColorTime = _charDelay;

		// The joined text is shown only after every clip has been queued; an empty result throws
		// at the first-character index.
		_backText.text = audioString;
		_backText.gameObject.SetActive(true);
		
		_coloredText.text = string.Empty;
		_coloredText.text += _backText.text[_coloringCharIndex];
		_coloredText.gameObject.SetActive(true);
		
		_balloon.SetActive(true);

		_singleCompoundTextBuffer = null;
	}

	/// <summary>
	/// Writes one compound text per step label and dims every step but the first. A list longer
	/// than _stepList would index past it.
	/// </summary>
	public void SetSteps (List<CompoundText> cTextList)
	{
		#region Text config
		for (var i = 0; i < _stepList.Count; i++)
		{
			_stepList[i].fontSize = (int)_gamePrefs.TextSize;
			_stepList[i].text = string.Empty;
		}

		_stepsBackground.color = _gamePrefs.BackgroundColor;

		
		#endregion
		_currentMission = GameMgr.Instance.CurrentMissionObjective;
		for (var i = 0; i < cTextList.Count; i++)
		{
			for (var j = 0; j < cTextList[i].TextList.Count; j++)
			{
				if (cTextList[i].TextList[j].Value.Contains("[OBJECT]") || cTextList[i].TextList[j].Value.Contains("[OBJECT]."))
				{
					_stepList[i].text += cTextList[i].TextList[j].Value.Replace("[OBJECT]", _currentMission.ObjectText.Value);
				}
				else if (cTextList[i].TextList[j].Value.Contains("[LOCATION]") || cTextList[i].TextList[j].Value.Contains("[LOCATION]."))
				{
					_stepList[i].text += cTextList[i].TextList[j].Value.Replace("[LOCATION]", _currentMission.Location.Value);
				}
				else if (cTextList[i].TextList[j].Value.Contains("[TARGET_STATION]") || cTextList[i].TextList[j].Value.Contains("[TARGET_STATION]."))
				{
					_stepList[i].text += cTextList[i].TextList[j].Value.Replace("[TARGET_STATION]", GameMgr.Instance.TargetStation.Name);
				}
				else
				{
					_stepList[i].text += cTextList[i].TextList[j].Value;
				}
				
			}
			
			_stepList[i].gameObject.SetActive(true);

			_stepList[i].color = (i == 0) ? _enabledStepColor : _disabledStepColor;
		}
		
		// Hides step labels with no matching compound text.
		for (var i = cTextList.Count; i < _stepList.Count; i++)
		{
			_stepList[i].gameObject.SetActive(false);
		}

		// New steps restart both step progress and hint rotation.
		_currentStepIndex = 0;
		_currentHintIndex = 0;
	}

	/// <summary>
	/// Moves the highlight to the following label; calling it on the last step indexes past
	/// _stepList.
	/// </summary>
	public void NextStep()
	{
		_stepList[_currentStepIndex].color = _disabledStepColor;
		_currentStepIndex++;
		_stepList[_currentStepIndex].color = _enabledStepColor;
	}

	public void PlayStep(int index)
	{
		// Uses _currentMission as cached by earlier calls.
		ReadCompoundText(_currentMission.Steps[index], TEXT_TYPE.STEP);
	}

	public void SetTextsColor()
	{
		// _backText shows the whole text dimmed, and _coloredText draws over it the part already
		// read.
		_backText.color = _disabledTextColor;
		_coloredText.color = _readingTextColor;
	}

	public void EnableTicketFeedback()
	{
		// The scale is reset first so that a repeated call does not start the additive pulse from
		// an already enlarged size.
		_ticketFb.transform.localScale = Vector3.one;

		_ticket.GetComponent<Button>().interactable = true;
		_ticketFb.SetActive(true);
		iTween.ScaleAdd(_ticketFb, iTween.Hash("amount", new Vector3(0.2f, 0.2f, 0f),
										"easeType", iTween.EaseType.easeInOutCirc, "looptype", iTween.LoopType.pingPong));			
	}

	public void DisableTicketFeedback()
	{
		// The pulse is stopped before the feedback object is hidden.
		iTween.Stop(_ticketFb);
		_ticketFb.SetActive(false);
		_ticket.GetComponent<Button>().interactable = false;
	}

	public GameObject Ticket
	{
		get { return _ticket;}
		private set { _ticket = value;}
	}

	public bool TicketPressed
	{
		get { return _ticketPressed;}
		set { _ticketPressed = value;}
	}

	public Vector2 TicketInitPos
	{
		get { return _ticketInitPos;}
		set { _ticketInitPos = value;}
	}

	public void ShowUI(bool show)
	{
		_balloon.SetActive(show);
		_textBoxRT.parent.gameObject.SetActive(show);
		_mapButtonObj.SetActive(show);
		_ticket.SetActive(show);
		_panelFrame.SetActive(show);
		_panelBackground.SetActive(show);
	}


	//Id de audios: ej. exp_01_ins_00_01 ó exp_02_pf_01
	private string CreateAudioId(TEXT_TYPE type)
	{
		var audioId = string.Empty;
        _currentMission = GameMgr.Instance.CurrentMissionObjective;

		switch (_currentMission.Type)
		{
			case GameMgr.MISSION_TYPE.EXPLORATION:
				audioId = "exp_" + _currentMission.Id.ToString("00") + "_";
				break;
			case GameMgr.MISSION_TYPE.LOGIC:
				audioId = "log_" + _currentMission.Id.ToString("00") + "_";
				break;
			case GameMgr.MISSION_TYPE.MOBILITY:
				audioId = "mob_" + _currentMission.Id.ToString("00") + "_";
				break;
		}

		switch (type)
		{
			case TEXT_TYPE.INS: 
				// CompareTo returns 0 only when the whole text equals the placeholder, not when it
				// merely contains it.
				if (_currentText.CompareTo("[OBJECT]") == 0)
				{
					audioId = "MObj__" + _currentMission.ObjectText.Key;
				}
				else if (_currentText.CompareTo("[LOCATION]") == 0)
				{
					audioId = "location_" + _currentMission.Location.Key;
				}
				else
				{
					audioId += "ins_" + _currentParentKey.ToString("00") + "_" +
					           _currentKey.ToString("00");
				}
				
				break;
			
			case TEXT_TYPE.STEP:
				audioId += "step_" + _currentParentKey.ToString("00") + "_" +
				           _currentKey.ToString("00");

				break;
			
			case TEXT_TYPE.PF:
				audioId += "pf_" + _currentKey.ToString("00");
				break;
			
			case TEXT_TYPE.NF:
				audioId += "nf_" + _currentKey.ToString("00");
				
				break;
			
			case TEXT_TYPE.HELP:
				
				audioId += "help_" + _currentKey.ToString("00");

				break;
			
			case TEXT_TYPE.HINT:
				
				if (_currentText.CompareTo("[OBJECT]") == 0)
				{
					audioId = "MObj__" + _currentMission.ObjectText.Key;
				}
				else if (_currentText.CompareTo("[LOCATION]") == 0)
				{
					audioId = "location_" + _currentMission.Location.Key;
				}else
				{
					audioId += "hint_" + _currentKey.ToString("00");
				}
				
				break;
			
			case TEXT_TYPE.END:
				audioId += "end_" + _currentKey.ToString("00");
				break;
			case TEXT_TYPE.MG_INS:
				audioId += "mg_ins_" + _currentKey.ToString("00");
				break;
			case TEXT_TYPE.MG_INTRO:
				audioId += "mg_intro_" + _currentKey.ToString("00");
				break;
			case TEXT_TYPE.ST :
				
						
				if (_currentText.CompareTo("[OBJECT]") == 0)
				{
					audioId = "MObj__" + _currentMission.ObjectText.Key;
				}
				else if (_currentText.CompareTo("[LOCATION]") == 0)
				{
					audioId = "location_" + _currentMission.Location.Key;
				}
				else if (_currentText.Contains("[TARGET_STATION]") || _currentText.Contains("[TARGET_STATION]."))
				{
					audioId = "st_" + GameMgr.Instance.TargetStation.Id.ToString("00");
				}
				else
				{
					audioId = "st_" + _currentKey.ToString("000");
				}
				
				break;
				
				
		}
        
		
		Debug.Log("id created: " + audioId);
		
		return audioId;
	}

	#region players config

	public void LoadTextPreferences()
	{
		Debug.Log("Loading preferences...\nBG color:" + _gamePrefs.BackgroundColor + "\nText color: "
		          + _gamePrefs.TextColor + "\nText size: " + (int) _gamePrefs.TextSize);
		
		_stepsBackground.color = _gamePrefs.BackgroundColor;
		// Overwrites the serialized enabled colour with the player's text colour, so steps
		// highlighted later use the preference.
		_enabledStepColor = _gamePrefs.TextColor;
		
		for (var i = 0; i < _stepList.Count; i++)
		{
			_stepList[i].fontSize = (int)_gamePrefs.TextSize;
			// The highlight is kept on the current step while preferences are reapplied.
			_stepList[i].color = (i == _currentStepIndex) ? _enabledStepColor : _disabledStepColor;
		}
		
		_textBoxRT.GetComponent<Image>().color = _gamePrefs.BackgroundColor;
		_coloredText.color = _gamePrefs.TextColor;
		
		// Both labels get the same size so that the overlay's characters line up with the dimmed
		// text beneath.
		_coloredText.fontSize = _backText.fontSize = (int)_gamePrefs.TextSize;

	}

	#endregion
	
	#region textBox animation methods
	/// <summary>
	/// Only buffers the text and starts the opening animation; Update begins reading once _seekTime
	/// has elapsed.
	/// </summary>
	public void ShowTextBox(IntStringKeyPair text, TEXT_TYPE type)
	{
		_showingTextBox = true;

		_currentBoxAnimTime = 0f;

		_textBoxRT.parent.gameObject.SetActive(true);

		_readSimpleText = true;
		
		_singleSimpleTextBuffer = text;
		_currentTextType = type;
		
		
		
	}

	public void ShowTextBox(List<IntStringKeyPair> textList, TEXT_TYPE type)
	{
		_showingTextBox = true;
		_currentBoxAnimTime = 0f;

		_textBoxRT.parent.gameObject.SetActive(true);

		_listSimpleTextBuffer = textList;
		_currentTextType = type;


		
	}

	public void ShowTextBox(CompoundText cText, TEXT_TYPE type )
	{
		_showingTextBox = true;

		_currentBoxAnimTime = 0f;

		_textBoxRT.parent.gameObject.SetActive(true);

		_singleCompoundTextBuffer = cText;
		_currentTextType = type;
	
		
	}

	public void ShowTextBox(List<CompoundText> cTextList, TEXT_TYPE type)
	{
		_showingTextBox = true;
		_currentBoxAnimTime = 0f;

		_textBoxRT.parent.gameObject.SetActive(true);

		_listCompoundTextBuffer = cTextList;
		 _currentTextType = type;
	}

	private void HideTextBox()
	{
		// The timer reset restarts the shrink from full width, and the hide branch runs only when
		// the box is not opening.
		_hideTextBox = true;
		_currentBoxAnimTime = 0f;
	}
	
	#endregion


	#region simple gestures


	public void OnTap(TapGesture tap)
	{
		// Marks the ticket pressed only when the ticket itself was tapped; OnDrag needs this flag.
		if (tap.Selection == null || tap.Selection.gameObject != _ticket)
		{
			if (tap.Selection == null)
			{
				Debug.Log("Selection was null!");
			}
			else
			{
				Debug.Log("Selection wasn't tiket!");
			}
			return;
		}
		
		_ticketPressed = true;

	}

	public void OnDrag(DragGesture gesture){
		Debug.Log("_-___--__-_DRAG !!");
		
		// A drag is ignored unless a tap on the ticket came first.
		if (!_ticketPressed || gesture.Selection == null || gesture.Selection.gameObject != _ticket)
		{
			if (gesture.Selection == null)
			{
				Debug.Log("Selection was null!");
			}
			else
			{
				Debug.Log("Selection wasn't tiket!");
			}
			return;
		}
		
		switch (gesture.State) {
			case GestureRecognitionState.Started:
				break;
			case GestureRecognitionState.InProgress:
				
				
				// Follows the finger by adding each frame's movement delta.
				_ticket.transform.position =  new Vector2( _ticket.transform.position.x + gesture.DeltaMove.x, _ticket.transform.position.y + gesture.DeltaMove.y);

				break;
			case GestureRecognitionState.Ended:

				// Returns the ticket to its start position and clears the flag, so the next drag
				// needs a new tap.
				_ticket.transform.position =  _ticketInitPos;
				_ticketPressed = false;
				
				break;
						
		}

	}
	#endregion
}
