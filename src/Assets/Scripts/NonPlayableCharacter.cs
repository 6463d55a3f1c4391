/*
 * Drives a walking character on a NavMeshAgent through a four-state machine ticked in Update, and
 * randomizes its clothing and height. OnEnable re-rolls the cooldown and break durations, snaps
 * the character onto whatever the downward ray hits, and picks the Resources folder prefix from
 * the object name; SetRandomConfiguration builds its load paths from that prefix. Move, Stop and
 * Break each set the state, the agent and the animator together. OnTriggerEnter may switch to
 * INTERACTING when an InteractiveObj is touched, and Update later ends the interaction, usually by
 * walking on toward the target last given to Move.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Guarantees the NavMeshAgent that OnEnable fetches with GetComponent.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class NonPlayableCharacter : MonoBehaviour {

    [SerializeField]
    private List<GameObject> _hairElements;

    [SerializeField]
    private GameObject _headElement;

    /// <summary>
    /// Indexed with the same random number as _hairElements, so it needs at least as many entries
    /// as that list.
    /// </summary>
    [SerializeField]
    private List<Texture> _headTextures;

    [SerializeField]
    private GameObject _bodyElement;

    [SerializeField]
    private List<GameObject> _chestElements;

    [SerializeField]
    private List<GameObject> _legsElements;

    /// <summary>
    /// Indexed with the same random number as _rightFootElements; SetRandomConfiguration logs an
    /// error when the two counts differ.
    /// </summary>
    [SerializeField]
    private List<GameObject> _leftFootElements;

    [SerializeField]
    private List<GameObject> _rightFootElements;

    [SerializeField]
    private GameObject _headBone;

    /// <summary>
    /// Also used as the waiting time for a TRAIN_DOOR interaction.
    /// </summary>
    [SerializeField]
    private float _sitITime; //Interaction time

    [SerializeField]
    private float _signITime; //Interaction time

    [SerializeField]
    private float _binITime; //Interaction time

    [SerializeField]
    private float _vendingITime; //Interaction time

    /// <summary>
    /// Bounds for _cooldownTime, rolled in OnEnable: each time that much walking time passes,
    /// Update rolls _breakTimeProb for a pause.
    /// </summary>
    [SerializeField]
    private float _minCooldownTime;

    [SerializeField]
    private float _maxCooldownTime;

    /// <summary>
    /// Bounds for _breakTime, rolled in OnEnable: how long an IDLE pause lasts before Update calls
    /// Move again.
    /// </summary>
    [SerializeField]
    private float _minBreakTime;

    [SerializeField]
    private float _maxBreakTime;

    /// <summary>
    /// Compared against Random.value in [0,1]; for example 0.3 starts an interaction on about 30%
    /// of the qualifying triggers entered.
    /// </summary>
    [SerializeField]
    private float _interactionProb;

    [SerializeField]
    private float _breakTimeProb;

    [SerializeField]
    private float _walkingSpeed;

    [SerializeField]
    private float _takeSitProb;

    /// <summary>
    /// XZ radius used by HasArrived, separate from _reachingDistance, which OnEnable gives to the
    /// agent.
    /// </summary>
    [SerializeField]
    private float _stoppingDistance;

    private BoxCollider _trigger;

    public Vector3 Destination { get; set; }

    public NPCGROUP Group { get; set; }

    private InteractiveObj _iObj;
    private Animator _animator;
    private NavMeshAgent _navMeshAgent;
    /// <summary>
    /// Starts as IDLE, the enum's first value, so unless Move is called first, Update waits out
    /// _breakTime and then walks toward _targetPos.
    /// </summary>
    private STATE _state;
    private InteractiveObj _trainSit;
    private GameObject[] _npcDestinationPoints;
    private float _interactionTimer;
    private float _cooldownTimer;
    private float _breakTimer;
    private bool _onWay;
    private bool _stopped;
    private bool _update;

    /// <summary>
    /// Last target given to Move; every resume after a pause or an interaction heads back to it.
    /// </summary>
    private Vector3 _targetPos;

    /// <summary>
    /// Resources folder prefix set in OnEnable and read by SetRandomConfiguration.
    /// </summary>
    private string _nameString;

    private float _cooldownTime;
    private float _breakTime;
    private float _reachingDistance;

    /// <summary>
    /// Set through SetTrain; read when a TRAIN_DOOR interaction finishes.
    /// </summary>
    private GameTrain _train;

    public enum NPCGROUP
    {
        POOL,
        LEVEL,
        TRAIN
    }

    public enum STATE
    {
        IDLE,
        WALKING,
        INTERACTING,
        STOPPED
    }


    /// <summary>
    /// Executed only when this object is activated.
    /// </summary>
    private void OnEnable()
    {
        _update = true;

        // Timers are reset and durations re-rolled on each enable, so a re-enabled character gets
        // fresh values.
        _cooldownTimer = 0;
        _cooldownTime = UnityEngine.Random.Range(_minCooldownTime, _maxCooldownTime);

        _breakTimer = 0;
        _breakTime = UnityEngine.Random.Range (_minBreakTime, _maxBreakTime);

        _navMeshAgent = GetComponent<NavMeshAgent>();
        _navMeshAgent.stoppingDistance = _reachingDistance;
        _animator = GetComponent<Animator>();

        RaycastHit hit;

        // The ray starts 2 units above the pivot and points down; for example a pivot at y 0.3
        // over a floor at y 0 is moved to y 0, onto the first collider hit.
        if(Physics.Raycast(transform.position + Vector3.up * 2f, Vector3.down, out hit))
        {
            Debug.Log("NPC found floor, Cool!");
            if (transform.position.y != hit.point.y)
            {
                transform.position = hit.point;
            }
        }
        else
        {
            Debug.LogWarning("This NPC couldn't find the floor!");
        }

        // Any name without "_Girl" gets the boy prefix.
        if (name.Contains("_Girl"))
        {
            _nameString = "NPC_Girl";
        }
        else
        {
            _nameString = "NPC_Boy";
        }
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        if (!_update)
        {
            return;
        }

        switch (_state)
        {
            case STATE.IDLE:
                // IDLE is entered from Break (or as the initial state); once the pause is over,
                // walking resumes.
                _breakTimer += Time.deltaTime;

                if (_breakTimer > _breakTime)
                {
                    Move(_targetPos);
                }
                break;

            case STATE.STOPPED:
                break;
            
            // HasArrived calls Stop on arrival, which switches to STOPPED and so ends this
            // polling. For example, with a cooldown of 5 and a probability of 0.2, every 5 seconds
            // of walking gives a 20% chance to pause.
            case STATE.WALKING:
                //if we havent arrived yet at the destination
                if (!HasArrived(_targetPos))
                {
                    _cooldownTimer += Time.deltaTime;

                
                    if (_cooldownTimer > _cooldownTime)
                    {
                        // Reset before the roll, so the next check comes one full cooldown later
                        // whether or not a break happened.
                        _cooldownTimer = 0;
                        if (UnityEngine.Random.value < _breakTimeProb)
                        {
                            Break();
                        }
                    }
                }
                break;

            case STATE.INTERACTING:
                // _iObj was set by OnTriggerEnter, which is what switched into this state.
                _interactionTimer += Time.deltaTime;
                switch (_iObj.Type)
                {
                    case InteractiveObj.I_TYPE.OBSERVABLE: 
                        if (_interactionTimer > _signITime)
                        {
                            Debug.Log("Npc stopped looking to sign");
                            Move(_targetPos);
                        }
                        break;

                    case InteractiveObj.I_TYPE.LITTERBIN:
                        if (_interactionTimer > _binITime)
                        {
                            Debug.Log("Npc stopped Int. Bin");
                            Move(_targetPos);
                        }
                        break;

                    case InteractiveObj.I_TYPE.ACTIONABLE:
                        switch (_iObj.ActionType)
                        {
                            // A finished sit ends in Stop; the character stays STOPPED until
                            // something calls Move.
                            case InteractiveObj.ACTION_TYPE.TRAIN_SIT:// sitting to train
                                if (_interactionTimer > _sitITime)
                                {
                                    Debug.Log("Interaction train sit stopped");
                                    Stop();
                                }
                                break;

                            case InteractiveObj.ACTION_TYPE.TRAIN_DOOR:
                                if (_interactionTimer > _sitITime)
                                {
                                    Debug.Log("Npc stopped interacting iwth train door");

                                    // Opens the parent door, hands this character to the train and
                                    // walks on, so SetTrain must have been called first.
                                    _iObj.GetComponentInParent<TrainDoor>().OpenDoor();
                                    _train.MoveNpcInsideTrain(this);
                                    Move(_targetPos);
                                }
                                break;
                            // Any other action type ends on the next frame by resuming the walk.
                            default:
                                Move(_targetPos);
                                break;
                        }
                        break;
                    default:
                        Move(_targetPos);
                        break;
                }
                break;
        }

    }

    /// <summary>
    /// OnTriggerEnter is called when the Collider other enters the trigger.
    /// </summary>
    /// <param name="other">The other Collider involved in this collision.</param>
    private void OnTriggerEnter(Collider other)
    {
        // Colliders without an InteractiveObj are ignored and _iObj keeps its old value.
        InteractiveObj iObj = other.gameObject.GetComponent<InteractiveObj>();

        if (iObj == null)
        {
            return;
        }
        // Replaced on every InteractiveObj trigger, even when no interaction starts, so a new
        // trigger during an interaction changes which object Update checks.
        _iObj = iObj;

        // True for everything except an ACTIONABLE train sit or train door, which take the else
        // branch.
        if (other.gameObject.GetComponent<InteractiveObj>().Type != InteractiveObj.I_TYPE.ACTIONABLE
               || (other.gameObject.GetComponent<InteractiveObj>().Type == InteractiveObj.I_TYPE.ACTIONABLE
               && other.gameObject.GetComponent<InteractiveObj>().ActionType != InteractiveObj.ACTION_TYPE.TRAIN_SIT
               && other.gameObject.GetComponent<InteractiveObj>().ActionType != InteractiveObj.ACTION_TYPE.TRAIN_DOOR))
        {

            Debug.Log("Let's interact with something != train sit/door " + other.name + " - " + _iObj.Type + " // " + _iObj.ActionType);
     

            // An interaction already running is not restarted; otherwise it starts only on a
            // successful probability roll.
            if (_state != STATE.INTERACTING)
            {
                if (UnityEngine.Random.value < _interactionProb)
                {
                    _navMeshAgent.Stop();
                    _interactionTimer = 0;
                    _state = STATE.INTERACTING;

                    switch (_iObj.Type)
                    {
                        case InteractiveObj.I_TYPE.OBSERVABLE:
                            _animator.Play("Sneak");
                            break;

                        case InteractiveObj.I_TYPE.LITTERBIN:
                            _animator.Play("Sneak");
                            break;

                        case InteractiveObj.I_TYPE.ACTIONABLE:
                            break;

                        default:
                            Debug.Log("switch/deafult IObject CHECK");
                            break;
                    }
                }
            }

        }
        else
        {
            // Train sit and door interactions always start, with no roll and without stopping the
            // agent.
            _state = STATE.INTERACTING;
            Debug.Log("Train SIT     or     Train DOOR");

            switch (_iObj.ActionType)
            {
                case InteractiveObj.ACTION_TYPE.TRAIN_SIT:
                    break;

                case InteractiveObj.ACTION_TYPE.TRAIN_DOOR:
                    break;
            }

        }
    
    }

    /// <summary>
    /// Sets random elements and materials of the object.
    /// </summary>
    public void SetRandomConfiguration()
    {        
        // Hiding every option first leaves exactly one active element per slot after the picks
        // below.
        _hairElements.ForEach(e => e.SetActive(false));

        _chestElements.ForEach(h => h.SetActive(false));
        _legsElements.ForEach(l => l.SetActive(false));
        _leftFootElements.ForEach(f => f.SetActive(false));
        _rightFootElements.ForEach(f => f.SetActive(false));

        // One index picks both the hair element and the head texture.
        int rnd =UnityEngine.Random.Range(0, _hairElements.Count);

        _hairElements[rnd].SetActive(true);
        _headElement.GetComponentInChildren<Renderer>().material.mainTexture = _headTextures[rnd];

        //chest
        rnd = UnityEngine.Random.Range(0, _chestElements.Count);

        _chestElements[rnd].SetActive(true);
        // Loads every asset under a path such as "NPC_Girl/Chest/" plus the element name; a random
        // one is cast with "as Material", which yields null for a non-Material asset.
        UnityEngine.Object[] mats = Resources.LoadAll(_nameString + "/Chest/" + _chestElements[rnd].name);
        Debug.Log("URL: " + _nameString + "/Chest/" + _chestElements[rnd].name);

        _chestElements[rnd].GetComponentInChildren<Renderer>().material = mats[UnityEngine.Random.Range(0, mats.Length)] as Material;

        //legs
        rnd = UnityEngine.Random.Range(0, _legsElements.Count);
        _legsElements[rnd].SetActive(true);
        mats = Resources.LoadAll(_nameString + "/Legs/" + _legsElements[rnd].name);

        _legsElements[rnd].GetComponentInChildren<Renderer>().material = mats[UnityEngine.Random.Range(0, mats.Length)] as Material;


        // A mismatch is only logged; the index below is drawn from the left list's count.
        if(_leftFootElements.Count != _rightFootElements.Count)
        {
            Debug.LogError("Different number of right and left Shoes");
        }

        //feet
        rnd = UnityEngine.Random.Range(0, _leftFootElements.Count);
        _leftFootElements[rnd].SetActive(true);
        _rightFootElements[rnd].SetActive(true);

        mats = Resources.LoadAll(_nameString + "/Feet/" + _leftFootElements[rnd].name);
        _leftFootElements[rnd].GetComponentInChildren<Renderer>().material = mats[UnityEngine.Random.Range(0, mats.Length)] as Material;
        // The right foot receives the left foot's material so both shoes match.
        _rightFootElements[rnd].GetComponentInChildren<Renderer>().material = _leftFootElements[rnd].GetComponentInChildren<Renderer>().material;
    }


    /// <summary>
    /// Set random height to the object.
    /// </summary>
    public void SetRandomHeigth()
    {
        float scaleFactor;

        // Range(0, 100) on ints gives 0 to 99, so values above 95 (96 to 99) make about 4% short.
        // Of the rest, 11 to 99 (89%) fall in the normal band, giving about 85.4% normal and 10.6%
        // tall overall.
        if (UnityEngine.Random.Range(0, 100) > 95)
        {
            scaleFactor = UnityEngine.Random.Range(0.85f, 0.95f);
        }
        else
        {
            if (UnityEngine.Random.Range(0, 100) > 10)
            {
                scaleFactor = UnityEngine.Random.Range(0.95f, 1.15f);
            }
            else
            {
                scaleFactor = UnityEngine.Random.Range(1.15f, 1.25f);
            }
        }

        // Only the height axis of the character is scaled.
        transform.localScale = new Vector3(1, scaleFactor, 1);
        // The head bone's local X is set to the inverse factor; for example 1.2 gives about 0.833.
        _headBone.transform.localScale = new Vector3(1 / scaleFactor, 1, 1);
    }


    public void Move(Vector3 targetPos)
    {
        // Stored so Update can return to this target after pauses and interactions.
        _targetPos = targetPos;

        // Zeroed so a later Break starts counting its pause from zero.
        _breakTimer = 0;
        _state = STATE.WALKING;
        _navMeshAgent.SetDestination(_targetPos);
        _animator.Play("Walk");
        _animator.SetFloat("Speed", _walkingSpeed);
    }

    public void Stop()
    {
        // Update does nothing in STOPPED; only a new Move leaves this state.
        _state = STATE.STOPPED;
        _navMeshAgent.Stop();
        _animator.Play("Idle");
    }


    public void Break()
    {
        // Zeroed so the pause lasts a full _breakTime before IDLE calls Move.
        _breakTimer = 0;
        _state = STATE.IDLE;
        _navMeshAgent.Stop();
        _animator.Play("Idle");
        _animator.SetFloat("Speed", 0);
    }

    public void SetTrain(GameTrain train)
    {
        _train = train;
    }
	
    /// <summary>
    /// Returns if the npc has arrived to the point
    /// </summary>
    private bool HasArrived(Vector3 targetPos)
    {
        //don't do it if we are slitghly different in Y from the target position
        if (Mathf.Abs( transform.position.y - targetPos.y) > 1f)
        {
            // More than 1 unit of vertical difference counts as not arrived, whatever the
            // horizontal distance.
            return false;
        }

        //axis XZ only!!
        if (Vector2.Distance (new Vector2 (transform.position.x, transform.position.z), new Vector2(targetPos.x, targetPos.z) ) < _stoppingDistance )
        {
            // The XZ test is strict; with a stopping distance of 0.5, a character at (1, 0, 1) and
            // a target at (1.3, 0.2, 1.4) are exactly 0.5 apart and have not arrived.
            Debug.Log("Has arrived");
            // Arrival switches to STOPPED here, so callers need not stop the character themselves.
            Stop();
            return true;
        }
        return false;
    }


}
