/*
 * Runs a branching conversation between the player and scene characters. SetUp swaps the player
 * camera and UI for a dialogue camera and starts "Talk" animations, and after _startingTime Update
 * opens the panel at sentence 0. Sentences in the Dialogue's Setences list are linked by
 * ChildIndex and FatherIndex. Next, Previous and Choice move _index along those links and call
 * ShowSentence, which refreshes the text, the buttons and the camera framing. Finish stops the
 * animations, and after _leavingTime Update restores the player view and calls Lock(false) on the
 * player controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class Option
{
    [SerializeField]
    private int _childIndex;
    /// <summary>
    /// Index into the current dialogue's Setences list that Choice jumps to when this option is
    /// picked.
    /// </summary>
    public int ChildIndex
    {
        get { return _childIndex; }
        set { _childIndex = value; }
    }

    [SerializeField]
    private string _text;
    public string Text
    {
        get { return _text; }
        set { _text = value; }
    }
}

public class DialogueMgr : MonoBehaviour 
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves in Awake.
    /// </summary>
    public static DialogueMgr Instance;

    [SerializeField]
    private GameObject _dialogRoot;
    [SerializeField]
    private GameObject _dialogText;
    [SerializeField]
    private GameObject _dialogOption1;
    [SerializeField]
    private GameObject _dialogOption2;
    [SerializeField]
    private GameObject _dialogOption3;
    [SerializeField]
    private GameObject _nextButton;
    [SerializeField]
    private GameObject _previousButton;
    [SerializeField]
    private GameObject _finishButton;
    [SerializeField]
    private GameObject _camera;

    /// <summary>
    /// Multipliers of the horizontal vector between the two speakers, used in ShowTalkingPerson to
    /// place the camera forward of and beside the speaker.
    /// </summary>
    [SerializeField]
    private float _fwdPercent;
    [SerializeField]
    private float _rightPercent;
    [SerializeField]
    private float _camHeight;
    [SerializeField]
    private Vector3 _lookAtOffset;

    [SerializeField]
    private List<Dialogue> _dialogueList;

    /// <summary>
    /// Delays in seconds, counted by _currentTime in Update: the first before the panel opens after
    /// SetUp, the second before it closes after Finish.
    /// </summary>
    [SerializeField]
    private float _startingTime;
    [SerializeField]
    private float _leavingTime;

    private SecurityMan _securityMan;

    private int _index;
    private float _leftRightDir;
    private GameObject _playerCam;
    private GameObject _playerUI;
    private PlayerController _playerC;
    private Dialogue _currentDialogue;

    private bool _startingDialogue;
    private bool _leavingDialogue;
    private float _currentTime;

    private GamePreferences _gamePref;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // The early return keeps a duplicate from reaching DontDestroyOnLoad.
            Destroy(gameObject);
            return;
        }
        if (Instance == null)
        {
            Instance = this;
        }
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        _playerCam = GameObject.FindGameObjectWithTag("GameCamera");
        _gamePref = GameMgr.Instance.GamePrefs;
    }

    private void Update()
    {
        // Outside the two timed phases the manager does no per-frame work.
        if (!_leavingDialogue && !_startingDialogue)
            return;

        _currentTime += Time.deltaTime;

        if (_startingDialogue)
        {
            if (_currentTime > _startingTime)
            {
                _startingDialogue = false;
                EnableDialogueUI();
                // EnableDialogueUI resets _index to 0 first, so each conversation opens at its
                // first sentence.
                ShowSentence();
            }
        }
        else
        {
            if (_currentTime > _leavingTime)
            {
                _leavingDialogue = false;
                DisableDialogueUI();

                if (_securityMan != null)
                {
                    _securityMan.ResetHead();
                    _securityMan.Move();
                }
            }
        }
    }

    public void SetUp(int dialogueId)
    {
        Animator talkingP = null;
        _playerCam.SetActive(false);
        _playerUI = GameObject.FindGameObjectWithTag("GameUI");
        _playerUI.SetActive(false);

        // dialogueId must be a valid index into _dialogueList.
        _currentDialogue = _dialogueList[dialogueId];
        _securityMan = null;
        if (_playerC == null)
        {
            _playerC = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        }

        if (_currentDialogue.People.Count == 1)
        {
            // With a single character, the player is moved 3 units in front of them so the camera
            // code has two positions to frame.
            _playerC.transform.position = _currentDialogue.People[0].transform.position + _currentDialogue.People[0].transform.forward * 3.0f;
        }

        if (!_currentDialogue.People.Contains(_playerC.gameObject))
        {
            // The player is added to the dialogue's own People list, so the Contains check stops
            // it being added again when the same dialogue is reused. With one character, the
            // player becomes People[1].
            _currentDialogue.People.Add(_playerC.gameObject);
        }

        foreach (GameObject person in _currentDialogue.People)
        {
            if (person != _playerC.gameObject)
            {
                talkingP = person.GetComponent<Animator>();
                if (talkingP != null)
                {
                    talkingP.SetBool("Talk", true);
                }

                if (person.GetComponent<SecurityMan>() != null)
                {
                    // If several participants have a SecurityMan, the last one in the list is
                    // kept.
                    _securityMan = person.GetComponent<SecurityMan>();
                }
            }
        }

        _camera.SetActive(true);
        ShowTalkingPerson();

        _startingDialogue = true;
        _currentTime = 0.0f;
    }

    public void Next()
    {
        // Records where Next came from, so Previous retraces the path actually taken even when
        // several sentences share a child. Example: at 2 with ChildIndex 5,
        // Setences[5].FatherIndex becomes 2 and _index becomes 5.
        _currentDialogue.Setences[_currentDialogue.Setences[_index].ChildIndex].FatherIndex = _index;
        _index = _currentDialogue.Setences[_index].ChildIndex;
        ShowSentence();
    }

    public void Previous()
    {
        // CheckButtonState can only turn the finish button on, so leaving an end sentence has to
        // hide it here.
        _finishButton.SetActive(false);
		_index = _currentDialogue.Setences[_index].FatherIndex;
        ShowSentence();
    }

    /// <summary>
    /// The panel stays visible here. Update hides it once _leavingTime has passed.
    /// </summary>
    public void Finish()
    {
        Animator talkingP = null;
        NavMeshAgent agent = null;
        foreach (GameObject person in _currentDialogue.People)
        {
            if (person != _playerC.gameObject)
            {
                talkingP = person.GetComponent<Animator>();
                if (talkingP != null)
                {
                    talkingP.SetBool("Talk", false);
                }

                agent = person.GetComponent<NavMeshAgent>();
                if (agent != null)
                {
                    agent.Resume();
                }
            }
        }

        _leavingDialogue = true;
        _currentTime = 0.0f;
    }

    private void EnableDialogueUI()
    {
        _index = 0;
        _dialogRoot.SetActive(true);
        _dialogText.SetActive(true);
        _dialogOption1.SetActive(true);
        _dialogOption2.SetActive(true);
        _dialogOption3.SetActive(true);
        _nextButton.SetActive(true);
        _previousButton.SetActive(true);
        // The finish button stays hidden until CheckButtonState reaches an end sentence of Type 0.
        _finishButton.SetActive(false);
    }

    private void DisableDialogueUI()
    {
        _index = 0;
        _dialogRoot.SetActive(false);
        _dialogText.SetActive(false);
        _dialogOption1.SetActive(false);
        _dialogOption2.SetActive(false);
        _dialogOption3.SetActive(false);
        _nextButton.SetActive(false);
        _previousButton.SetActive(false);
        _camera.SetActive(false);
        _playerCam.SetActive(true);
        _playerUI.SetActive(true);

        if (_playerC == null)
        {
            _playerC = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        }
        _playerC.Lock(false);
    }

    public void Choice(int selection)
    {
        // Unlike Next, this leaves the target sentence's FatherIndex unchanged.
        _index = _currentDialogue.Setences[_index].Options[selection].ChildIndex;
        ShowSentence();
    }

    private void ClearSentence()
    {
        // Blanks the text and all three option labels so options from an earlier choice sentence
        // don't linger.
        _dialogText.GetComponent<Text>().text = " ";
        _dialogOption1.GetComponent<Text>().text = " ";
        _dialogOption2.GetComponent<Text>().text = " ";
        _dialogOption3.GetComponent<Text>().text = " ";
    }

    private void ShowSentence()
    {
        ClearSentence();
        CheckButtonState();
        ShowTalkingPerson();
        // The sentence text uses the preference colour, while the options are always black.
        SetupText(_dialogText.GetComponent<Text>(), _currentDialogue.Setences[_index].Text, (int)_gamePref.TextSize, _gamePref.TextColor);

        // Type 1 is a choice sentence and reads Options[0] to Options[2], so it needs at least
        // three options. Other types leave the labels blank.
        if (_currentDialogue.Setences[_index].Type == 1)
        {
            SetupText(_dialogOption1.GetComponent<Text>(), _currentDialogue.Setences[_index].Options[0].Text, (int)_gamePref.TextSize, Color.black);
            SetupText(_dialogOption2.GetComponent<Text>(), _currentDialogue.Setences[_index].Options[1].Text, (int)_gamePref.TextSize, Color.black);
            SetupText(_dialogOption3.GetComponent<Text>(), _currentDialogue.Setences[_index].Options[2].Text, (int)_gamePref.TextSize, Color.black);
        }
    }

    private void SetupText(Text cmpText, string text, int size, Color color)
    {
        cmpText.fontSize = size;
        cmpText.color = color;
        cmpText.text = text;
    }

    private void CheckButtonState()
    {
        // A negative FatherIndex or Type 2 disables Previous. A negative ChildIndex disables Next
        // and, for Type 0, shows Finish. Any other sentence allows both directions.
        if (_currentDialogue.Setences[_index].FatherIndex < 0 || _currentDialogue.Setences[_index].Type == 2)
        {
            _previousButton.GetComponent<Button>().interactable = false;
            _nextButton.GetComponent<Button>().interactable = true;
        }
        else if (_currentDialogue.Setences[_index].ChildIndex < 0)
        {
            _previousButton.GetComponent<Button>().interactable = true;
            _nextButton.GetComponent<Button>().interactable = false;
            if (_currentDialogue.Setences[_index].Type == 0)
            {
                _finishButton.SetActive(true);
            }
        }
        else //regular sentence
        {
            _previousButton.GetComponent<Button>().interactable = true;
            _nextButton.GetComponent<Button>().interactable = true;
        }

        // Choice sentences advance only through the option buttons, so Next is hidden whatever the
        // checks above set.
        if (_currentDialogue.Setences[_index].Type == 1)
        {
            _nextButton.SetActive(false);
        }
        else
        {
            _nextButton.SetActive(true);
        }
    }

    private void ShowTalkingPerson()
    {
        Vector3 jVector = Vector3.zero;
        Vector3 camPos = Vector3.zero;
        
        // Speaker 0 uses +1 and any other value uses -1, so the sideways offset moves to the other
        // side when the speaker changes.
        _leftRightDir = _currentDialogue.Setences[_index].TalkingPerson == 0 ? 1 : -1;
        if (_currentDialogue.Setences[_index].TalkingPerson == 1)
        {
            // jVector is the flat vector from the speaker to the other person. The camera starts
            // at the speaker, moves along it by _fwdPercent, rises by _camHeight and shifts
            // sideways by the perpendicular Cross(up, -jVector). Example: People[1] at (0,0,0),
            // People[0] at (4,0,0), fwd 0.25, right 0.5, height 2 gives jVector (4,0,0), cross
            // (0,0,4), dir -1 and camPos (1,2,-2).
            jVector = new Vector3(_currentDialogue.People[0].transform.position.x - _currentDialogue.People[1].transform.position.x, 0.0f,
                _currentDialogue.People[0].transform.position.z - _currentDialogue.People[1].transform.position.z);
            camPos = Vector3.up * _camHeight + _currentDialogue.People[1].transform.position + jVector * _fwdPercent +
                     Vector3.Cross(Vector3.up, -jVector) * _rightPercent * _leftRightDir;
        }
        else
        {
            // Mirror case for speaker 0, also reached by any TalkingPerson value other than 1.
            // Only People[0] and People[1] are used.
            jVector = new Vector3(_currentDialogue.People[1].transform.position.x - _currentDialogue.People[0].transform.position.x, 0.0f,
                _currentDialogue.People[1].transform.position.z - _currentDialogue.People[0].transform.position.z);
            camPos = Vector3.up * _camHeight + _currentDialogue.People[0].transform.position + jVector * _fwdPercent +
                     Vector3.Cross(Vector3.up, -jVector)*_rightPercent*_leftRightDir;
        }

        Debug.Log("JVector:::::: " + jVector);
        Debug.Log("CAMPOS:::::: " + camPos);
        Debug.Log("CROSSS::::: " + ( Vector3.Cross(Vector3.up, -jVector)*_rightPercent));

        _camera.transform.position = camPos;
        // TalkingPerson indexes People directly, and _lookAtOffset shifts the aim point, for
        // example up from the feet.
        _camera.transform.LookAt(_currentDialogue.People[_currentDialogue.Setences[_index].TalkingPerson].transform.position + _lookAtOffset);
    }
}
