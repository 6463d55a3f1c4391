/*
 * Drives one clickable scene object. Once the player controller has selected it and the player's
 * collider reaches its trigger, PerformBehaviour runs the branch for its inspector type: observing
 * through a fixed camera, starting a dialogue, sitting, sending a nav agent away, opening a train
 * door or collecting a quest item. Timed states are kept in flags: Update advances the sit and
 * stand timers, and FixedUpdate watches the left mouse button to end observing or to start
 * standing up. A train seat goes from PerformBehaviour to Update (camera attached after the sit
 * time), then FixedUpdate (stand begins), then Update again (camera and collider restored).
 */
using UnityEngine;

/// <summary>
/// The train seat branch disables this collider and Update re-enables it, and the trigger callbacks
/// depend on it, so the component must be present.
/// </summary>
[RequireComponent(typeof(Collider))]
public class InteractiveObj : MonoBehaviour {

      // ATTRIBUTES
      #region ATTRIBUTES
     [SerializeField] private I_TYPE _type;
     [SerializeField] private ACTION_TYPE _aType;
     [SerializeField] private DIALOGUE_NPC_TYPE _dialogueNpcType;
     /// <summary>
     /// Read only by RalyPoint for train doors; every other type uses _ralyPoint alone.
     /// </summary>
     [SerializeField] private Transform _ralyPoint;
     [SerializeField] private Transform _ralyPoint2;
     /// <summary>
     /// Camera parent and target when observing and on a train seat; its first child is where the
     /// seated camera is attached.
     /// </summary>
     [SerializeField] private GameObject _camAnchor;
     /// <summary>
     /// Where the player is placed when observing or talking.
     /// </summary>
     [SerializeField] private GameObject _lookingPos;
     [SerializeField] private GameObject _questObjReward;
     [SerializeField] private int _id;                                                  // There can be more than one reference to the same micromission
     [SerializeField] private float _arrivalMinDist;
     /// <summary>
     /// Seconds Update waits after a train sit begins before moving the camera to the seat;
     /// _standAnimTime works the same way for standing up.
     /// </summary>
     [SerializeField] private float _sitAnimTime;
     [SerializeField] private float _standAnimTime;
     [SerializeField] private bool  _isTrainCam;
     [SerializeField] private int _dialogueId;
     [SerializeField] private GameObject _trainCamAnchor;

     // Internal
     private GameObject _playerCam;
     private GameObject _reward;
     private GameObject _playerUI;
     private PlayerController _playerC;
     private NavMeshAgent _meshAgent;
     /// <summary>
     /// Seconds elapsed in the current sit or stand transition, reset to zero when each one begins.
     /// </summary>
     private float _currentTime;
     /// <summary>
     /// Set while observing; FixedUpdate clears it on the next left mouse press and gives back the
     /// camera and control.
     /// </summary>
     private bool _isLooking;
     private bool _clicked;
     private bool _moving;
     /// <summary>
     /// _sitting, _sat and _standing step through the train seat in order: sitting until the timer
     /// passes _sitAnimTime, seated until the mouse is pressed, then standing until _standAnimTime
     /// passes.
     /// </summary>
     private bool _sitting;
     private bool _sat;
     private bool _standing;
     private bool _showingReward;
     private Transform _lastCamParent;

     private int _value;
     private float _speed;
      #endregion
      // *********************

      public enum I_TYPE
      {
            PICKABLE,
            DIALOGUE,
            QUEST,
            OBSERVABLE,
            COSTUME,
            ACTIONABLE,
            LITTERBIN
      }

      public enum ACTION_TYPE
      {
            STATION_SIT,
            TRAIN_SIT,
            STAND_UP,
            MOVE_AWAY,
            TRIGGER,
            TRAIN_DOOR
      }

      public enum DIALOGUE_NPC_TYPE
      {
            STANDARD,
            INFO,
            SECURITY
      }

      // PUBLIC METHODS
      #region PUBLIC METHODS

