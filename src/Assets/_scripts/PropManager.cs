/*
 * Keeps one persistent manager that gathers scene props into pools, one entry for each PROP_TYPE
 * value, each holding the direct children of a root GameObject set in the Inspector. FillPropList
 * rebuilds the whole list from those roots and then deactivates every gathered object, so each
 * prop starts hidden and stays listed in PropPoolStack under its Key. Awake allows only one
 * manager across scene loads by destroying the GameObject of any later copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PropManager : MonoBehaviour
{
    /// <summary>
    /// Null until the first PropManager's Awake runs. It then points to that one instance for as
    /// long as it exists.
    /// </summary>
    public static PropManager Instance;

    /// <summary>
    /// Serializable, so the list appears in the Inspector and is saved with the scene. Any hand
    /// edits there are discarded the next time FillPropList runs, because it clears the list.
    /// </summary>
    [Serializable]
    public class PropPoolEntry
    {
        public PROP_TYPE Key;
        public List<GameObject> ObjectPool;
        /// <summary>
        /// FillPropList creates every entry with TopIndex at its default of zero and does not
        /// change it.
        /// </summary>
        public int TopIndex;
    }

    /// <summary>
    /// Values count up from AIR_COND = 0 in declaration order, so INFO_DESK is 2 and LITTER_BIN is
    /// 3. FillPropList does not add entries in exactly this order, so find an entry by its Key
    /// rather than by using a type's value as a list index.
    /// </summary>
    public enum PROP_TYPE
    {
        AIR_COND = 0,
        FIRE_EXT,

        INFO_DESK,
        LITTER_BIN,
        TURNSTILE,

        BENCH,
        SIGN,
        FENCE,
        ALARM,
        PLUG,
        PHONE,
        BUCKET,
        EXIT,
        CAM,
        INFO_BOARD,
        PLATFORM_DIGI_INFO,
        TURNSTILE_FENCE,
        WALL_ADV,
        ARROW_SIGN,
        HUNG_SIGN,
        INFO_CHAIR
    };

    [SerializeField]
    private List<PropPoolEntry> _propPool;
    /// <summary>
    /// Returns the same list instance that FillPropList clears and refills, so a caller holding
    /// this reference sees every rebuild. Only this class can replace the list itself.
    /// </summary>
    public List<PropPoolEntry> PropPoolStack
    {
        get { return _propPool; }
        private set { _propPool = value; }
    }

    /// <summary>
    /// The direct children of each root become one pool; grandchildren are not collected, so each
    /// prop must sit exactly one level below its root. There is one root field for each of the 21
    /// PROP_TYPE values.
    /// </summary>
    [SerializeField]
    private GameObject _airCondRoot;
    [SerializeField]
    private GameObject _fireExtRoot;
    [SerializeField]
    private GameObject _infoDeskRoot;
    [SerializeField]
    private GameObject _litterBinRoot;
    [SerializeField]
    private GameObject _turnstileRoot;
    [SerializeField]
    private GameObject _benchRoot;
    [SerializeField]
    private GameObject _signRoot;
    [SerializeField]
    private GameObject _fenceRoot;
    [SerializeField]
    private GameObject _alarmRoot;
    [SerializeField]
    private GameObject _plugRoot;
    [SerializeField]
    private GameObject _phoneRoot;
    [SerializeField]
    private GameObject _bucketRoot;
    [SerializeField]
    private GameObject _exitRoot;
    [SerializeField]
    private GameObject _camRoot;
    [SerializeField]
    private GameObject _infoBoardRoot;
    [SerializeField]
    private GameObject _platformDigiInfoRoot;
    [SerializeField]
    private GameObject _turnstileFenceRoot;
    [SerializeField]
    private GameObject _wallAdvRoot;
    [SerializeField]
    private GameObject _arrowSignRoot;
    [SerializeField]
    private GameObject _hungSignRoot;
    [SerializeField]
    private GameObject _infoChairRoot;
    
    void Awake(){
		// A second manager, for example one created when the scene holding the first is loaded
		// again, finds Instance already set and destroys its own GameObject. It returns before
		// DontDestroyOnLoad, so only the first manager carries over between scenes.
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		// After the check above, Instance is either null or already this, so this assignment only
		// takes effect for the first manager.
		if (Instance == null)
			Instance = this;

		// Keeps this manager alive when a new scene loads, so Instance stays valid after the scene
		// that created it is unloaded.
		DontDestroyOnLoad (this);
	}
    
    /// <summary>
    /// Rebuilds all pools from scratch. It clears the list, adds an entry for each root holding
    /// that root's children in sibling order, and then hides every gathered object. Because of the
    /// clear, calling it twice gives the same 21 entries rather than 42. An unassigned root throws
    /// when its transform is read, which leaves only the entries built before it in the list and
    /// nothing deactivated.
    /// </summary>
    public void FillPropList()
    {
        {
            // Removes entries saved with the scene or left by an earlier call before any new ones
            // are added, so entries never pile up across calls.
            _propPool.Clear();
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.AIR_COND;
                entry.ObjectPool = new List<GameObject>();
                // A root with three children gives an ObjectPool of three, indexed 0 to 2 in
                // sibling order. A root with no children still adds an entry, with an empty pool.
                for (int i = 0; i < _airCondRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_airCondRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }

            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.FIRE_EXT;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _fireExtRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_fireExtRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }

            {
                // LITTER_BIN is added before INFO_DESK, so list index 2 holds LITTER_BIN (value 3)
                // and index 3 holds INFO_DESK (value 2). From TURNSTILE at index 4 onward, index
                // and enum value match again.
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.LITTER_BIN;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _litterBinRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_litterBinRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.INFO_DESK;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _infoDeskRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_infoDeskRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.TURNSTILE;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _turnstileRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_turnstileRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.BENCH;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _benchRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_benchRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.SIGN;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _signRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_signRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.FENCE;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _fenceRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_fenceRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.ALARM;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _alarmRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_alarmRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.PLUG;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _plugRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_plugRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }

            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.PHONE;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _phoneRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_phoneRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.BUCKET;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _bucketRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_bucketRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.EXIT;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _exitRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_exitRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.CAM;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _camRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_camRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.INFO_BOARD;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _infoBoardRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_infoBoardRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                // Every block follows the same pattern. A new PROP_TYPE needs its own root field
                // and a matching block here; without one, that type gets no entry and any search
                // by Key finds nothing.
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.PLATFORM_DIGI_INFO;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _platformDigiInfoRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_platformDigiInfoRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.TURNSTILE_FENCE;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _turnstileFenceRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_turnstileFenceRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.WALL_ADV;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _wallAdvRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_wallAdvRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.ARROW_SIGN;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _arrowSignRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_arrowSignRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.HUNG_SIGN;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _hungSignRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_hungSignRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
            {
                // This is the last block, so the list now holds 21 entries, one per PROP_TYPE
                // value.
                PropPoolEntry entry = new PropPoolEntry();
                entry.Key = PROP_TYPE.INFO_CHAIR;
                entry.ObjectPool = new List<GameObject>();
                for (int i = 0; i < _infoChairRoot.transform.childCount; i++)
                {
                    entry.ObjectPool.Add(_infoChairRoot.transform.GetChild(i).gameObject);
                }
                _propPool.Add(entry);
            }
        }

        // Hiding happens only after every entry is built, so if any block throws, all props stay
        // as they were. Each gathered object ends inactive whatever its earlier state, and
        // deactivating it also hides its own children.
        foreach (var p in _propPool)
        {
            foreach (var item in p.ObjectPool)
            {
                item.SetActive(false);
            }
        }
    }
}
