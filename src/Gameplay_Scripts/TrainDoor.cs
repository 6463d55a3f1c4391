/*
 * Animates a two-stage sliding door: opening moves it out along its forward axis and then
 * sideways, and closing reverses both stages. OpenDoor and CloseDoor set the state and the first
 * stage's endpoints. Update interpolates each stage with its curve and computes the next stage's
 * endpoints from where the door stopped. Each call is forwarded to the attached door, so a linked
 * pair moves together.
 */
using UnityEngine;

public class TrainDoor : MonoBehaviour {

    public enum DOOR_TYPE { LEFT, RIGHT };
    public enum STATE { IDLE, FORWARD, LR_OPENING, OPENED, LR_CLOSING, BACKWARDS, CLOSED};
    
    [SerializeField]
    private TrainDoor _attachedDoor;

    [SerializeField]
    private float _xOffsetDoorAnimTime;

    [SerializeField]
    private float _zOffsetDoorAnimTime;

    [SerializeField]
    private float _xOffset;

    [SerializeField]
    private float _zOffset;

    [SerializeField]
    private AnimationCurve _zCurveSpeedMov;

    [SerializeField]
    private AnimationCurve _xCurveSpeedMov;

    [SerializeField]
    private DOOR_TYPE _doorType;
    
    //STATE pointers for the Door
    private STATE _state;
    private float _timer;
    private Vector3 _initPos;
    private Vector3 _endPos;
    private bool _triggered;

    /// <summary>
    /// Total seconds for a full open or close, e.g. a 0.5 s forward stage plus a 1.0 s sideways
    /// stage gives 1.5 s.
    /// </summary>
    public float AnimationTime
    {
        get { return _xOffsetDoorAnimTime + _zOffsetDoorAnimTime; }
        private set { }
    }

    public TrainDoor AttachedDoor
    {
        get { return _attachedDoor; }
        private set { _attachedDoor = value; }
    }

    // Use this for initialization
    void Start () {

        if (_attachedDoor == null)
        {
            Debug.LogError("No attached door!  " + this.gameObject.name);
        }

        _state = STATE.IDLE;
    }
	
	// Update is called once per frame
	void Update () {
	    
        // Resting states need no per-frame work, so Update returns before the switch.
        if(_state == STATE.IDLE || _state == STATE.OPENED || _state == STATE.CLOSED)
        {
            return;

        }
        switch(_state)
        {
            case STATE.FORWARD:
                _timer += Time.deltaTime;
                // The timer is divided by the stage duration before the curve is sampled, e.g.
                // 0.25 s into a 0.5 s stage samples the curve at 0.5.
                transform.position = Vector3.Lerp(_initPos,_endPos, _zCurveSpeedMov.Evaluate(_timer / _zOffsetDoorAnimTime));
                if(_timer >= _zOffsetDoorAnimTime)
                {
                    _initPos = this.transform.position;
                    // The sideways target starts from the position just reached, so LEFT doors
                    // move along +right and RIGHT doors along -right by _xOffset.
                    _endPos = _doorType == DOOR_TYPE.LEFT ? (this.transform.position + this.transform.right * _xOffset) : (this.transform.position - this.transform.right * _xOffset);
                    _state = STATE.LR_OPENING;
                    _timer = 0.0f;
                }
            break;

            case STATE.LR_OPENING:
                _timer += Time.deltaTime;
                transform.position = Vector3.Lerp(_initPos, _endPos, _xCurveSpeedMov.Evaluate(_timer / _xOffsetDoorAnimTime));
                if (_timer >= _xOffsetDoorAnimTime)
                {
                    _state = STATE.OPENED;
                    _timer = 0.0f;
                    // Once fully open, the door stops carving the navmesh, so the doorway is no
                    // longer cut out for agents.
                    GetComponent<NavMeshObstacle>().carving = false;
                }
            break;

            case STATE.OPENED:

            break;
            
            case STATE.LR_CLOSING:
                _timer += Time.deltaTime;
                transform.position = Vector3.Lerp(_initPos, _endPos, _xCurveSpeedMov.Evaluate(_timer / _xOffsetDoorAnimTime));
                if (_timer >= _xOffsetDoorAnimTime)
                {
                    _initPos = this.transform.position;
                    // The retreat along -forward mirrors the outward move that OpenDoor set up.
                    _endPos = this.transform.position - _zOffset * this.transform.forward;
                    _state = STATE.BACKWARDS;
                    _timer = 0.0f;
                }
            break;

            case STATE.BACKWARDS:
                _timer += Time.deltaTime;
                transform.position = Vector3.Lerp(_initPos, _endPos, _zCurveSpeedMov.Evaluate(_timer / _zOffsetDoorAnimTime));
                if (_timer >= _zOffsetDoorAnimTime)
                {
                    _state = STATE.CLOSED;
                    _timer = 0.0f;
                    // Carving resumes only after the door is fully back in place.
                    GetComponent<NavMeshObstacle>().carving = true;
                }
            break;

            case STATE.CLOSED:

            break;
        }
	}

    public void TriggerDoor()
    {
        // Any state other than IDLE or CLOSED goes to CloseDoor, which acts only when OPENED, so a
        // trigger while the door is moving does nothing.
        if (_state == STATE.IDLE || _state == STATE.CLOSED)
        {
            OpenDoor();
        }
        else
        {
            CloseDoor();
        }
    }

    public void OpenDoor()
    {
        // This guard also ends mutual forwarding: when the attached door calls back, this door is
        // already FORWARD and returns.
        if (_state == STATE.IDLE || _state == STATE.CLOSED)
        {
            _state = STATE.FORWARD;
            _timer = 0.0f;
            _initPos = transform.position;
            _endPos = transform.position + _zOffset * this.transform.forward;
            _attachedDoor.OpenDoor();
        }
    }
    public void CloseDoor()
    {
        if (_state == STATE.OPENED)
        {
            Debug.Log("Close door!");
            _state = STATE.LR_CLOSING;
            _timer = 0.0f;
            _initPos = transform.position;
            // The sideways target is the opposite of LR_OPENING's, which returns the door to where
            // its forward stage ended.
            _endPos = (_doorType == DOOR_TYPE.LEFT ? (this.transform.position - _xOffset * this.transform.right) : (this.transform.position + _xOffset * this.transform.right));
            _attachedDoor.CloseDoor();
        }

    }
}
