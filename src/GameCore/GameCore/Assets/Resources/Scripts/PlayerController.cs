/*
 * Drives a click-to-move character: each left click on floor, wall, train or interactive geometry
 * places a target on a helper object, and the CharacterController walks toward it each frame while
 * turning gradually to face the move direction. A small state machine covers walking, running on a
 * double click, a timed run-to-walk fallback, and a sit, sat and stand-up cycle timed by animation
 * clip length. Update runs ground snapping, the bobbing click marker, state timers, a delayed
 * unlock, click handling, movement and rotation, in that order. FixedUpdate mirrors speed and
 * sitting into every child Animator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour {

    /// <summary>
    /// Walk and run states are entered through clicks; SITTING, SAT and STANDING_UP are driven by
    /// Sit and by timers in Update, and they suspend ground snapping and new move targets.
    /// </summary>
    public enum PLAYER_STATE
    {
        IDLE,
        WALK,
        RUN,
        RUN_TO_WALK,
        SITTING,
		SAT,
        STANDING_UP
    }

    [SerializeField]
    private LayerMask _floorMask;

    [SerializeField]
    private LayerMask _interactiveMask;

    [SerializeField]
    private LayerMask _ignoreRaycastLayer;

    [SerializeField]
    private LayerMask _wallMask;

    [SerializeField]
    private LayerMask _trainMask;

    [SerializeField]
    private GameObject _cameraPivot;

    [SerializeField]
    private GameObject _pointerPrefab;

    [SerializeField]
    private Vector3 _pointerRotOffset;
    
    [SerializeField]
    private float _walkSpeed;

    [SerializeField]
    private float _runSpeed;

    [SerializeField]
    private float _rotationTime;

    [SerializeField]
    private Transform _playerRefTransform;

    /// <summary>
    /// Horizontal XZ distance to the helper at which a move counts as arrived.
    /// </summary>
    [SerializeField]
    private float _minRalyDistance;

    /// <summary>
    /// Angle in degrees between facing and move direction: a click above it starts turning, and
    /// turning stops once at or below it.
    /// </summary>
    [SerializeField]
    private float _minRalyRotation;

    [SerializeField]
    private Camera _activeCam;

    [SerializeField]
    private float _pointerTime;

    [SerializeField]
    private float _doubleClickMaxTime;

    [SerializeField]
    private float _maxInactivityTime;

    [SerializeField]
    private GameObject _trainMovHelperPref;

    [SerializeField]
    private List<AnimationClip> _sitAnimationList;
    
    /// <summary>
    /// Minimum height above the floor hit at which StickToGround snaps the player down.
    /// </summary>
    [SerializeField]
    private float _heightControllerOffset;


    private PLAYER_STATE _state;
    private List<Animator> _animatorList;
    private GameObject _pointer, _head, _hair;
    /// <summary>
    /// Instantiated on first use; its position is the current move target, and it may be parented
    /// to a train so the target travels with it.
    /// </summary>
    private GameObject _movementHelper;

    private float _currentSpeed;
    private float _currentRotationTime;

    /// <summary>
    /// Times of the previous and latest click; their difference decides double clicks.
    /// </summary>
    private float _lastClickTime, _currentClickTime;
    private float _timeBetweenClicks;

    private float _inactivityTime;
    private float _pointerTimer;
    private float _standingUpTimer;

    /// <summary>
    /// Length of the chosen sit clip; SITTING ends when _sitTimer reaches it.
    /// </summary>
    private float _sitCooldown;
    private float _sitTimer;
    private float _standUpCooldown;

    private float _lockCooldown;
    private float _lockTimer;



    private CharacterController _controller;

	private int _sitIndex;

    private bool _move;
    private bool _rotate;
    private bool _unlocking;
    /// <summary>
    /// True while heading to an interactive object's rally point; on arrival the player takes that
    /// point's rotation.
    /// </summary>
    private bool _goToRalyPoint;
    private bool _showPointer;
    private bool _locked;
    private bool _lookingObj;
    private bool _sit;
    private bool _standingUp;
    private bool _sitting;

    private Vector3 _targetPos;
    private Vector3 _targetRot;
    private Vector3 _pointerInitPos;
    private Vector3 _pointerEndPos;
    private Vector3 _initRot;
    private Quaternion _ralyPointRotation;
    private Vector3 _ralyPointPosition;
    private Vector3 _movementDirection;

    private InteractiveObj _iObj;
    /// <summary>
    /// _iObjWalkingTo is kept only until arrival, where its type decides how the player is placed
    /// at the rally point.
    /// </summary>
    private InteractiveObj _iObjWalkingTo;

    private Transform _camParentTransform;

    private Ray _ray;
    private RaycastHit _hit;

    private InteractiveObj _currentIObj;

    private SecurityMan _securityMan;

    public GameObject CameraPivot
    {
        get { return _cameraPivot; }
        private set { _cameraPivot = value; }
    }

    public Camera ActiveCam
    {
        get { return _activeCam; }
        set { _activeCam = value; }
    }

    public bool LookingObj
    {
        get { return _lookingObj; }
        set { _lookingObj = value; }
    }

    public InteractiveObj IObj
    {
        get { return _iObj; }
        set { _iObj = value; }
    }

    void Start()
    {
        _controller = GetComponent<CharacterController>();
        if (_controller == null)
        {
            Debug.LogError("No CharacterController detected!");
        }
        _animatorList = new List<Animator>(this.gameObject.GetComponentsInChildren<Animator>());
        if (_animatorList == null || _animatorList.Count == 0)
        {
            Debug.LogError("No Animators detected in children modules!");
        }

        // Fixed two-second duration used by the STANDING_UP timer.
        _standUpCooldown = 2f;

        // Remembered so the camera can be set back to following this parent after standing up.
        _camParentTransform = _activeCam.transform.parent;
    }



    void Update()
    {
        // Ground snapping is skipped while seated or transitioning, and whenever the controller
        // already reports touching something below.
        if(_state != PLAYER_STATE.SAT && _state != PLAYER_STATE.SITTING && _state != PLAYER_STATE.STANDING_UP && (_controller.collisionFlags & CollisionFlags.CollidedBelow) == 0)
        {
            StickToGround();
        }

        // The marker bobs through four equal quarters of _pointerTime, alternating init to end and
        // back, then hides. With _pointerTime 2 and a timer of 0.6, the 0.25 branch runs:
        // Lerp(end, init, (0.6-0.5)/0.5 = 0.2).
        if(_showPointer)
        {
            _pointerTimer += Time.deltaTime;
            if(_pointerTimer >= _pointerTime)
            {
                _showPointer = false;
                _pointer.SetActive(false);
            }
            else if(_pointerTimer >= 0.75f * _pointerTime)
            {
                _pointer.transform.position = Vector3.Lerp(_pointerEndPos, _pointerInitPos, (_pointerTimer-0.75f*_pointerTime) / (_pointerTime * 0.25f));
            }
            else if(_pointerTimer >= 0.5f * _pointerTime)
            {
                _pointer.transform.position = Vector3.Lerp(_pointerInitPos, _pointerEndPos, (_pointerTimer-0.5f*_pointerTime)/(_pointerTime * 0.25f));
            }
            else if(_pointerTimer >= 0.25f * _pointerTime)
            {
                _pointer.transform.position = Vector3.Lerp(_pointerEndPos, _pointerInitPos, (_pointerTimer-0.25f*_pointerTime)/(_pointerTime * 0.25f));
            }
            else
            {
                _pointer.transform.position = Vector3.Lerp(_pointerInitPos, _pointerEndPos, _pointerTimer / (_pointerTime * 0.25f));
            }
        }


        switch(_state)
        {
            // A single click while running keeps run speed; it drops to walk speed only once
            // _maxInactivityTime passes without another click.
            case PLAYER_STATE.RUN_TO_WALK:
                _inactivityTime += Time.deltaTime;
                if(_inactivityTime >= _maxInactivityTime)
                {
                    _state = PLAYER_STATE.WALK;
                    _currentSpeed = _walkSpeed;
                }
                break;
            case PLAYER_STATE.STANDING_UP:
                _standingUpTimer += Time.deltaTime;
                // After the stand-up duration the player is idle and unlocked, and the camera is
                // restored and set back to following the remembered parent.
                if(_standingUpTimer >= _standUpCooldown)
                {
                    _state = PLAYER_STATE.IDLE;
                    _move = true;
                    _locked = false;
                    _currentSpeed = 0;
                    _activeCam.GetComponent<GameCamera>().RecoverCam();
                    _activeCam.GetComponent<GameCamera>().SetCam(_camParentTransform, GameCamera.CAM_MODE.Follow);
                }
                break;
            case PLAYER_STATE.SITTING:
                _sitTimer += Time.deltaTime;
                // SITTING lasts the clip length; until then the sit index is pushed to the
                // animators every frame, and reaching SAT unlocks the player.
                if(_sitTimer >= _sitCooldown)
                {
                    _locked = false;
                    _state = PLAYER_STATE.SAT;
                }
                else
                {
                    foreach (Animator childAnimator in _animatorList)
                    {
                        childAnimator.SetInteger("SitIndex", _sitIndex);
                    }
                }
                break;
        }


        // Countdown started by Lock(bool, float); when it expires the player is unlocked.
        if(_unlocking)
        {
            _lockTimer += Time.deltaTime;
            if(_lockTimer >= _lockCooldown)
            {
                _unlocking = false;
                Lock(false);
            }
        }


        if(!_locked && Input.GetMouseButtonDown(0))
        {
            // Clicks over UI are ignored, and the return also skips the movement and rotation
            // steps below for this frame.
            if(EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            // _currentClickTime starts at zero, so the first click is measured from startup and
            // counts as a double click only within _doubleClickMaxTime of it.
            _lastClickTime = _currentClickTime;
            _currentClickTime = Time.time;
            _timeBetweenClicks = _currentClickTime - _lastClickTime;

            switch(_state)
            {
                case PLAYER_STATE.IDLE:
                    _state = PLAYER_STATE.WALK;
                    _currentSpeed = _walkSpeed;
                    break;
                case PLAYER_STATE.WALK:
                    // Running needs a second click within _doubleClickMaxTime and is unavailable
                    // while on a train.
                    if(!GameMgr.Instance.OnTrain && _timeBetweenClicks < _doubleClickMaxTime)
                    {
                        _state = PLAYER_STATE.RUN;
                        _currentSpeed = _runSpeed;
                        _inactivityTime = 0f;
                    }
                    break;
                case PLAYER_STATE.RUN:
                    _state = PLAYER_STATE.RUN_TO_WALK;
                    _inactivityTime = 0f;
                    break;
                case PLAYER_STATE.RUN_TO_WALK:
                    // Speed is not set here because it is still _runSpeed; only the transitions to
                    // WALK lower it.
                    if(_timeBetweenClicks < _doubleClickMaxTime)
                    {
                        _state = PLAYER_STATE.RUN;
                    }
                    else
                    {
                        _state = PLAYER_STATE.WALK;
                        _currentSpeed = _walkSpeed;
                    }
                    break;
                // Clicking while seated starts standing up; the raycast below is then skipped
                // because of the STANDING_UP state.
                case PLAYER_STATE.SAT:
                    Sit(false);
                    break;
                case PLAYER_STATE.STANDING_UP:
                    break;
            }




            _ray = _activeCam.ScreenPointToRay(Input.mousePosition);
            // The ray hits floor, wall, interactive and train layers minus the ignored layer; no
            // new target is taken while seated or transitioning.
            if(_state != PLAYER_STATE.SITTING && _state != PLAYER_STATE.SAT && _state != PLAYER_STATE.STANDING_UP && Physics.Raycast(_ray, out _hit, Mathf.Infinity, (_floorMask | _wallMask | _interactiveMask | _trainMask) & ~_ignoreRaycastLayer))
            {
                _move = true;
                _showPointer = true;
                // The marker bobs between 1 and 0.5 units out from the hit surface along its
                // normal.
                _pointerInitPos = _hit.point + _hit.normal * 1f;
                _pointerEndPos = _hit.point + _hit.normal * 0.5f;

                if(_pointer == null)
                {
                    _pointer = (GameObject)Instantiate(_pointerPrefab, _pointerInitPos, Quaternion.LookRotation(_hit.normal));
                    _pointer.transform.Rotate(_pointerRotOffset);
                }
                else
                {
                    _pointer.transform.position = _pointerInitPos;
                    _pointer.transform.rotation = Quaternion.LookRotation(_hit.normal);
                    _pointer.transform.Rotate(_pointerRotOffset);
                    _pointer.SetActive(true);
                }
                _pointerTimer = 0f;
                // Pow(2, layer) equals the mask value only when the mask holds exactly that one
                // layer; layer 9, for example, gives 512. On a train hit the marker is parented to
                // the hit's grandparent so it moves with the train.
                if(Mathf.Pow(2, _hit.collider.gameObject.layer) == _trainMask.value)
                {
                    _pointer.transform.parent = _hit.transform.parent.parent;
                }
                else
                {
                    _pointer.transform.parent = null;
                }

                if(Mathf.Pow(2, _hit.collider.gameObject.layer) == _interactiveMask.value)
                {
                    GoToItem(_hit.transform.gameObject);
                }
                else
                {
                    // Clicking anywhere else releases a guard stopped by GoToItem and drops any
                    // rally-point goal.
                    if(_securityMan != null)
                    {
                        _securityMan.Resume();
                        _securityMan.ResetHead();
                        _securityMan = null;
                    }
                    _goToRalyPoint = false;
                    _iObj = null;
                    SetTargetPos();
                }
            }
            // Turning starts only when facing differs from the new direction by more than
            // _minRalyRotation.
            if(_move && Vector3.Angle(_playerRefTransform.forward, _movementDirection) > _minRalyRotation)
            {
                _rotate = true;
            }
        }        

        if(_move)
        {
            // Moves at the current speed along the straight line to the helper, including any
            // height difference; the CharacterController resolves collisions.
            _controller.Move(Vector3.Normalize(_movementHelper.transform.position - transform.position) * _currentSpeed * Time.deltaTime);
		
            // Arrival ignores height and compares only X and Z.
            if(Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(_movementHelper.transform.position.x, _movementHelper.transform.position.z)) <= _minRalyDistance)
            {
                _move = false;
                Debug.Log("Move = false");
                if(_goToRalyPoint)
                {
                    Debug.Log("Setting autorotation coz arrived to pt");
                    _goToRalyPoint = false;
                    transform.rotation = _ralyPointRotation;
                    // Observable objects leave the player two units back from the stop along the
                    // new facing; train doors keep the stop position; other types snap to the
                    // rally point.
                    if(_iObjWalkingTo.Type == InteractiveObj.I_TYPE.OBSERVABLE)
                    {
                        transform.position -= transform.forward*2;
                    }
                    else if(_iObjWalkingTo.ActionType != InteractiveObj.ACTION_TYPE.TRAIN_DOOR)
                    {
                        transform.position = _ralyPointPosition;
                    }
                    _iObjWalkingTo = null;
                    _rotate = false;
                    Debug.Log("Giving rotation to player coz rP reached" + transform.rotation.eulerAngles);
                }
                // A SITTING state entered during the walk is kept rather than overwritten with
                // IDLE.
                if (_state != PLAYER_STATE.SITTING)
                {
                    _state = PLAYER_STATE.IDLE;
                    _currentSpeed = 0;
                }
            }
        }

        if(_rotate)
        {
            _currentRotationTime += Time.deltaTime;


            // Both branches turn at up to 180 degrees per second, flattened to the horizontal so
            // the character stays upright, and stop within _minRalyRotation.
            if(_goToRalyPoint)
            {
                Vector3 dir = Vector3.RotateTowards(transform.forward, _movementDirection, 180*Mathf.Deg2Rad*Time.deltaTime, 0f);
                dir = new Vector3(dir.x, 0, dir.z);
                Debug.DrawRay(transform.position, dir, Color.red);
                transform.rotation = Quaternion.LookRotation(dir);
                if(Vector3.Angle(_playerRefTransform.forward, _movementDirection) <= _minRalyRotation)
                {
                    Debug.Log("Rot : False, ralyPtRot is " + _ralyPointRotation);
                    _rotate = false;
                }
            }
            else
            {
                Vector3 dir = Vector3.RotateTowards(transform.forward, _movementDirection, 180*Mathf.Deg2Rad*Time.deltaTime, 0f);
                dir = new Vector3(dir.x, 0, dir.z);
                transform.rotation = Quaternion.LookRotation(dir);
                if(Vector3.Angle(_playerRefTransform.forward, _movementDirection) <= _minRalyRotation)
                {
                    _rotate = false;
                }
            }
        }
    }


    void FixedUpdate()
    {
        // Parameters go to every child Animator so all body parts stay in step; Sit is true in
        // both SITTING and SAT.
        foreach (Animator childAnimator in _animatorList)
        {
            childAnimator.SetFloat("Speed", _currentSpeed);
        }
        foreach(Animator childAnimator in _animatorList)
        {
            childAnimator.SetBool("Sit", _state == PLAYER_STATE.SAT || _state == PLAYER_STATE.SITTING);
        }
    }




    /// <summary>
    /// Also moves the helper onto the player, so a move in progress ends at the next arrival check.
    /// </summary>
    public void Lock(bool lockIt)
    {
        _locked = lockIt;
        _movementHelper.transform.position = transform.position;
    }

    /// <summary>
    /// Schedules Lock(false) after delay seconds through the timer in Update; lockIt is not read.
    /// </summary>
    public void Lock(bool lockIt, float delay)
    {
        _unlocking = true;
        _lockCooldown = delay;
        _lockTimer = 0f;
    }



    public void Sit(bool sit)
    {
        if(sit)
        {
            _state = PLAYER_STATE.SITTING;
            // The integer Random.Range excludes its upper bound, so any clip in the list can be
            // picked, and its length becomes the SITTING duration.
            _sitIndex = UnityEngine.Random.Range(0, _sitAnimationList.Count);
            _sitCooldown = _sitAnimationList[_sitIndex].length;
            Debug.Log("Sitcooldown: " + _sitCooldown);
            _sitTimer = 0f;
        }
        else
        {
            // Standing up takes _standUpCooldown seconds before Update returns to IDLE.
            _state = PLAYER_STATE.STANDING_UP;
            _standingUpTimer = 0f;
        }
    }

    /// <summary>
    /// Drops the guard reference so a later click elsewhere does not resume it.
    /// </summary>
    public void SecurityReached()
    {
        if(_securityMan != null)
        {
            _securityMan = null;
        }
    }




    /// <summary>
    /// Places the helper at the clicked point. A wall hit instead casts down from half a unit in
    /// front of the wall's origin and uses the floor found there.
    /// </summary>
    private void SetTargetPos()
    {
        Debug.Log("Set target pos");
        if(_movementHelper == null)
        {
            _movementHelper = (GameObject)Instantiate(_trainMovHelperPref, Vector3.zero, Quaternion.identity);
        }
        if(Mathf.Pow(2, _hit.collider.gameObject.layer) == _wallMask.value)
        {
            // This cast overwrites _hit, so the train check and move direction below use the floor
            // hit, not the wall.
            if(Physics.Raycast(_hit.transform.position + _hit.transform.forward*0.5f, Vector3.down, out _hit, Mathf.Infinity, _floorMask))
            {
                _movementHelper.transform.position = _hit.point;
            }
            else
            {
                Debug.LogWarning("No floor position detected when cliked on a wall!!*_*_*_*_*_*_*_*");
            }
        }
        else
        {
            _movementHelper.transform.position = new Vector3(_hit.point.x, _hit.point.y, _hit.point.z);
        }
        // On a train the helper is parented to the hit's grandparent only if it has no parent yet,
        // so the target rides with the train; any non-train hit detaches it.
        if(Mathf.Pow(2, _hit.collider.gameObject.layer) == _trainMask.value && _movementHelper.transform.parent == null)
        {
            _movementHelper.transform.parent = _hit.transform.parent.parent;
        }
        else if(Mathf.Pow(2, _hit.collider.gameObject.layer) != _trainMask.value)
        {
            _movementHelper.transform.parent = null;
        }
        _movementHelper.transform.rotation = Quaternion.identity;
        _initRot = transform.rotation.eulerAngles;
        // The direction still has a vertical part here; the rotation step flattens it.
        _movementDirection = _hit.point - transform.position;
        _currentRotationTime = 0f;
    }
    
    /// <summary>
    /// Targets the object's rally point rather than the clicked spot and stores its pose for
    /// arrival; a SecurityMan on the object is halted and made to look at the player.
    /// </summary>
    private void GoToItem(GameObject item)
    {
        Debug.Log("Go To Item " + item.name);
        _iObj = item.GetComponent<InteractiveObj>();
        _iObjWalkingTo = _iObj;

        _ralyPointRotation = _iObj.RalyPoint.transform.rotation;
        _ralyPointPosition = _iObj.RalyPoint.transform.position;
        _initRot = transform.rotation.eulerAngles;
        _movementDirection = _iObj.RalyPoint.transform.position - transform.position;
        _currentRotationTime = 0f;

        if(_movementHelper == null)
        {
            _movementHelper = (GameObject)Instantiate(_trainMovHelperPref, _iObj.RalyPoint.transform.position, Quaternion.identity);

        }
        else
        {
            _movementHelper.transform.position = _iObj.RalyPoint.transform.position;
            _movementHelper.transform.rotation = Quaternion.identity;
        }

        _securityMan = _iObj.GetComponent<SecurityMan>();
        if(_securityMan != null)
        {
            _securityMan.Stop();
            _securityMan.LookAt(_playerRefTransform);
        }

        _goToRalyPoint = true;
    }

    /// <summary>
    /// Casts from two units above the player down ten units against floor and train layers, and
    /// only ever snaps down. With an offset of 0.3, the player at y 1.0 and the floor at 0.5, the
    /// 0.5 gap is at least 0.3, so the player moves to 0.5; a player below the hit gives a negative
    /// gap and stays put.
    /// </summary>
    private void StickToGround()
    {
        RaycastHit hit;
        if(Physics.Raycast(transform.position + Vector3.up*2, Vector3.down, out hit, 10, _floorMask | _trainMask))
        {
            if(transform.position.y - hit.point.y >= _heightControllerOffset)
            {
                transform.position = hit.point;
            }
        }
        else
        {
            Debug.LogWarning("Couldn't find the floor!");
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
    }

}
