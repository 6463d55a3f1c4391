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
        Instance = this;
        DontDestroyOnLoad(gameObject);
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
        _spawnTimer = 0f;
    }

    public void RespawnNPCS()
    {
        foreach (NPCBehaviour npc in _activeNpcs)
        {
            npc.gameObject.SetActive(false);
            PlaceAtSpawnPoint(npc);
            npc.gameObject.SetActive(true);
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
        NPCBehaviour npc = _pool[Random.Range(0, _pool.Count)];
        _pool.Remove(npc);
        PlaceAtSpawnPoint(npc);
        npc.Group = NPCBehaviour.NPCGROUP.LEVEL;
        npc.gameObject.SetActive(true);
        _activeNpcs.Add(npc);
    }

    void PlaceAtSpawnPoint(NPCBehaviour npc)
    {
        Transform spawnPoint = _npcSpawnEntry[Random.Range(0, _npcSpawnEntry.Length)].transform;
        npc.transform.position = spawnPoint.position;
        npc.transform.rotation = spawnPoint.rotation;
    }
}