      // Use this for initialization
      void Start ()
      {
            // Cached once; every branch of PerformBehaviour and both trigger callbacks use it.
            _playerC = GameObject.FindGameObjectWithTag( "Player" ).GetComponent<PlayerController>();

            // Logs when the Player-tagged object has no PlayerController.
            if ( _playerC == null )
            {
                  Debug.LogError( "Couldn't find the player!" );
            }
      }
	
      // Update is called once per frame
      void Update ()
      {
            // _sitting is checked first, so a stand transition is only timed once sitting has
            // finished.
            if ( _sitting )
            {
            _currentTime += Time.deltaTime;
                  if ( _currentTime >= _sitAnimTime )
                  {
                        // The camera found here is kept in _playerCam and reused by the stand-up
                        // branch, so this step must run before standing can begin.
                        _playerCam = GameObject.FindGameObjectWithTag( "GameCamera" );
                        Debug.Log( "(TRAIN) Attaching cam to " + _camAnchor.transform.GetChild( 0 ).transform );
                        // Parenting to the anchor's first child keeps the camera with the seat
                        // while SetCam aims at the anchor with free rotation; with _sitAnimTime at
                        // 1.5, this runs on the first frame the timer reaches 1.5.
                        _playerCam.GetComponent<GameCamera>().SetParent( _camAnchor.transform.GetChild( 0 ).transform);                  
                        _playerCam.GetComponent<GameCamera>().SetCam( _camAnchor.transform, GameCamera.CAM_MODE.Fixed_Free_Rot );
                        _sitting = false;
                        _sat = true;
                  }
            }
            else if ( _standing )
            {
            _currentTime += Time.deltaTime;
                  if ( _currentTime >= _standAnimTime )
                  {
                        // The camera is handed back in Follow mode and the collider re-enabled, so
                        // the seat can be used again only after standing has fully played.
                        _playerCam.GetComponent<GameCamera>().RecoverCam();
                        _playerCam.GetComponent<GameCamera>().SetCam( _camAnchor.transform, GameCamera.CAM_MODE.Follow );
                        _standing = false;
                        GetComponent<Collider>().enabled = true;
                  }
            }
      }

      /// <summary>
      /// Polls the held left mouse button; observing is checked before the seated state, so one
      /// press ends at most one of them per step.
      /// </summary>
      void FixedUpdate ()
      {
            if ( _isLooking && Input.GetMouseButton( 0 ) )
            {
                  _isLooking = false;
                  _playerCam.GetComponent<GameCamera>().RecoverCam();
                  _playerC.Lock( false );
            }
            else if ( _sat && Input.GetMouseButton( 0 ) )
            {
                  // Resets the timer that Update compares with _standAnimTime.
                  _standing = true;
                  _sat = false;
                  _currentTime = 0f;
            }



      }



