/*
 * Drives a pooled crowd character. On each enable it randomizes clothing, materials and height,
 * gathers tagged destination points into a shuffled route, and starts walking. Update dispatches
 * to a per-state method, and every transition goes through ChangeState, which runs the old state's
 * exit hook, assigns the new state and only then runs the enter hook. Trigger contacts feed the
 * state machine: interactive objects lead to looking or sitting, and a nearby NPC can start a
 * two-sided conversation negotiated through AnotherNPCWantsToTalk. The cooldown stamp
 * _lastInteractionTime is set on enable and by the Look, Sit and Talk exit hooks, and it gates new
 * interactions.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(NavMeshAgent))]
[RequireComponent(typeof(BoxCollider))]
public class NPCBehaviour : MonoBehaviour {

    #region animator parameters
    const string NPCANIM_SPEEDPARAM = "Speed";
    const string NPCANIM_IDLETYPE = "IdleType";
    const string NPCANIM_TALKTYPE = "TalkType";
    const string NPCANIM_LOOKTYPE = "LookType";
    const string NPCANIM_STATEPARAM = "State";
    const string NPCANIM_TALKSTATE = "Talk_4";

    /// <summary>
    /// Used as the exclusive upper bound of an integer Random.Range, so talk variants are 0 to 3.
    /// </summary>
    const int TOTAL_TALKANIMS = 4;
    const int TOTAL_LOOKANIMS = 2;
    #endregion

    public enum NPCGROUP
    {
        POOL,
        LEVEL,
        TRAIN
    } 
    /// <summary>
    /// The order matters because states are cast to int for the animator's State parameter: Idle is
    /// 1, Walk 2, Look 3, Talk 4 and Sit 5.
    /// </summary>
    public enum NPCState{
        None,
        Idle,
        Walk,
        Look,
        Talk,
        Sit,
        MoveAway
    }

    #region NPCCustomization_Variables
    [SerializeField]
    List<GameObject> _hairElements;

    [SerializeField]
    GameObject _headElement;

    [SerializeField]
    List<Texture> _headTextures;
    
    [SerializeField]
    GameObject _bodyElement;

    [SerializeField]
    List<GameObject> _chestElements;

    [SerializeField]
    List<GameObject> _legsElements;

    [SerializeField]
    List<GameObject> _leftFootElements;

    [SerializeField]
    List<GameObject> _rightFootElements;

    [SerializeField]
    GameObject _headBone;
    #endregion

    #region NPCBehaviour_Variables
    /// <summary>
    /// Compared against a uniform roll in [0,1]; a value of 0.3 passes about 30% of the time, 0
    /// never passes and 1 or more always passes.
    /// </summary>
    [SerializeField]
    float _interactionProbability;

    [SerializeField]
    float _interactionCooldown;

    [SerializeField]
    float _stoppingDistance;

    /// <summary>
    /// Each Vector2 range below is read as x = minimum, y = maximum for Random.Range.
    /// </summary>
    [SerializeField]
    Vector2 _speedRange;

    [SerializeField]
    Vector2 _breakTimeRange;
    [SerializeField]
    Vector2 _lookingTimeRange;
    [SerializeField]
    Vector2 _talkingTimeRange;
    [SerializeField]
    Vector2 _sittingTimeRange;
  

    NPCState _state;
    /// <summary>
    /// Index of the next destination to walk to; OnEnterWalk reads it and then advances it, so
    /// while walking it already points one past the current target.
    /// </summary>
    int _destinationIndex = 0;
    float _speed;

    float _elapsedTime;
    /// <summary>
    /// float.NegativeInfinity marks "no duration chosen yet"; OnEnterTalk rolls a duration only
    /// while this sentinel is present.
    /// </summary>
    float _talkTime = 0;
    float _lastInteractionTime = 0f;
    float _lookingTime = 0;
    float _sittingTime = 0f;
    /// <summary>
    /// Separates the approach phase of sitting from the seated phase in UpdateSit.
    /// </summary>
    bool _sitReached = false;

    //Talk variables
    NPCBehaviour _NPCToTalk;


    BoxCollider _trigger;
    InteractiveObj _iObj;
    Animator _animator;
    NavMeshAgent _navMeshAgent;
    InteractiveObj _trainSit;

    //State variables
    List<GameObject> _npcDestinationPoints;
    Vector3 _targetPos;

    /// <summary>
    /// Must be set before SetRandomConfiguration runs, because it prefixes every Resources path
    /// used there.
    /// </summary>
    string _nameString; // Resource folder of the model, chosen by the object's name
    float _cooldownTime = 0f;
    float _breakTime = 0f;
    float _reachingDistance;
    /// <summary>
    /// Lets the look animation blend forward only until it crosses one integer step; ChangeState
    /// resets it.
    /// </summary>
    bool _animationSwitched = false;
    #endregion


    #region Properties
    public NPCState State{
        get{ return _state; }
    }

    public Vector3 HeadPosition
    {
        get { return _headBone.transform.position; }
    }

    public NPCGROUP Group
    {
        get;
        set;
    }
    #endregion

    #region Unity_Methods
    void Awake()
    {
        // Created once in Awake, so the list survives disable and enable cycles and
        // GetDestinationPoints fills it only the first time.
        _npcDestinationPoints = new List<GameObject>();
    }
	// Use this for initialization
	void Start () {
        
    }

	// Update is called once per frame
	void Update () {
        // None and MoveAway have no update handler, so an NPC in those states does nothing per
        // frame.
        switch (_state)
        {
            case NPCState.Idle: UpdateIdle(); break;
            case NPCState.Walk: UpdateWalk(); break;
            case NPCState.Look: UpdateLook(); break;
            case NPCState.Sit: UpdateSit(); break;
            case NPCState.Talk: UpdateTalk(); break;
        }
	}

    void OnEnable()
    {
        // A name containing "_Girl" selects the "NPC_Girl" resource folder; every other name
        // selects "NPC_Boy".
        _nameString = name.Contains("_Girl") ? "NPC_Girl" : "NPC_Boy";
        // Runs on every enable, so a reused instance gets a new look each time it is activated.
        SetRandomConfiguration();
        SetRandomHeigth();
        _elapsedTime = 0;
        _talkTime = float.NegativeInfinity;
        // Stamping the current time here makes a freshly enabled NPC wait one full
        // _interactionCooldown before it can interact.
        _lastInteractionTime = Time.time;
        _navMeshAgent = GetComponent<NavMeshAgent>();
        _navMeshAgent.stoppingDistance = _reachingDistance;
        _animator = GetComponent<Animator>();
        _iObj = null;
        GetDestinationPoints();
        // Walk is entered from whatever state was left, normally None after OnDisable, so no exit
        // hook runs here.
        ChangeState(NPCState.Walk);
    }

    void OnDisable()
    {
        if (_navMeshAgent.isActiveAndEnabled)
        {
            _navMeshAgent.Stop();
        }
        // Switching to None runs the current state's exit hook, which resets talk partners,
        // interaction objects and cooldown stamps before the object is pooled.
        ChangeState(NPCState.None);
    }

    #endregion

    #region Customization_Methods
    public void SetRandomConfiguration()
    {
        // Everything is hidden first, so a reused instance does not keep the pieces activated by
        // its previous configuration.
        foreach (GameObject element in _hairElements)
        {
            element.SetActive(false);
        }

        foreach (GameObject element in _chestElements)
        {
            element.SetActive(false);
        }

        foreach (GameObject element in _legsElements)
        {
            element.SetActive(false);
        }
        foreach (GameObject element in _leftFootElements)
        {
            element.SetActive(false);
        }

        foreach (GameObject element in _rightFootElements)
        {
            element.SetActive(false);
        }


        // The hair index also picks the head texture, so _headTextures must have at least as many
        // entries as _hairElements and be ordered to match.
        int randomIndex = UnityEngine.Random.Range(0, _hairElements.Count);
        _hairElements[randomIndex].SetActive(true);
        AssignMaterial(_headElement, _headTextures[randomIndex]);

        randomIndex = UnityEngine.Random.Range(0, _chestElements.Count);
        _chestElements[randomIndex].SetActive(true);
        // Materials come from a folder named after the chosen piece; a chest piece called "Shirt"
        // under NPC_Boy loads "NPC_Boy/Chest/Shirt". An empty folder leaves no valid index to draw
        // from.
        Object[] chestElementMaterialsLibary = Resources.LoadAll(_nameString + "/Chest/" + _chestElements[randomIndex].name);
        AssignMaterial(_chestElements[randomIndex], chestElementMaterialsLibary[UnityEngine.Random.Range(0, chestElementMaterialsLibary.Length)] as Material);
        
        randomIndex = UnityEngine.Random.Range(0, _legsElements.Count);
        _legsElements[randomIndex].SetActive(true);
        Object[] legElementMaterialsLibary = Resources.LoadAll(_nameString + "/Legs/" + _legsElements[randomIndex].name);
        AssignMaterial(_legsElements[randomIndex], legElementMaterialsLibary[UnityEngine.Random.Range(0, legElementMaterialsLibary.Length)] as Material);

        if (_leftFootElements.Count != _rightFootElements.Count)
        {
            Debug.LogError("Different number of right and left Shoes");
        }
        // Left and right shoes share one index so a matching pair is shown; the count check above
        // only logs a mismatch.
        randomIndex = UnityEngine.Random.Range(0, _leftFootElements.Count);
        _leftFootElements[randomIndex].SetActive(true);
        _rightFootElements[randomIndex].SetActive(true);

        Object[] footElementMaterialsLibary = Resources.LoadAll(_nameString + "/Feet/" + _leftFootElements[randomIndex].name);
        // Each foot draws its own random material from the same library, so the two shoes can end
        // up with different materials.
        AssignMaterial(_leftFootElements[randomIndex], footElementMaterialsLibary[UnityEngine.Random.Range(0, footElementMaterialsLibary.Length)] as Material);
        AssignMaterial(_rightFootElements[randomIndex], footElementMaterialsLibary[UnityEngine.Random.Range(0, footElementMaterialsLibary.Length)] as Material);
    }


    void AssignMaterial(GameObject obj, Material mat)
    {
        // Uses the renderer on the object itself if it has one, otherwise the first renderer found
        // among its children; if neither exists the call does nothing.
        if (obj.GetComponent<Renderer>() != null)
        {
            obj.GetComponent<Renderer>().material = mat;
        }
        else if (obj.GetComponentInChildren<Renderer>() != null)
        {
            obj.GetComponentInChildren<Renderer>().material = mat;
        }
    }

    void AssignMaterial(GameObject obj, Texture tex)
    {
        if(obj.GetComponent<Renderer>()!=null){
            obj.GetComponent<Renderer>().material.mainTexture = tex;
        }
        else if(obj.GetComponentInChildren<Renderer>() != null)
        {
            obj.GetComponentInChildren<Renderer>().material.mainTexture = tex;
        }

    }

    /// <summary>
    /// Sets this NPC height choosen between three ranges
    /// A small chance for a really short person, a small chance for a tall one, and average otherwise
    /// 
    /// </summary>
    public void SetRandomHeigth() {
        float height = 0;

        // Integer Range(0,100) yields 0 to 99, so the short branch needs 96 to 99, a 4% chance.
        // The second roll is independent: 11 to 99 (89%) gives average height, and the remaining
        // 11% gives tall, about 10.6% overall.
        if (UnityEngine.Random.Range(0, 100) > 95)
        {
            height = UnityEngine.Random.Range(0.85f, 0.95f);
        }
        else if (UnityEngine.Random.Range(0, 100) > 10)
        {
            height = UnityEngine.Random.Range(0.95f, 1.15f);
        }
        else
        {
            height = UnityEngine.Random.Range(1.15f, 1.25f);
        }

        // Only the vertical axis is scaled. With a height of 1.2 the head bone's local x scale
        // becomes 1/1.2, about 0.83.
        transform.localScale = new Vector3(1f, height, 1f);
        _headBone.transform.localScale = new Vector3(1f/height, 1f, 1f);
    }
    #endregion

    #region Public_Interface
    public void AnotherNPCWantsToTalk(NPCBehaviour other, float talkingTime)
    {
        // Refusing while already talking is what ends the handshake: the partner's OnEnterTalk
        // calls back into the initiator, which is already in Talk and returns here.
        if (_state == NPCState.Talk || !CanInteract())
        {
            return;
        }
        _NPCToTalk = other;
        // Taking the initiator's duration means both NPCs talk for the same time, because
        // OnEnterTalk skips its own roll when _talkTime is no longer the sentinel.
        _talkTime = talkingTime;
        ChangeState(NPCState.Talk);        
    }
    #endregion

    #region NPCState_Behaviour_Methods

    void GetDestinationPoints()
    {
        if (_npcDestinationPoints.Count == 0)
        {
            // All three tags are merged into one route; a tag with no objects adds nothing.
            AddToList(GameObject.FindGameObjectsWithTag("NpcDestinationPlatform"));
            AddToList(GameObject.FindGameObjectsWithTag("NpcDestinationExit"));
            AddToList(GameObject.FindGameObjectsWithTag("NpcSpawnStation"));
        }
        // The route is reshuffled on every enable even when the list is reused, so each activation
        // walks a new order.
        ShuffleDestintationPoints();
        _destinationIndex = 0;
    }

    void AddToList(GameObject[] array)
    {
        if(array == null){
            return;
        }
        for (int i = 0; i < array.Length; i++)
        {
            _npcDestinationPoints.Add(array[i]);
        }
            
    }

 
    /// <summary>
    /// Fisher-Yates shuffle: for n = 3 it swaps slot 2 with a random slot 0 to 2, then slot 1 with
    /// slot 0 or 1, giving each order equal odds.
    /// </summary>
    void ShuffleDestintationPoints()
    {
        int n = _npcDestinationPoints.Count;
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            GameObject value = _npcDestinationPoints[k];
            _npcDestinationPoints[k] = _npcDestinationPoints[n];
            _npcDestinationPoints[n] = value;
        }
    }

    void SnapToGround()
    {
        RaycastHit hitinfo;
        // The ray starts 2 units above the pivot so it still finds the floor when the NPC is
        // slightly below it.
        bool hit = Physics.Raycast(transform.position + Vector3.up * 2f, Vector3.down, out hitinfo, Mathf.Infinity);

        if (hit)
        {
            Debug.Log("NPC found floor, Cool!");
            if (transform.position.y != hitinfo.point.y)
            {
                transform.position = hitinfo.point;
            }
        }
        else
        {
            Debug.LogWarning("This NPC couldn't find the floor!");
        }
    }

    bool HasArrived()
    {
        // Different level case
        if (Mathf.Abs(transform.position.y - _targetPos.y) > 1f)
        {
            return false;
        }
        // Only the xz distance is compared: target (5,0,5) and NPC at (5.3,0.2,5.4) are 0.5 apart,
        // which counts as arrived when _stoppingDistance is 0.6.
        float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(_targetPos.x, _targetPos.z));
        if (distance <= _stoppingDistance)
        {
            return true;
        }

        return false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!CanInteract())
        {
            return;
        }
        // While an observed or sat-on object is held, every other trigger, including other NPCs,
        // is ignored.
        if (_iObj!=null)
        {
            // Ignore others until you finish your interaction
            return;
        }


        // An interactive object takes priority over an NPC component on the same collider.
        if (other.gameObject.GetComponent<InteractiveObj>() != null)
        {
            ManageInteractiveObjects(other.gameObject.GetComponent<InteractiveObj>());
        }
        else if (other.gameObject.GetComponent<NPCBehaviour>() != null)
        {
            ManageOtherNPCInteraction(other.gameObject.GetComponent<NPCBehaviour>());
        }

    }

    void ManageInteractiveObjects(InteractiveObj obj)
    {
        _iObj = obj;
        // Looking at an observable object is not gated by the probability roll; only actionable
        // objects roll.
        switch (obj.Type)
        {
            case InteractiveObj.I_TYPE.OBSERVABLE: ChangeState(NPCState.Look); break;
            case InteractiveObj.I_TYPE.ACTIONABLE: ManageActionableObjects(_iObj.ActionType); break;

        }
        // The object is kept only when it started a Look or Sit, because UpdateLook and UpdateSit
        // read it every frame; any other outcome clears it so new triggers are not blocked.
        if (_state != NPCState.Look && _state != NPCState.Sit)
        {
            _iObj = null;
        }
    }

    void ManageActionableObjects(InteractiveObj.ACTION_TYPE actionType)
    {
        if (!CheckInteractionProbability())
        {
            return;
        }
        switch (actionType)
        {
            case InteractiveObj.ACTION_TYPE.STATION_SIT: ChangeState(NPCState.Sit); break;
        }
    }

    /// <summary>
    /// Called when somebody enters our trigger. If is another NPC and walking or idle, talk to him.
    /// </summary>
    void ManageOtherNPCInteraction(NPCBehaviour otherNPC)
    {
        // The other NPC must be walking or idle; one already talking, looking or sitting is not
        // approached.
        if (otherNPC.State == NPCState.Walk || otherNPC.State == NPCState.Idle)
        {
            if (CheckInteractionProbability() && CanInteract())
            {
                _NPCToTalk = otherNPC;
                ChangeState(NPCState.Talk);
            }
        }
    }

    bool CheckInteractionProbability()
    {
        float randomValue = UnityEngine.Random.Range(0f, 1f);
        if (_interactionProbability > randomValue)
        {
            return true;
        }
        return false;
    }

    bool CanInteract()
    {
        // True only once _interactionCooldown seconds have passed since the last stamp. With a
        // cooldown of 5 and a stamp at 10, it returns false until time 15.
        if (Mathf.Abs(Time.time - _lastInteractionTime) < _interactionCooldown)
        {
            Debug.Log("puede interactuar");
            return false;
        }
        Debug.Log("no puede interactuar");
        return true;
    }


    bool FaceToTarget(Vector3 targetPos, float rotationSpeed = 4)
    {
        // The target is flattened to the NPC's own height, so only yaw changes and the NPC never
        // tilts.
        targetPos.y = transform.position.y;


        Quaternion rotation = Quaternion.LookRotation(targetPos - transform.position);
        // A yaw difference of 3 degrees or less counts as facing; otherwise the method turns part
        // of the way this frame and returns false.
        float gap = Mathf.Abs(rotation.eulerAngles.y - transform.rotation.eulerAngles.y);
        if (gap <= 3f)
        {
            return true;
        }

        // The turn rate scales with frame time: at a rotationSpeed of 4 and 0.02 s per frame it
        // covers about 8% of the remaining angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * rotationSpeed);

        return false;
    }

    void ChangeState(NPCState newState)
    {
        // Manage OnExit cases
        switch (_state)
        {
            case NPCState.Idle: OnExitIdle(); break;
            case NPCState.Walk: OnExitWalk(); break;
            case NPCState.Look: OnExitLook(); break;
            case NPCState.Sit: OnExitSit(); break;
            case NPCState.Talk: OnExitTalk(); break;

        }

        // Change state 
        _state = newState;

        // Manage OnEnter cases
        switch (_state)
        {
            case NPCState.Idle: OnEnterIdle(); break;
            case NPCState.Walk: OnEnterWalk(); break;
            case NPCState.Look: OnEnterLook(); break;
            case NPCState.Sit: OnEnterSit(); break;
            case NPCState.Talk: OnEnterTalk(); break;
        }

        // Reset after the enter hook, so every state's timers start from zero.
        _elapsedTime = 0f;
        _animationSwitched = false;

    }

    void UpdateIdle()
    {
        // The elapsed time is compared before it is incremented, so the switch happens one frame
        // after the break time is exceeded.
        if (_elapsedTime > _breakTime)
        {
            ChangeState(NPCState.Walk);
        }
        _elapsedTime += Time.deltaTime;

    }

    void OnEnterIdle()
    {
        int randBreakAnim = UnityEngine.Random.Range(0, 1);
        // Each idle pause rolls a new length from _breakTimeRange.
        _breakTime = UnityEngine.Random.Range(_breakTimeRange.x, _breakTimeRange.y);
        _animator.SetFloat(NPCANIM_IDLETYPE, randBreakAnim);
        _animator.SetInteger(NPCANIM_STATEPARAM, (int)_state);
        _navMeshAgent.Stop();
    }

    void OnExitIdle()
    {
    }


    void UpdateWalk()
    {
        if (_npcDestinationPoints == null)
        {
            ChangeState(NPCState.Idle);
        }
        if (HasArrived())
        {
            ChangeState(NPCState.Idle);
        }
 
    }

    void OnEnterWalk()
    {
        if (_npcDestinationPoints == null)
        {
            return;
        }
        _speed = UnityEngine.Random.Range(_speedRange.x, _speedRange.y);
        // An empty destination list would make this index invalid, so the route relies on at least
        // one tagged point existing.
        _targetPos = _npcDestinationPoints[_destinationIndex].transform.position;
        _navMeshAgent.SetDestination(_targetPos);
        _navMeshAgent.speed = _speed;
        _animator.SetFloat(NPCANIM_SPEEDPARAM, _speed);
        _animator.SetInteger(NPCANIM_STATEPARAM, (int)_state);
        // The index wraps around: with 3 points, index 2 is followed by 0.
        _destinationIndex = (_destinationIndex == _npcDestinationPoints.Count - 1) ? 0 : _destinationIndex + 1;
    }

    void OnExitWalk()
    {
        
    }
    

    void UpdateLook()
    {
        FaceToTarget(_iObj.gameObject.transform.position);

        if (_elapsedTime > _lookingTime)
        {
            ChangeState(NPCState.Walk);
        }
        // Halfway through the look, LookType is pushed forward by frame time until its integer
        // part changes, for example from 0 up past 1.0. At that point _animationSwitched stops
        // further growth.
        if (_elapsedTime > _lookingTime / 2 && !_animationSwitched)
        {
            float animationTime = _animator.GetFloat(NPCANIM_LOOKTYPE);
            int prev = Mathf.FloorToInt(animationTime);
            animationTime += Time.deltaTime;
            _animator.SetFloat(NPCANIM_LOOKTYPE, animationTime);
            int curr = Mathf.FloorToInt(animationTime);
            if (prev != curr)
            {
                _animationSwitched = true;
            }
        }

        _elapsedTime += Time.deltaTime;
    }

    void OnEnterLook()
    {

        _navMeshAgent.Stop();
        // LookType is reset to 0 so every look starts on the first blend and the halfway switch
        // has a fixed starting point.
        _animator.SetFloat(NPCANIM_LOOKTYPE, 0f);
        _animator.SetFloat(NPCANIM_SPEEDPARAM, 0f);
        _animator.SetInteger(NPCANIM_STATEPARAM, (int)_state);
        _lookingTime = UnityEngine.Random.RandomRange(_lookingTimeRange.x, _lookingTimeRange.y);
    }

    void OnExitLook()
    {
        // Return to the interactcionTrigger it was looking to so he dont skip again
        _destinationIndex = Mathf.Clamp(_destinationIndex - 1, 0, _npcDestinationPoints.Count - 1);
        _iObj = null;
        _lastInteractionTime = Time.time;
    }

    void UpdateSit()
    {
        // A zero LookingPoint is treated as having no facing target, and the sit is abandoned in
        // favour of walking.
        if (_iObj.LookingPoint == Vector3.zero)
        {
            ChangeState(NPCState.Walk);
            return;
        }
        if (_sitReached)
        {
            //Sit
            if (_elapsedTime > _sittingTime)
            {
                // Agent rotation is restored before leaving, because the approach phase turned it
                // off.
                _navMeshAgent.updateRotation = true;
                ChangeState(NPCState.Idle);
            }
            _elapsedTime += Time.deltaTime;

        }
        else
        {
            //First, move to point
            if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance < .1f )
            {
                FaceToTarget(_iObj.LookingPoint,6);

                _animator.SetFloat(NPCANIM_SPEEDPARAM, _animator.GetFloat(NPCANIM_SPEEDPARAM) - Time.deltaTime);
                _navMeshAgent.updateRotation = false;
            }
            // The Sit animation state is set only on arrival, so the walking animation keeps
            // playing during the approach.
            if(!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance == 0)
            {
                _animator.SetInteger(NPCANIM_STATEPARAM, (int)_state);
                _animator.SetFloat(NPCANIM_SPEEDPARAM, 0f);
                _navMeshAgent.Stop();
                _sitReached = true;
            }

        }

    }

    void OnEnterSit()
    {
        _sittingTime = UnityEngine.Random.Range(_sittingTimeRange.x, _sittingTimeRange.y);
   
        // The agent walks to the object's RalyPoint, while LookingPoint only sets the facing
        // direction.
        _navMeshAgent.SetDestination(_iObj.RalyPoint.position);
        _sitReached = false;


    }

    void OnExitSit()
    {
        _iObj = null;
        _lastInteractionTime = Time.time;
    }

    void UpdateTalk()
    {
        if (_NPCToTalk == null)
        {
            ChangeState(NPCState.Walk);
            return;
        }
        // Facing is updated every frame, so the NPC keeps turning toward its partner for the whole
        // conversation.
        FaceToTarget(_NPCToTalk.gameObject.transform.position);

        _elapsedTime += Time.deltaTime;
        if (_elapsedTime > _talkTime)
        {
            ChangeState(NPCState.Walk);
        }
    }

    void OnEnterTalk()
    {
        _navMeshAgent.Stop();
        // Integer Range excludes the upper bound, so the talk variant is 0 to TOTAL_TALKANIMS - 1.
        int randomTalkAnim = UnityEngine.Random.Range(0, TOTAL_TALKANIMS);
        _animator.SetFloat(NPCANIM_TALKTYPE, randomTalkAnim);
        _animator.SetInteger(NPCANIM_STATEPARAM, (int)_state);

        if (_talkTime == float.NegativeInfinity)
        {
            _talkTime = UnityEngine.Random.Range(_talkingTimeRange.x, _talkingTimeRange.y);
        }
            
        if (_NPCToTalk != null)
        {
            // The partner may refuse if it is on cooldown or already talking. This NPC still talks
            // alone for _talkTime and faces the partner.
            _NPCToTalk.AnotherNPCWantsToTalk(this, _talkTime);
        }

    }

    void OnExitTalk()
    {
        // Restoring the sentinel lets the next conversation roll a fresh duration unless the
        // partner supplies one.
        _talkTime = float.NegativeInfinity;
        _NPCToTalk = null;
        _lastInteractionTime = Time.time;
        // Like OnExitLook, this steps back one destination so the walk resumes toward the point
        // that was interrupted.
        _destinationIndex = Mathf.Clamp(_destinationIndex - 1, 0, _npcDestinationPoints.Count - 1);
    }

    #endregion
}
