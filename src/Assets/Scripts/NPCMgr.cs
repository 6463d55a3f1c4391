/*
 * Keeps a single manager across scene loads that recycles the NPCs found among its children:
 * inactive ones wait in _pool and spawned ones are tracked in _activeNpcs. SpawnNPC moves a random
 * pooled NPC to a random spawn point, so ScanSceneForNpcPoints must fill _npcSpawnEntry first.
 * NPCs enter the level through SpawnInitialNPCS or, while continuous spawning is on, one per
 * interval from Update. ReturnNPCToPool undoes a spawn, and RespawnNPCS swaps every NPC for a
 * fresh copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCMgr : MonoBehaviour {

    public static NPCMgr Instance;

    [SerializeField]
    private SecurityMan _securityMan;

    [SerializeField]
    private GameObject _informationNpc;

    [SerializeField]
    private int _initialNpcs;

    [SerializeField]
    private float _spawnInterval;

    private GameObject[] _npcSpawnEntry;
    private List<NPCBehaviour> _pool;
    private List<NPCBehaviour> _activeNpcs;
    private bool _continuousSpawn;
    private float _spawnTimer;

    public SecurityMan SecurityMan
    {
        get { return _securityMan; }
        set { _securityMan = value; }
    }

    public GameObject InformationNpc
    {
        get { return _informationNpc; }
        set { _informationNpc = value; }
    }

    public GameObject[] NpcSpawnEntry
    {
        get { return _npcSpawnEntry; }
        set { _npcSpawnEntry = value; }
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        if (Instance == null)
        {
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
        // Passing true includes inactive children, so NPCs disabled in the scene still start in
        // the pool.
        _pool = new List<NPCBehaviour>(GetComponentsInChildren<NPCBehaviour>(true));
        _activeNpcs = new List<NPCBehaviour>();
    }

    void Update()
    {
        if (!_continuousSpawn)
        {
            return;
        }
        _spawnTimer += Time.deltaTime;
        // The timer resets to zero instead of subtracting the interval, so each frame's overshoot
        // is dropped; with an interval of 2, a frame reaching 2.3 restarts at 0, not 0.3.
        if (_spawnTimer >= _spawnInterval)
        {
            _spawnTimer = 0f;
            SpawnNPC();
        }
    }

    public void ScanSceneForNpcPoints()
    {
        _npcSpawnEntry = GameObject.FindGameObjectsWithTag("NpcSpawnStation");
        Debug.Log("NPC spawn points found: " + _npcSpawnEntry.Length);
    }

    public void SpawnInitialNPCS()
    {
        for (int i = 0; i < _initialNpcs; i++)
        {
            SpawnNPC();
        }
    }

    public void TurnContiniousNPCSpawnOn(bool on)
    {
        _continuousSpawn = on;
        // Restarting the timer means the first spawn after switching on comes a full interval
        // later.
        _spawnTimer = 0f;
    }

    public void RespawnNPCS()
    {
        for (int i = 0; i < _pool.Count; i++)
        {
            // Entries are replaced in place because Renew destroys the old object; the copies of
            // these inactive NPCs stay inactive.
            _pool[i] = Renew(_pool[i]);
        }
        for (int i = 0; i < _activeNpcs.Count; i++)
        {
            _activeNpcs[i] = Renew(_activeNpcs[i]);
            // Active NPCs are re-placed and re-enabled, so the new scene's spawn points must
            // already be scanned.
            PlaceAtSpawnPoint(_activeNpcs[i]);
            _activeNpcs[i].Group = NPCBehaviour.NPCGROUP.LEVEL;
            _activeNpcs[i].gameObject.SetActive(true);
        }
    }

    public void StopAll()
    {
        foreach (NPCBehaviour npc in _activeNpcs)
        {
            npc.GetComponent<NavMeshAgent>().Stop();
        }
    }

    public void ReturnNPCToPool(GameObject npcObj)
    {
        NPCBehaviour npc = npcObj.GetComponent<NPCBehaviour>();
        npcObj.SetActive(false);
        npc.Group = NPCBehaviour.NPCGROUP.POOL;
        _activeNpcs.Remove(npc);
        _pool.Add(npc);
    }

    void SpawnNPC()
    {
        if (_pool.Count == 0)
        {
            Debug.Log("No NPCs left in the pool");
            return;
        }
        // Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
        // picked.
        NPCBehaviour npc = _pool[Random.Range(0, _pool.Count)];
        _pool.Remove(npc);
        PlaceAtSpawnPoint(npc);
        npc.Group = NPCBehaviour.NPCGROUP.LEVEL;
        npc.gameObject.SetActive(true);
        _activeNpcs.Add(npc);
    }

    // A fresh copy finds the new level's destination points: an NPC keeps the ones of the level where it was first enabled
    NPCBehaviour Renew(NPCBehaviour npc)
    {
        npc.gameObject.SetActive(false);
        GameObject copy = (GameObject)Instantiate(npc.gameObject);
        copy.name = npc.name;
        copy.transform.parent = transform;
        Destroy(npc.gameObject);
        return copy.GetComponent<NPCBehaviour>();
    }

    void PlaceAtSpawnPoint(NPCBehaviour npc)
    {
        Transform spawnPoint = _npcSpawnEntry[Random.Range(0, _npcSpawnEntry.Length)].transform;
        npc.transform.position = spawnPoint.position;
        // Rotation is copied too, so the NPC starts facing the same way as the spawn point.
        npc.transform.rotation = spawnPoint.rotation;
    }
}
