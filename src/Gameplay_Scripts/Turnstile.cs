/*
 * Drives a pair of sliding turnstile doors and the player's ticket prompt. Entering the trigger
 * shows the prompt and records this turnstile in CurrentSelectTurnstile. Leaving hides the prompt,
 * clears the selection if it is still this turnstile, and closes the doors. Open and Close record
 * local start and end positions, and Update slides both doors linearly over _openingTime. A
 * request made during the opposite move is stored in a flag and replayed when that move ends.
 */
using UnityEngine;

public class Turnstile : MonoBehaviour
{
    /// <summary>
    /// Shared by all turnstiles; holds the one the player last entered, and becomes null when the
    /// player leaves that same one.
    /// </summary>
    public static GameObject CurrentSelectTurnstile;

    [SerializeField]
    private GameObject _leftDoor;

    [SerializeField]
    private GameObject _rightDoor;

    [SerializeField]
    private GameObject _blockingCollider;

    [SerializeField]
    private SpriteRenderer _light;

    [SerializeField]
    private GameObject _actionSpriteObj;

    [SerializeField]
    private Sprite _openTexture;

    [SerializeField]
    private Sprite _closeTexture;

    [SerializeField]
    private float _doorsOffset;

    [SerializeField]
    private float _openingTime;

    [SerializeField]
    private float _minTiketDragDist;

    private float _timer;

    private Vector3 _leftDoorStartPos;
    private Vector3 _rightDoorStartPos;

    private Vector3 _leftDoorEndPos;
    private Vector3 _rightDoorEndPos;

    private bool _openingDoors;
    private bool _closingDoors;

    /// <summary>
    /// Deferred requests: set when Open arrives during closing or Close arrives during opening.
    /// </summary>
    private bool _openAfterClose;
    private bool _closeAfterOpen;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (_openingDoors || _closingDoors)
        {
            _timer += Time.deltaTime;

            // Vector3.Lerp clamps its factor to 1, so the last frame lands exactly on the end
            // position; with _openingTime 0.5, each door is halfway at 0.25 s.
            _leftDoor.transform.localPosition = Vector3.Lerp(_leftDoorStartPos, _leftDoorEndPos, _timer / _openingTime);
            _rightDoor.transform.localPosition = Vector3.Lerp(_rightDoorStartPos, _rightDoorEndPos, _timer / _openingTime);

            if (_timer >= _openingTime)
            {
                if (_openingDoors)
                {
                    _openingDoors = false;
                    // The blocking collider goes off only after the doors are fully apart, and
                    // comes back on only once they are fully shut.
                    _blockingCollider.SetActive(false);

                    if (_closeAfterOpen)
                    {
                        _closeAfterOpen = false;
                        Close();
                    }

                }
                else
                {
                    _closingDoors = false;
                    _blockingCollider.SetActive(true);

                    if (_openAfterClose)
                    {
                        _openAfterClose = false;
                        Open();
                    }
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Trigger torno entered!!!");
        if (other.CompareTag("Player"))
        {
            _actionSpriteObj.SetActive(true);
            UIHelper.Instance.EnableTicketFeedback();
            CurrentSelectTurnstile = this.gameObject;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (_actionSpriteObj.activeSelf)
            {
                _actionSpriteObj.SetActive(false);
            }

            UIHelper.Instance.DisableTicketFeedback();

            if (CurrentSelectTurnstile == this.gameObject)
            {
                CurrentSelectTurnstile = null;
            }
            Close();
        }
    }

    public void Open()
    {

        if (_openingDoors)
            return;

        if (_closingDoors)
        {
            _openAfterClose = true;
        }
        else
        {
            _leftDoorStartPos = _leftDoor.transform.localPosition;
            _rightDoorStartPos = _rightDoor.transform.localPosition;
            // The doors part along local x: the left one moves by -_doorsOffset and the right one
            // by +_doorsOffset.
            _leftDoorEndPos = _leftDoorStartPos - Vector3.right * _doorsOffset;
            _rightDoorEndPos = _rightDoorStartPos + Vector3.right * _doorsOffset;

            UIHelper.Instance.DisableTicketFeedback();
            if (_actionSpriteObj.activeSelf)
            {
                _actionSpriteObj.SetActive(false);
            }

            _light.sprite = _openTexture;
            _openingDoors = true;
            _timer = 0.0f;
        }
    }

    public void Close()
    {

        // If the doors are not opening and the blocking collider is active, they are already shut,
        // so nothing happens.
        if (_closingDoors || (!_openingDoors && _blockingCollider.activeSelf))
            return;

        if (_openingDoors)
        {
            _closeAfterOpen = true;
        }
        else
        {
            // Start positions are read from the doors' current places, so a Close replayed after
            // opening begins from the fully open spot.
            _leftDoorStartPos = _leftDoor.transform.localPosition;
            _rightDoorStartPos = _rightDoor.transform.localPosition;
            _leftDoorEndPos = _leftDoorStartPos + Vector3.right * _doorsOffset;
            _rightDoorEndPos = _rightDoorStartPos - Vector3.right * _doorsOffset;

            _light.sprite = _closeTexture;
            _closingDoors = true;
            _timer = 0.0f;
        }
    }
}