      /// <summary>
      /// Runs the action for this object's inspector type; the trigger callbacks call it after
      /// clearing the player's selection, so it runs once per selection.
      /// </summary>
      public void PerformBehaviour ()
      {

            switch ( _type )
            {
                  case I_TYPE.OBSERVABLE:
                        _playerCam = GameObject.FindGameObjectWithTag( "GameCamera" );
                  
                        // The camera is parented to the anchor and held without rotation while the
                        // player is moved to the viewing spot and locked; FixedUpdate undoes this
                        // on the next click.
                        _playerCam.transform.parent = _camAnchor.transform;
                        _playerCam.GetComponent<GameCamera>().SetCam(_camAnchor.transform, GameCamera.CAM_MODE.Fixed_No_Rot);
                        _playerCam.GetComponent<GameCamera>().SetObservingCam();
                        _playerC.transform.position = _lookingPos.transform.position;
                        _playerC.Lock( true );
                        _isLooking = true;
                        _clicked = false;
                        break;
                        
                  case I_TYPE.PICKABLE:
                        Debug.Log( "Picking " + gameObject.name + " with value: " + _value  );
                        // Picking up destroys the object at once, so it cannot be triggered again.
                        Destroy( gameObject );
                        break;

                  case I_TYPE.DIALOGUE:
                        Debug.Log( "Dialogue interactive object" );

                        // The player stays locked for the dialogue; nothing in this class unlocks
                        // it for dialogues.
                        _playerC.Lock( true );
                        switch ( _dialogueNpcType )
                        {
                              case DIALOGUE_NPC_TYPE.STANDARD:
                                    break;

                              case DIALOGUE_NPC_TYPE.INFO:
                                    Debug.Log("ROTATEEEEEEEEEEEEEEEEEEEEEEEEEEEE");
                                    // An info NPC spins 1080 degrees, three full turns, over two
                                    // seconds.
                                    iTween.RotateAdd(gameObject, iTween.Hash("amount", new Vector3(0, 1080, 0), "time",2f, "easetype", iTween.EaseType.easeInOutBack));
                                    break;

                              case DIALOGUE_NPC_TYPE.SECURITY:
                                    transform.LookAt( _playerC.transform);
                                    // A security NPC faces the player, halts its nav agent and
                                    // reports the encounter to the player controller.
                                    GetComponent<NavMeshAgent>().Stop();
                                    _playerC.SecurityReached();
                                    break;
                        }
                        _playerC.transform.position = _lookingPos.transform.position;
                        // The player is moved to the talk spot before the dialogue for _dialogueId
                        // is set up.
                        DialogueMgr.Instance.SetUp( _dialogueId );
                        break;

                  case I_TYPE.QUEST:
                        InteractiveObj mSObj = GameMgr.Instance.CurrentMissionObject.GetComponent<InteractiveObj>();

                        // Only an object whose id matches the current mission object's id shows a
                        // reward; for any other id nothing happens.
                        if ( mSObj.Id == _id )                 // All quest objects are linked to a mission, but one or more of them need to be checked
                        {     
                              ShowReward();
                              Debug.Log( "Quest object -" + gameObject.name + "- collected !!" );
                        }
                        break;

                  case I_TYPE.COSTUME:
                        GameMgr.Instance.CostumePickedUp();
                        break;

                  case I_TYPE.ACTIONABLE:
                        switch ( _aType ) {

                              case ACTION_TYPE.MOVE_AWAY:
                                    _meshAgent = GetComponent<NavMeshAgent>();
                                    if ( _meshAgent != null )
                                    {
                                          // The agent walks to the rally point; without an agent
                                          // only an error is logged.
                                          _meshAgent.destination = _ralyPoint.position;
                                    }
                                    else
                                    {
                                          Debug.LogError( "·There's no NavMeshAgent attached!" );
                                    }

                                    break;

                              case ACTION_TYPE.STATION_SIT:
                                    Debug.Log( "Sit true" );
                                    _playerC.Sit( true );
                                    break;

                              case ACTION_TYPE.TRAIN_SIT:
                                    _sitting = true;
                                    _currentTime = 0f;
                                    _playerC.Sit( true );                                                                                      // Sit and look the window
                                    // Disabled so the trigger callbacks cannot fire again while
                                    // seated; Update re-enables it after standing.
                                    GetComponent<Collider>().enabled = false;
                                    _playerCam = GameObject.FindGameObjectWithTag( "GameCamera" );
                                   
                                    // SetTrainCam runs at once, while Update attaches the camera
                                    // to the seat only after _sitAnimTime.
                                    _playerCam.GetComponent<GameCamera>().SetTrainCam();
                                    break;

                              case ACTION_TYPE.TRIGGER:
                                    break;

                              case ACTION_TYPE.TRAIN_DOOR:            // Both, enter & exit, actions are performed on the door triggerers prefabs
                                    // The door behaviour itself is on the TrainDoor component of
                                    // this object's parent.
                                    Debug.Log( "Trigerring TrainDoor comp. . ." );
                                    ( transform.parent  ).GetComponent<TrainDoor>().TriggerDoor();
                                    break;
                              default:

                                    break;
                        }
                        break;

                  default:
                        break;


            }
      }
      #endregion
	// *********************

      // PRIVATE METHODS
      #region PRIVATE METHODS


