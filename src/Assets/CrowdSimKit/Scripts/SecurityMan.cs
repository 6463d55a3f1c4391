/*
 * Runs a patrolling guard through a small state machine: IDLE counts up to _cooldownNodeTime, WALK
 * sends the NavMeshAgent to the current PatrolNode, and arriving within _minDistance picks the
 * next node and returns to IDLE. SetNode must supply a node before the first cooldown ends,
 * because IDLE and WALK both read _currentNode. Stop, Move and Resume pause and restart this cycle
 * from outside, and LookAt and ResetHead turn the head separately from movement.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecurityMan : MonoBehaviour {
	// Enums (MOVEMENT MODE / DIRECTION / STATE)
	public enum MOV_MODE { STATIC, PATROL };
	public enum MOV_DIR { FWD, BWD };
	public enum STATE { IDLE, WALK, STOP };

	[SerializeField] private float _minDistance;
	[SerializeField] private float _speed;
	[SerializeField] private float _cooldownNodeTime;
	[SerializeField] private Transform _head;

	private bool _isLooking;
	private Transform _lookingObj;

	MOV_MODE	 	_mode;
	MOV_DIR 	 	_dir;
	STATE 		 	_state;

	PatrolNode   	_currentNode;

	Animator 		_animator;

	NavMeshAgent 	_agent;

	float 		 	_currentTime;

	// Use this for initialization
	void OnEnable () {
		_animator = GetComponent<Animator>();
		_agent 	  = GetComponent<NavMeshAgent>();
		// Start runs only once, after the first OnEnable, and replaces this with IDLE. Only a
		// later re-enable leaves the guard in STOP until Move is called.
		_state = STATE.STOP;
		
	}

	public void Start(){
		_state = STATE.IDLE;
		_currentTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (_isLooking)
			_head.LookAt(_lookingObj);

		switch(_state){
		case STATE.IDLE:
			_currentTime += Time.deltaTime;
			if ( _currentTime > _cooldownNodeTime ){
				_state = STATE.WALK;
				_animator.SetBool("Walk",true);
				_agent.SetDestination(_currentNode.node.position);
				_agent.Resume();
			}
			break;
		case STATE.WALK:
			// Distance uses only X and Z, so differences in height are ignored. A guard at (0,5,0)
			// and a node at (3,0,4) are 5 apart.
			if( Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(_currentNode.node.position.x, _currentNode.node.position.z)) <= _minDistance ){
				SetNextNode(_currentNode);
			}

			break;
		case STATE.STOP:

			break;
		}
	}

	public void SetNode(PatrolNode node){
		_currentNode = node;
		transform.position = node.transform.position;
		_agent.speed = _speed;
		Debug.Log("Node set is : "+node.name);
	}

	// Set next node, looking current direction
	void SetNextNode(PatrolNode current){
		// Moves back and forth along the node chain. On chain A-B-C, moving FWD and arriving at C
		// finds next null, so B becomes the target and direction flips to BWD. A node with no
		// neighbours sets STATIC and keeps the same node.
		switch(_dir){
		case MOV_DIR.FWD:
			if(current.next != null){
				_currentNode = current.next;
			}else if(current.prev != null){
				_currentNode = current.prev;
				_dir = MOV_DIR.BWD;
			}else{
				_mode = MOV_MODE.STATIC;
			}
			break;
		case MOV_DIR.BWD:
			if(current.prev != null){
				_currentNode = current.prev;
			}else if(current.next != null){
				_currentNode = current.next;
				_dir = MOV_DIR.FWD;
			}else{
				_mode = MOV_MODE.STATIC;
			}
			break;
		}
		_currentTime = 0;
		_state = STATE.IDLE;
		_animator.SetBool("Walk",false);
		_agent.Stop();
	}

	public void Stop(){
		_state = STATE.STOP;
		_animator.SetBool("Walk",false);
		_agent.Stop();
		_currentTime = 0f;
	}

	public void Move(){
		_currentTime = 0f;
		_state = STATE.WALK;
		_animator.SetBool("Walk",true);
		_agent.SetDestination(_currentNode.transform.position);
	}

	public void LookAt(Transform trans) {
		Debug.Log("Security looking to player");
		_lookingObj = trans;
		_head.LookAt(_lookingObj);
		_isLooking = true;

	}

	public void ResetHead() {
		_head.transform.rotation = transform.rotation;
		_isLooking = false;
	}

	public void Resume() {
		_agent.Resume();
	}
}
