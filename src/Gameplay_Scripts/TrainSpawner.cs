/*
 * Spawns or repositions the train when the player enters this trigger from above, and passes it
 * this spawner's line, direction and path transforms. NPC agents that enter from above are queued
 * and handed to the train's GameTrain. This happens at once if the spawner already has a train,
 * otherwise on the next spawn. After a spawn the collider is disabled, and Update re-enables it
 * once _reactivationTime has passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainSpawner : MonoBehaviour {
    
    [SerializeField]
    private int _lineId;

    [SerializeField]
    private GameMgr.DIRECTION _targetDir;

    [SerializeField]
    private Transform _trainSpawnTransform;

    [SerializeField]
    private Transform _trainPlatformPosTransform;

    [SerializeField]
    private Transform _trainExitPosTransform;

    [SerializeField]
    private float _reactivationTime;

    [SerializeField]
    private float _callingTime;

    private float _currentTime;
    private bool _waiting;

    private GameObject _train;

    /// <summary>
    /// Agents that arrived before this spawner had a train; the list is emptied each time they are
    /// handed over.
    /// </summary>
    private List<NavMeshAgent> _waitingNpcList;

    public int TrainLineId
    {
        get { return _lineId; }
        private set { _lineId = value; }
    }

    public GameMgr.DIRECTION TrainDir
    {
        get { return _targetDir; }
        private set { _targetDir = value; }
    }

    // Use this for initialization
    void Start()
    {
        _currentTime = 0.0f;
        _waiting = false;
        _waitingNpcList = new List<NavMeshAgent>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!_waiting)
            return;

        // Nothing in this class clears _waiting, so after the delay the collider is enabled every
        // frame until the next SpawnTrain resets the timer. With _reactivationTime 10, it reopens
        // 10 s after spawning.
        _currentTime += Time.deltaTime;
        if (_currentTime >= _reactivationTime)
        {
            collider.enabled = true;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only colliders above the spawner's own y count, e.g. a player at y 2 over a spawner at y
        // 0.
        if(other.CompareTag("Player") && other.transform.position.y > transform.position.y)
        {
            SpawnTrain();
        }
        else if(other.CompareTag("NPC") && other.transform.position.y > transform.position.y)
        {
                Debug.Log("Trying to add to waiting list the npc: " + other.name);
                other.gameObject.GetComponent<NavMeshAgent>();
                _waitingNpcList.Add(other.gameObject.GetComponent<NavMeshAgent>());
                // With a train already present, the queue is flushed straight to it instead of
                // waiting for SpawnTrain.
                if (_train != null)
                {
                    foreach (NavMeshAgent n in _waitingNpcList)
                    {
                        _train.GetComponentInChildren<GameTrain>().AddNpcToWaitingQueue(n);
                    }
                    _waitingNpcList.Clear();
                }
        }
    }

    public void SpawnTrain()
    {
        Debug.Log("________________________________Spawn train!!!!!_____________________________________");
        // If a Train-tagged object exists, the train stored in GameMgr is moved to the spawn point
        // instead of a new one being instantiated.
        if (GameObject.FindGameObjectWithTag("Train") != null)
        {
            Debug.Log("Train was already spawned, gicving it spawner rot and pos");
            GameMgr.Instance.Train.transform.position = _trainSpawnTransform.position;
            GameMgr.Instance.Train.transform.rotation = _trainSpawnTransform.rotation;
        }
        else
        {
            GameMgr.Instance.Train = (GameObject)Instantiate(Resources.Load("Tr_Train"), _trainSpawnTransform.position, _trainSpawnTransform.rotation);
        }
        _train = GameMgr.Instance.Train;
        // Disabling the trigger stops repeat spawns until Update turns it back on.
        collider.enabled = false;

        _currentTime = 0.0f;
        _waiting = true;

        GameMgr.Instance.Train.GetComponentInChildren<GameTrain>().SetTrainLine(_lineId, _targetDir);
        GameMgr.Instance.Train.GetComponentInChildren<GameTrain>().SetTrainPositions(_trainSpawnTransform,_trainPlatformPosTransform, _trainExitPosTransform);
        
        // Queued agents are handed over only after the line and positions have been set.
        foreach (NavMeshAgent n in _waitingNpcList)
        {
            GameMgr.Instance.Train.GetComponentInChildren<GameTrain>().AddNpcToWaitingQueue(n);
                        
        }
        _waitingNpcList.Clear();
    }
}
