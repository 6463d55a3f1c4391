/*
 * Runs a single persistent train through a timed cycle: it waits idle, glides into the platform,
 * waits with doors open, closes them and pulls out, then either simulates a tunnel trip or goes
 * back to idle. Update switches on _state; each branch advances _currentTime and, when its time is
 * up, resets it and sets up the next state. Platform moves use a cubic profile whose speed and
 * duration come from SetAcc and whose end points come from _initDist/_endDist. Player boarding,
 * station changes through GameMgr and LevelMgr, and NPC queues, seats and standing spots are all
 * tied into these transitions.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class GameTrain : MonoBehaviour {

	/// <summary>
	/// Set by the first GameTrain to wake. A later instance leaves it unchanged but still survives
	/// scene loads.
	/// </summary>
	public static GameTrain Instance;

	public enum STATE { IDLE, ARRIVING_PF, WAITING, DEPARTING, TRAVELLING, ENTERING_ST}
	
	[SerializeField]
	private List<TrainDoor> _leftSideLeftDoors;

	[SerializeField]
	private float _openingZOffset;

	[SerializeField]
	private float _openingXOffset;

	[SerializeField]
	private List<GameObject> _entryList;

	[SerializeField]
	private Transform _startPos;

	[SerializeField]
	private Transform _stopPos;

	[SerializeField]
	private Transform _departurePos;

	[SerializeField]
	private float _minArrivalT;

	[SerializeField]
	private float _maxArrivalT;

	[SerializeField]
	private float _minEnteringTime, _maxEnteringTime;

	[SerializeField]
	private float _minDepartureTime;

	[SerializeField]
	private float _maxDepartureTime;
	//***** - Times - *****
	[SerializeField]
	private float _openingTime;

	[SerializeField]
	private float _waitingTime;

	[SerializeField]
	private float _idleTime;

	[SerializeField]
	private float _zOffsetDoorAnimTime;

	[SerializeField]
	private float _xOffsetDoorAnimTime;

	[SerializeField]
	private float _idleDoorAnimTime;
	//*******************

	private float _acc;

	[SerializeField]
	private float _arrivalSpeed;
	[SerializeField]
	private float _departureSpeed;

	[SerializeField]
	private List<GameObject> _blockers;
	[SerializeField]
	private GameObject _leftDoorColliderRoot, _rightDoorColliderRoot;
	[SerializeField]
	private GameObject _navPlane;

	[SerializeField]
	private GameObject _tunnel;

	[SerializeField]
	private float _planeSpeedK;

	[SerializeField]
	private Transform _trainCamParent;

	[SerializeField]
	private GameObject _edgeBlocker;

	[SerializeField]
	private List<Transform> _availableSitList;
	[SerializeField]
	private List<Transform> _availableStandPointList;

	[SerializeField]
	private List<TextMesh> _timeTextList;

	[SerializeField]
	private List<TextMesh> _labelTextList;


	/// <summary>
	/// The cycle runs IDLE → ARRIVING_PF → WAITING → DEPARTING, then TRAVELLING → ENTERING_ST →
	/// ARRIVING_PF while the player rides, or back to IDLE when they don't.
	/// </summary>
	private STATE _state;
	private int _lineId;
	private GameMgr.DIRECTION _dir;
	private GameObject _player;

	private Transform _followCamParent;

	private float _arrivalTime;
	/// <summary>
	/// Seconds spent in the current state. Each transition resets it to zero.
	/// </summary>
	private float _currentTime;
	private float _enteringAdviceTime;

	private float _initSpeed;
	private float _endSpeed;
	/// <summary>
	/// Signed start and end coordinates along the track, relative to the parent. They are set
	/// before each platform move and read by the cubic in Update.
	/// </summary>
	private float _initDist;
	private float _endDist;
	private float _lambda;

	private float _doorTimer;

	private float _travellingTime;
	private float _openCloseAnimTime;

	private bool _locked;
	private bool _open;
	private bool _triggeringDoors;
	private bool _doorsTriggered;

	private GameObject _currentTrainDisabledCam;

	private Vector3 _dummy;

	/// <summary>
	/// Unit axis and sign of travel, derived by GetTrainDirection from the start and stop points.
	/// </summary>
	private Vector3 _trainDir;

	List<NavMeshAgent> _agentsWaitingTrainList;

	List<NavMeshAgent> _npcSitList;
	List<NavMeshAgent> _npcStandList;
	/// <summary>
	/// Seat or standing point held by each NPC on board, so NpcsLeaveTrain can return it to the
	/// matching available list.
	/// </summary>
	Dictionary<NavMeshAgent, Transform> _npcSpots;

	/// <summary>
	/// Unity calls Awake, then OnEnable (which runs Setup), then Start, so Start's reset of state
	/// and position comes last.
	/// </summary>
	void Awake()
	{
		if(Instance == null)
			Instance = this;
		
		DontDestroyOnLoad(this.gameObject);
	}
	// Use this for initialization
	void Start () {
		_state = STATE.IDLE;
		transform.position = _startPos.position;
		// Door animation length, used to start closing early enough that the doors finish about
		// when the waiting time ends.
		_openCloseAnimTime = _leftSideLeftDoors[0].GetComponent<TrainDoor>().AnimationTime;
		_player = GameObject.FindGameObjectWithTag("Player");

		_npcSitList = new List<NavMeshAgent>();
		_npcStandList = new List<NavMeshAgent>();
		_npcSpots = new Dictionary<NavMeshAgent, Transform>();
	}
	
	// Update is called once per frame
	void Update () {
		switch(_state)
		{
			case STATE.IDLE:
				{
					// Counts idle time until the scheduled arrival. CallTrain can skip this wait
					// by setting ARRIVING_PF directly.
					_currentTime += Time.deltaTime;
					if(_currentTime >= _idleTime)
					{
						_state = STATE.ARRIVING_PF;
						_currentTime = 0;
					}
				}break;
			case STATE.ARRIVING_PF:
				{

					_currentTime += Time.deltaTime;
					
					// Cubic Hermite motion along local z: position is _initDist with speed
					// _initSpeed at t=0 and reaches _endDist at rest when t=_arrivalTime. Example:
					// init 0, end 30, speed 0, T 10, t 5 gives 0.25·90 + 0.125·(−60) = 15, the
					// midpoint.
					transform.localPosition = new Vector3(transform.localPosition.x,
															transform.localPosition.y,
															_initDist + _initSpeed * _currentTime + Mathf.Pow(_currentTime, 2) / Mathf.Pow(_arrivalTime, 2) *  (-2f * _initSpeed * _arrivalTime + 3f * _endDist - 3f * _initDist)
																		     + Mathf.Pow(_currentTime, 3) / Mathf.Pow(_arrivalTime, 3) *  (_initSpeed * _arrivalTime - 2f * _endDist + 2f * _initDist));


					if(_currentTime >= _arrivalTime)
					{
						Debug.Log ("ARRIVING_PF -> WAITING");
						_initSpeed = 0;
						_state = STATE.WAITING;
						_currentTime = 0;
						_edgeBlocker.SetActive(false);
						// A door's attached door only plays its particles when the door itself has
						// a particle system.
						foreach(TrainDoor door in _leftSideLeftDoors)
						{
							if(door.GetComponentInChildren<ParticleSystem>() != null)
							{
								door.GetComponentInChildren<ParticleSystem>().Play();
								if(door.AttachedDoor.GetComponentInChildren<ParticleSystem>() != null)
								{
									door.AttachedDoor.GetComponentInChildren<ParticleSystem>().Play();
								}
							}
						}

						// Riders leave first, so the spots they free are back in the available
						// lists before waiting NPCs head to the doors.
						NpcsLeaveTrain();
						MoveNpcsToDoors();

					}
				}break;
			case STATE.WAITING:
				{
					_currentTime += Time.deltaTime;

					// Closes the doors once, _openCloseAnimTime before the wait ends. Example:
					// wait 10, animation 2 gives doors closing at 8 and the earliest departure at
					// 11.
					if(_currentTime >= _waitingTime - _openCloseAnimTime && !_doorsTriggered)
					{
						Debug.Log("About to leave, triggering doors");
						_doorsTriggered = true;
						TriggerDoors();
					}

					// Departure also needs the player aboard. Without them the train keeps waiting
					// here.
					if(_currentTime >= _waitingTime + 1 && GameMgr.Instance.OnTrain)
					{
						Debug.Log ("WAITING -> DEPARTING");
						_state = STATE.DEPARTING;
						_currentTime = 0;

						// When departure and stop share x, the track runs along z. Otherwise it
						// runs along x. The direction sign turns world offsets into signed local
						// distances.
						if(_departurePos.position.x == _stopPos.position.x)
						{
							_initDist = (_trainDir.z * (_stopPos.position.z - this.transform.parent.position.z));
							_endDist = (_trainDir.z * (_departurePos.position.z - this.transform.parent.position.z));
						}
						else
						{
							_initDist = (_trainDir.x * (_stopPos.position.x - this.transform.parent.position.x));
							_endDist = (_trainDir.x * (_departurePos.position.x - this.transform.parent.position.x));
						}

						Debug.Log("initDis: " + _initDist + "   endDist: " + _endDist);
						// Starts from rest. The random duration lands in _arrivalTime, which also
						// becomes the length of the later TRAVELLING phase.
						SetAcc(0, _departureSpeed, Random.Range(_minDepartureTime, _maxDepartureTime), Vector3.Distance(_departurePos.position, this.transform.position));
						_doorsTriggered = false;
						foreach(TrainDoor door in _leftSideLeftDoors)
						{
							if(door.GetComponentInChildren<ParticleSystem>() != null)
								door.GetComponentInChildren<ParticleSystem>().Stop();
							if(door.AttachedDoor.GetComponentInChildren<ParticleSystem>() != null)
								door.AttachedDoor.GetComponentInChildren<ParticleSystem>().Stop();
						}


						foreach(NavMeshAgent agent in _npcSitList)
						{
							// Holds seated and standing NPCs in place while the train moves.
							agent.Stop();
						}

						foreach(NavMeshAgent agent in _npcStandList)
						{
							agent.Stop();
						}

					}

				}break;
			case STATE.DEPARTING:
				{
					_currentTime += Time.deltaTime;
					
					transform.localPosition = new Vector3(transform.localPosition.x,
															transform.localPosition.y,
															_initDist + _initSpeed * _currentTime + Mathf.Pow(_currentTime, 2) / Mathf.Pow(_arrivalTime, 2) *  (-2f * _initSpeed * _arrivalTime + 3f * _endDist - 3f * _initDist)
																		     + Mathf.Pow(_currentTime, 3) / Mathf.Pow(_arrivalTime, 3) *  (_initSpeed * _arrivalTime - 2f * _endDist + 2f * _initDist));

					if(_currentTime >= _arrivalTime)
					{
						Debug.Log ("DEPARTING -> TRAvelling");
						_initSpeed = 0;
						_currentTime = 0;
						_edgeBlocker.SetActive(true);
						// Without the player the train returns to IDLE and later reruns the
						// arrival.
						if(GameMgr.Instance.OnTrain)
						{
							_state = STATE.TRAVELLING;
							
							SetTravellingEnvironment();

							// May load a new scene. The train survives it because of
							// DontDestroyOnLoad in Awake.
							SetNewStation();
						}
						else
						{
							_state = STATE.IDLE;
						}

					}
		
				}break;
			case STATE.TRAVELLING:
				{
					_currentTime += Time.deltaTime;
					// Scrolls the tunnel texture by a fixed step each frame, so the scroll rate
					// follows frame rate.
					_tunnel.renderer.sharedMaterial.mainTextureOffset += Vector2.right * _planeSpeedK;
					// _arrivalTime still holds the departure duration here.
					if(_currentTime >= _arrivalTime)
					{
						_state = STATE.ENTERING_ST;
						Debug.Log("TRAVELLING -> ENTERING");
						_currentTime = 0;
						_enteringAdviceTime = Random.Range(_minEnteringTime, _maxEnteringTime);
						// Platform distances are computed right after this call, from the start
						// and stop points.
						GetTrainPosition();
						if(_stopPos.position.x == _startPos.position.x)
						{
							_initDist = (_trainDir.z * (_startPos.position.z - this.transform.parent.position.z));
							_endDist = (_trainDir.z * (_stopPos.position.z - this.transform.parent.position.z));
						}
						else
						{
							_initDist = (_trainDir.x * (_startPos.position.x - this.transform.parent.position.x));
							_endDist = (_trainDir.x * (_stopPos.position.x - this.transform.parent.position.x));
						}
						
						Debug.Log("initDis: " + _initDist + "   endDist: " + _endDist);
						
						LevelMgr.Instance.SetStationTextures(GameMgr.Instance.CurrentStation.Id);
						LevelMgr.Instance.RespawnSignsAndTexts(GameMgr.Instance.CurrentStation.Id);

						// Arriving at the target station places the mission object.
						if(GameMgr.Instance.TargetStation.Id == GameMgr.Instance.CurrentStation.Id)
						{
							GameMgr.Instance.PlaceMissionObject();
						}

					}
				}break;
			case STATE.ENTERING_ST:
				{
					_currentTime += Time.deltaTime;
					// The tunnel keeps scrolling until the random entering time ends and the
					// platform approach begins.
					_tunnel.GetComponentInChildren<Renderer>().sharedMaterial.mainTextureOffset += Vector2.right * _planeSpeedK;

					if(_currentTime >= _enteringAdviceTime)
					{
						Debug.Log("from entering to arriving platform");
						Debug.Log("ENTERING -> ARRIVING PFORM");

						Debug.Log("initDis: " + _initDist + "   endDist: " + _endDist);
						_state = STATE.ARRIVING_PF;
						_currentTime = 0;
						// Stops the camera animation turned on in SetTravellingEnvironment.
						if(GameMgr.Instance.GameCamera.transform.parent.GetComponent<Animator>() != null)
							GameMgr.Instance.GameCamera.transform.parent.GetComponent<Animator>().enabled = false;
						else
						{
							Debug.LogWarning("______________NO ANIMATOR ATTACHED TO CAM PARENT!");
						}
						// Enters the platform at _arrivalSpeed over a random duration. The cubic
						// then brings the train to rest at _endDist.
						SetAcc(_arrivalSpeed, 0, Random.Range(_minArrivalT, _maxArrivalT), Vector3.Distance(_stopPos.position, this.transform.position));
						
					}
				}break;
			default:break;
		}
	}
	void OnEnable()
	{
		Setup ();
	}
	
	/// <summary>
	/// Stores speed and duration for the cubic in Update and resets the clock. The cubic ignores
	/// endVel and dist. _acc is 2·(3·dist − 2·v0·T)/T², the cubic's starting acceleration for that
	/// distance. _lambda is built from the same terms.
	/// </summary>
	private void SetAcc(float initVel, float endVel, float time, float dist)
	{
		Debug.Log("_ _ _ _ * * * * Set Acc with dist : " + dist);

		_initSpeed = initVel;
		_endSpeed = endVel;
		_arrivalTime = time;

		_currentTime = 0;
		
		_acc = 2 * (-2f * _initSpeed * _arrivalTime + 3f * dist) / Mathf.Pow(_arrivalTime, 2);
		_lambda = 6 * (_initSpeed * _arrivalTime - 2f  * dist) / Mathf.Pow(_arrivalTime, 2);
	}

	/// <summary>
	/// Plays the named arrival clip at the train after the delay.
	/// </summary>
	private IEnumerator PlayDelayedSound(float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioController.Play("tren_llegando", transform);
	}

	/// <summary>
	/// Resets the tunnel scroll and turns on the camera-parent Animator. That Animator must exist,
	/// since nothing is checked here.
	/// </summary>
	private void SetTravellingEnvironment()
	{
		_tunnel.renderer.sharedMaterial.mainTextureOffset = Vector2.zero;

		Debug.Log("Attemtpting to cam noise"+GameMgr.Instance.GameCamera.transform.parent.name);
		GameMgr.Instance.GameCamera.transform.parent.GetComponent<Animator>().enabled = true;
	}

	/// <summary>
	/// Called from OnEnable: places the train at the start and readies a random-length arrival from
	/// _arrivalSpeed to rest.
	/// </summary>
	private void Setup()
	{
		_state = STATE.IDLE;
		_open = true;

		transform.position = _startPos.position;
		SetAcc(_arrivalSpeed, 0, Random.Range(_minArrivalT, _maxArrivalT), Vector3.Distance(_stopPos.position, this.transform.position));



 	}
	/// <summary>
	/// Does nothing unless the player is on the train. Detaching gives the camera back to the
	/// player's pivot.
	/// </summary>
	private void AttachCameraToTrain(bool attach)
	{
		Debug.Log("Attempting to attach cam");
		if(GameMgr.Instance.OnTrain)
		{
			if(attach)
					GameMgr.Instance.GameCamera.transform.parent = _trainCamParent;
			else
					GameMgr.Instance.GameCamera.transform.parent = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().CameraPivot.transform;
		}
		else
		{
			Debug.Log("Player isn't on TRAINNNN ! ! ! ! ! ! ! ! !");
		}
	}

	private void SetNewStation()
	{
		int stationIndex = -1;

		// FindIndex returns −1 when the current station isn't in the line, so the increment then
		// picks the first station. The current station must not be the line's last, or the index
		// runs past the list.
		stationIndex = GameMgr.Instance.CurrentLine.StationsList.FindIndex(s => s == GameMgr.Instance.CurrentStation);

		Debug.Log("ST index: "+stationIndex);
		GameMgr.Instance.CurrentStation = GameMgr.Instance.CurrentLine.StationsList[++stationIndex];
		Debug.Log("ST index after get new current st: "+stationIndex);
		//current station type

		STATION_TYPE newStationType = LevelMgr.Instance.StationBuildDataList.Find(sD => sD.StationId == GameMgr.Instance.CurrentStation.Id).StationType;

		Debug.Log("Current station: " + GameMgr.Instance.CurrentStation.Name + "id-" + GameMgr.Instance.CurrentStation.Id + " sType: "+GameMgr.Instance.PreviousSType);
		Debug.Log("Target station: " + GameMgr.Instance.TargetStation.Name + "id-" + GameMgr.Instance.TargetStation.Id);
		//if the station type is the same we don't need to load a new level, just reset the station texts
		
		if(newStationType == GameMgr.Instance.PreviousSType)
		{
			int currentStId = GameMgr.Instance.CurrentStation.Id;

			Debug.Log("Reaching a new station with same stype: reseting Station Signs");
			
			foreach(GameObject sign in GameObject.FindGameObjectsWithTag("LineSign"))
				sign.GetComponent<ArrowSign>().Setup();
			foreach(GameObject sign in GameObject.FindGameObjectsWithTag("Sign"))
				sign.GetComponent<Cartel>().Setup(GameMgr.Instance.CurrentLine.Id, currentStId);
		}
		else//we need to laod a new level
		{
			// Before the scene changes, NPCs and continuous spawning stop. The scene named after
			// the new station type is loaded, and that type is recorded for the next comparison.
			NPCMgr.Instance.StopAll();
			NPCMgr.Instance.TurnContiniousNPCSpawnOn(false);
			NPCMgr.Instance.SecurityMan.Stop();

			Debug.Log("____Attempting to load ->   " + newStationType.ToString());
			Application.LoadLevel(newStationType.ToString());
			GameMgr.Instance.PreviousSType = newStationType;
		}


	}

	/// <summary>
	/// Asks the first tagged spawner whose line and direction match the target to spawn its train.
	/// </summary>
	private void GetTrainPosition()
	{
		TrainSpawner trainSpawner = null;

		foreach(GameObject spawner in GameObject.FindGameObjectsWithTag("TrainSpawner"))
		{
			trainSpawner = spawner.GetComponent<TrainSpawner>();
			if(trainSpawner.TrainLineId == GameMgr.Instance.TargetLine.Id && 
			   trainSpawner.TrainDir == GameMgr.Instance.TargetDirection)
			   {
					trainSpawner.SpawnTrain();	
					break;
			   }
		}
	}

	/// <summary>
	/// Points closer than 0.1 on x mean travel along z, and closer than 0.1 on z mean along x.
	/// _endDist gets the signed gap along that axis. Unaligned points only log an error and leave
	/// both fields unchanged.
	/// </summary>
	private void GetTrainDirection(Vector3 startPos, Vector3 stopPos)
	{
		if(Mathf.Abs(stopPos.x - startPos.x) < 0.1f)
		{
			_endDist = (stopPos.z - startPos.z);
			_trainDir = stopPos.z - startPos.z > 0 ? new Vector3(0,0,1) : new Vector3(0,0,-1);
		}
		else if(Mathf.Abs(stopPos.z - startPos.z) < 0.1f)
		{
			_endDist = (stopPos.x - startPos.x);
			_trainDir = stopPos.x - startPos.x > 0 ? new Vector3(1,0,1): new Vector3(-1,0,1);
		}
		else
		{
			Debug.LogError("Err: train position points must be aligned in X or Z : " + startPos + "    "+stopPos);
		}
	}

	/// <summary>
	/// Checks in order: mission type, line, then direction. The first failure reads a message
	/// aloud. Only full success marks the player aboard and parents player and camera to the train,
	/// so they move with it.
	/// </summary>
	public void PlayerOnBoard()
	{
		if(GameMgr.Instance.CurrentMissionObjective.Type != GameMgr.MISSION_TYPE.MOBILITY)
		{
			
			UIHelper.Instance.ReadText(new IntStringKeyPair(0, "Tenemos que terminar la misión que tenemos antes de abandonar esta estación"), UIHelper.TEXT_TYPE.NF);
		}
		else if(_lineId != GameMgr.Instance.TargetLine.Id)
		{
			Debug.Log("* * * * WRONG LINE * * * *");
			UIHelper.Instance.ReadText(new IntStringKeyPair(0, "Creo que esta no es la línea correcta"), UIHelper.TEXT_TYPE.NF);
		}
		else if(_dir != GameMgr.Instance.TargetDirection)
		{
			Debug.Log("* * * * WRONG DIRECTION * * * *");
			UIHelper.Instance.ReadText(new IntStringKeyPair(0, "Creo que debemos ir al andén opuesto"), UIHelper.TEXT_TYPE.NF);
		}
		else
		{
			Debug.Log("Ooooooon Booard!!");
			GameMgr.Instance.OnTrain = true;
			_player.transform.parent = transform;
			GameMgr.Instance.GameCamera.transform.parent = _trainCamParent;
		}
	}

	/// <summary>
	/// Reverses PlayerOnBoard: clears the flag, unparents the player and returns the camera to the
	/// player's pivot.
	/// </summary>
	public void PlayerExitsTrain()
	{
		Debug.Log("Player exits");
		GameMgr.Instance.OnTrain = false;
		_player.transform.parent = null;
		GameMgr.Instance.GameCamera.transform.parent = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().CameraPivot.transform;
	}




	/// <summary>
	/// Coroutine: shows the next-train countdown, waits, shows the arrival text, then starts
	/// ARRIVING_PF directly and plays the sound 2 seconds later.
	/// </summary>
	public IEnumerator CallTrain(float delay)
	{

		foreach(TextMesh text in _labelTextList)
		{
			text.text = "Próximo tren en";
		}

		foreach(TextMesh text in _timeTextList)
		{
			text.text = "1 minuto";
		}

			
		yield return new WaitForSeconds(delay);

		foreach(TextMesh text in _labelTextList)
		{
			text.text = "Tren entrando en";
		}
		
		foreach(TextMesh text in _timeTextList)
		{
			text.text = "la estación";
		}


		_state = STATE.ARRIVING_PF;

		StartCoroutine(PlayDelayedSound(2));
	}

	public void LockTrain(bool locked = true)
	{
		_locked = locked;
	}

	/// <summary>
	/// Closes every door by default. Passing false opens them.
	/// </summary>
	public void TriggerDoors(bool close = true)
	{
		if(close)
		{
			foreach(TrainDoor door in _leftSideLeftDoors)
			{
				door.CloseDoor();
			}
		}
		else
		{
			foreach(TrainDoor door in _leftSideLeftDoors)
			{
				door.OpenDoor();
			}
		}
	}

	/// <summary>
	/// PlayerOnBoard compares these with the target line and direction.
	/// </summary>
	public void SetTrainLine(int lineId, GameMgr.DIRECTION dir)
	{
		_lineId = lineId;
		_dir = dir;
	}

	/// <summary>
	/// Replaces the three track points and recomputes _trainDir and _endDist from start and stop.
	/// </summary>
	public void SetTrainPositions(Transform startPosTf, Transform stopPosTf, Transform departurePosTf)
	{
		Debug.Log("¬¬¬¬¬____¬¬¬¬¬¬¬¬_____Set train positions!¬¬¬¬¬¬____¬¬¬¬¬");
		_startPos = startPosTf;
		_stopPos = stopPosTf;
		_departurePos = departurePosTf;
		GetTrainDirection(_startPos.position, _stopPos.position);
	}

	/// <summary>
	/// Creates the queue on first use and gives the NPC a reference to this train.
	/// </summary>
	public void AddNpcToWaitingQueue(NavMeshAgent agent)
	{
		if(_agentsWaitingTrainList == null)
		{
			_agentsWaitingTrainList = new List<NavMeshAgent>();
		}
		_agentsWaitingTrainList.Add(agent);

		agent.GetComponent<NonPlayableCharacter>().SetTrain(this);
		Debug.Log("_agentsWaitingTrainList.Count " + _agentsWaitingTrainList.Count);
	}

	public void MoveNpcsToDoors()
	{
		if(_agentsWaitingTrainList == null)
		{
			return;
		}
		Debug.Log(" (1)  --                            --  Moving NPCs to doors");
		NonPlayableCharacter npc;
		int doorIndex = -1;

		foreach(NavMeshAgent agent in _agentsWaitingTrainList)
		{
			npc = agent.GetComponent<NonPlayableCharacter>();

			// Each agent goes to the rally point of a randomly chosen door, so several can pick
			// the same door.
			doorIndex = Random.Range(0, _leftSideLeftDoors.Count);

			npc.Move(_leftSideLeftDoors[doorIndex].GetComponentInChildren<InteractiveObj>().RalyPoint.gameObject.transform.position);


			Debug.Log(" (1b)  --                            --  distance to Door " + agent.remainingDistance);
		}
		// Empties the queue so each NPC is sent once per arrival.
		_agentsWaitingTrainList.Clear();
	}

	public void MoveNpcInsideTrain(NonPlayableCharacter npc)
	{
		int spotIndex = -1;
		// Takes a seat with 30% chance when one is free, otherwise a standing point. With none
		// free the NPC gets no spot. A taken spot leaves its list and is recorded in _npcSpots.
		if(_availableSitList.Count > 0 && Random.Range(0, 1f) < 0.3f)
		{
			spotIndex = Random.Range(0, _availableSitList.Count);
			npc.Move(_availableSitList[spotIndex].transform.position);
			_npcSitList.Add(npc.GetComponent<NavMeshAgent>());
			_npcSpots[npc.GetComponent<NavMeshAgent>()] = _availableSitList[spotIndex];
			_availableSitList.RemoveAt(spotIndex);
		}
		else if(_availableStandPointList.Count > 0)
		{
			spotIndex = Random.Range(0, _availableStandPointList.Count);
			npc.Move(_availableStandPointList[spotIndex].transform.position);
			_npcStandList.Add(npc.GetComponent<NavMeshAgent>());
			_npcSpots[npc.GetComponent<NavMeshAgent>()] = _availableStandPointList[spotIndex];
			_availableStandPointList.RemoveAt(spotIndex);
		}
	}

	public void NpcsLeaveTrain()
	{
		int spawnIndex = -1;
		int randomCount = -1;

		// Every standing NPC heads to a random spawn entry and its spot returns to the available
		// list.
		foreach(NavMeshAgent agent in _npcStandList)
		{
			spawnIndex = Random.Range(0, NPCMgr.Instance.NpcSpawnEntry.Length);
			agent.SetDestination(NPCMgr.Instance.NpcSpawnEntry[spawnIndex].transform.position);
			_availableStandPointList.Add(_npcSpots[agent]);
		}

		_npcStandList.Clear();

		// About 20% of seated NPCs, the first in the list, stay aboard. Example: 7 seated gives
		// RoundToInt(1.4) = 1 staying and 6 leaving, with their seats returned.
		randomCount = Mathf.RoundToInt(_npcSitList.Count * 0.2f);

		for(int i = randomCount; i < _npcSitList.Count; ++i)
		{
			spawnIndex = Random.Range(0, NPCMgr.Instance.NpcSpawnEntry.Length);
			_npcSitList[i].SetDestination(NPCMgr.Instance.NpcSpawnEntry[spawnIndex].transform.position);
			_availableSitList.Add(_npcSpots[_npcSitList[i]]);
		}

		_npcSitList.RemoveRange(randomCount, _npcSitList.Count - randomCount);
	}
}