      private void ShowReward ()
      {
            // The reward spawns two units above and half a unit in front of this object, at (0, 2,
            // 0.5) for an object at the origin facing world forward, and is parented so it moves
            // with it.
            _reward = (GameObject)Instantiate(_questObjReward, transform.position + transform.up * 2 + transform.forward * 0.5f, Quaternion.identity);
            _reward.transform.parent = transform;
            // Tweens the local y to 3 over three seconds, back and forth; on completion iTween
            // calls RewardEnded on this object.
            iTween.MoveTo(_reward, iTween.Hash("y", 3f, "time", 3f, "isLocal", true, "looptype", iTween.LoopType.pingPong, "easeType", iTween.EaseType.easeInCirc,
            "oncomplete", "RewardEnded", "oncompletetarget", gameObject ) );
      }

      /// <summary>
      /// Ends the current mission and destroys the quest object along with the reward parented to
      /// it.
      /// </summary>
      public void RewardEnded ()
      {
            GameMgr.Instance.EndMission();
            Destroy( gameObject );
      }
      #endregion
      // *********************

      // GETTERS & SETTERS
      #region GETTERS & SETTERS
      public I_TYPE Type
      {
            get { return _type; }
            private set { _type = value; }
      }

      public ACTION_TYPE ActionType
      {
            get { return _aType; }
            private set { _aType = value; }
      }

      public DIALOGUE_NPC_TYPE NpcType
      {
            get { return _dialogueNpcType; }
            private set { _dialogueNpcType = value; }
      }

      public Transform RalyPoint
      {
            get { 
                  
                  // Train doors return whichever rally point is closer to the player, with ties
                  // going to the second: distances 3 and 5 give _ralyPoint, 4 and 4 give
                  // _ralyPoint2.
                  if ( _type == I_TYPE.ACTIONABLE && _aType == ACTION_TYPE.TRAIN_DOOR )          // Doors have two ralypoints
                  {
                        Vector3 playerPos = GameObject.FindGameObjectWithTag( "Player" ).transform.position;
                        if ( Vector3.Distance( playerPos, _ralyPoint.position ) <
                                  Vector3.Distance( playerPos, _ralyPoint2.position ) )
                        {
                              return _ralyPoint;
                        }
                        else
                        {
                              return _ralyPoint2;
                        }

                  }
                  else
                  {
                        return _ralyPoint;
                  }
            }
            private set { _ralyPoint = value; }
      }

      public Vector3 LookingPoint
      {
            // Returns Vector3.zero when no looking position is assigned.
            get { if ( _lookingPos != null )
                  {
                        return _lookingPos.transform.position;
                  }
                  else
                  {
                        return Vector3.zero;
                  }
            }
      }

      public bool Picked { get; set; }
      /// <summary>
      /// _clicked is cleared when observing starts; no other code in this class reads it.
      /// </summary>
      public bool Clicked { get { return _clicked; } set { _clicked = value; } }
      public int Id { get { return _id; } set { _id = value; } }
      public Transform PickerTarget { get; set; }
      #endregion
      // *********************

      // EVENT-TRIGGERED METHODS
      #region EVENT-TRIGGERED METHODS
      void OnTriggerEnter ( Collider other )
      {
            Debug.Log( "Interactive Trigger entered: " + other.gameObject.name + "with playerIOBJ" + _playerC.IObj );
            // Acts only when the player controller has selected this object and the entering
            // collider is the player; clearing the selection first stops OnTriggerStay from
            // running the behaviour a second time.
            if ( _playerC.IObj == this && other.CompareTag( "Player" ) )
            {
                  _playerC.IObj = null;
                  PerformBehaviour();
            } else
            {
                  Debug.Log( "target was: " + other.name );
            }
            
      }

      void OnTriggerStay ( Collider other )
      {                                          // Non-picked object click-finished
            // Covers the player already standing inside the trigger when this object gets
            // selected, since OnTriggerEnter will not fire again until they leave.
            if ( _playerC.IObj == this && other.CompareTag( "Player" ) )
            {
                  _playerC.IObj = null;
                  PerformBehaviour();
            }

      }
      #endregion

      // *********************
}
