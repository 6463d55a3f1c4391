/*
 * Keeps one persistent instance that owns four stacks of pooled tile objects (base, border,
 * platform, platform bumps), each paired with a parent object that holds the pooled tiles in the
 * hierarchy. A pool is filled either by CreateTiles, which instantiates a configured number of
 * fresh copies of a prefab, or by SetTileLists, which adopts whatever children already sit under
 * the pool parent. Unity does not serialize Stack fields, so the stacks stay null until one of
 * these runs, and PopTile and PushTile use them without null checks. Callers take tiles out with
 * PopTile and hand them back with PushTile, which reparents and deactivates them. The material
 * methods change the prefabs and the wall color prefabs rather than tiles already in the pools.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the first instance that wakes; any later duplicate destroys its own
	/// GameObject.
	/// </summary>
	public static TileMgr Instance;
    /// <summary>
    /// The top of each stack is the next tile PopTile hands out, and PushTile makes a returned tile
    /// the new top.
    /// </summary>
    public Stack<GameObject> BaseTileList;
	public Stack<GameObject> BorderTileList;
	public Stack<GameObject> PlatformTileList;
	public Stack<GameObject> PlatformBumpsTileList;
	
	/// <summary>
	/// Pooled tiles of each kind are kept as children of these objects, and SetTileLists builds its
	/// stacks from their children.
	/// </summary>
	[SerializeField] GameObject _baseTilePoolParent;
	[SerializeField] GameObject _borderTilePoolParent;
	[SerializeField] GameObject _platformTilePoolParent;
	[SerializeField] GameObject _platformBumpTilePoolParent;
	
	/// <summary>
	/// SetTileMaterial assigns materials to these prefabs, so the choice shows up on copies
	/// instantiated afterwards, such as those CreateTiles makes.
	/// </summary>
	[SerializeField] GameObject _baseTilePref;
	[SerializeField] GameObject _borderTilePref;
	[SerializeField] GameObject _platformTilePref;
	[SerializeField] GameObject _platformBumpsTilePref;
	/// <summary>
	/// Indexed by the integer value of a LINE_KEY in SetColorLine.
	/// </summary>
	[SerializeField] List<GameObject> _wallColorTilePref;
	
	[SerializeField] Material _blackTileMat;
	[SerializeField] Material _blueTileMat;
	[SerializeField] Material _dark_blueTileMat;
	[SerializeField] Material _grayTileMat;
	[SerializeField] Material _greenTileMat;
	[SerializeField] Material _marbleTileMat;
	[SerializeField] Material _creamTileMat;
	[SerializeField] Material _platformBumpsTileMat;
	[SerializeField] Material _platformBumps_YellowTileMat;
	[SerializeField] Material _redTileMat;
	[SerializeField] Material _whiteTileMat;	
	/// <summary>
	/// Indexed by a line id taken from the level's station data in SetColorLine.
	/// </summary>
	[SerializeField] List<Material> _colorLineMaterialList;	

	/// <summary>
	/// Counts of copies CreateTiles makes for each pool; zero or a negative value leaves that pool
	/// empty.
	/// </summary>
	[SerializeField] int _baseTileNumber;
	[SerializeField] int _borderTileNumber;
	[SerializeField] int _platformTileNumber;
	[SerializeField] int _platformTileBumpsNumber;

	void Awake()
	{
		// The return skips DontDestroyOnLoad, so only the surviving instance is kept across scene
		// loads.
		if(Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		if(Instance == null)
		{
			Instance = this;
		}

		DontDestroyOnLoad(this);
	}

	#region Pool creation
	public void CreateTiles()
	{
		if (BaseTileList == null)
		{
			BaseTileList = new Stack<GameObject>();
		}
		else
		{
			// Old tiles are destroyed before Clear because Clear only drops the references and
			// would leave the objects in the scene. Enumerating the stack does not change it, so
			// destroying inside the loop is allowed.
			foreach (var prefab in BaseTileList)
			{
				DestroyImmediate(prefab);
			}
			
			BaseTileList.Clear();
		}

		for (int i = 0; i < _baseTileNumber; i++)
		{
			GameObject go;
			// New copies keep the prefab's active state and whatever material SetTileMaterial last
			// gave it; nothing here deactivates them.
			go = Instantiate(_baseTilePref, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = _baseTilePoolParent.transform;
			BaseTileList.Push(go) ;
		}		
		Debug.Log("BASE TILE #:" + BaseTileList.Count);
		
		
		// Same rebuild as the base pool: destroy the old tiles, then instantiate _borderTileNumber
		// fresh copies under the border parent.
		if (BorderTileList == null)
		{
			BorderTileList = new Stack<GameObject>();
		}
		else
		{
			foreach (var prefab in BorderTileList)
			{
				DestroyImmediate(prefab);
			}
			
			BorderTileList.Clear();
		}

		for (int i = 0; i < _borderTileNumber; i++)
		{
			GameObject go;
			go = Instantiate(_borderTilePref, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = _borderTilePoolParent.transform;
			BorderTileList.Push(go);
		}
		Debug.Log("BORDER TILE #:" + BorderTileList.Count);
		

		if (PlatformTileList == null)
		{
			PlatformTileList = new Stack<GameObject>();
		}
		else
		{
			foreach (var prefab in PlatformTileList)
			{
				DestroyImmediate(prefab);
			}
			
			PlatformTileList.Clear();
		}

		for (int i = 0; i < _platformTileNumber; i++)
		{
			GameObject go;
			go = Instantiate(_platformTilePref, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = _platformTilePoolParent.transform;
			PlatformTileList.Push(go);
		}
		Debug.Log("PLATFORM TILE #:" + PlatformTileList.Count);
		

		if (PlatformBumpsTileList == null)
		{
			PlatformBumpsTileList = new Stack<GameObject>();
		}
		else
		{
			foreach (var prefab in PlatformBumpsTileList)
			{
				DestroyImmediate(prefab);
			}
			
			PlatformBumpsTileList.Clear();
		}

		for (int i = 0; i < _platformTileBumpsNumber; i++)
		{
			GameObject go;
			go = Instantiate(_platformBumpsTilePref, Vector3.zero, Quaternion.identity) as GameObject;
			// Here the push comes before the reparenting, but the stack holds the same object
			// either way, so the order has no effect.
			PlatformBumpsTileList.Push(go);
			go.transform.parent = _platformBumpTilePoolParent.transform;
		}
		Debug.Log("PLATFORM BUMP TILE #:" + PlatformBumpsTileList.Count);
	}
	#endregion
	#region Pool setup from existing children
	
	/// <summary>
	/// Nothing is instantiated or destroyed here, so the pools match the objects already placed
	/// under the pool parents.
	/// </summary>
	public void SetTileLists()
	{
		if(BaseTileList == null)
		{
			BaseTileList = new Stack<GameObject>();
		}
		else
		{
			BaseTileList.Clear();
		}

		// Children are pushed in index order, so the last child ends on top. With children 0, 1
		// and 2, the first PopTile returns child 2.
		for(int i = 0; i <_baseTilePoolParent.transform.childCount;i ++)
		{
			BaseTileList.Push(_baseTilePoolParent.transform.GetChild(i).gameObject);
		}
		Debug.Log("Base # "  + BaseTileList.Count);
		
		if(BorderTileList == null)
		{
			BorderTileList = new Stack<GameObject>();
		}
		else
		{
			BorderTileList.Clear();
		}

		for(int i = 0; i <_borderTilePoolParent.transform.childCount;i ++)
		{
			BorderTileList.Push(_borderTilePoolParent.transform.GetChild(i).gameObject);	
		}
		Debug.Log("Border # "  + BorderTileList.Count);

		if(PlatformTileList == null)
		{
			PlatformTileList = new Stack<GameObject>();
		}
		else
		{
			PlatformTileList.Clear();
		}

		for(int i = 0; i <_platformTilePoolParent.transform.childCount;i ++)
		{
			PlatformTileList.Push(_platformTilePoolParent.transform.GetChild(i).gameObject);
			// Peek returns the child just pushed. Platform and bump tiles are deactivated on
			// adoption, while base and border tiles keep their current active state.
			PlatformTileList.Peek().SetActive(false);
		}		

		if(PlatformBumpsTileList == null)
		{
			PlatformBumpsTileList = new Stack<GameObject>();
		}
		else
		{
			PlatformBumpsTileList.Clear();
		}

		for(int i = 0; i <_platformBumpTilePoolParent.transform.childCount;i ++)
		{
			PlatformBumpsTileList.Push(_platformBumpTilePoolParent.transform.GetChild(i).gameObject);
			PlatformBumpsTileList.Peek().SetActive(false);
		}
	}
	#endregion

	#region Pool access
	/// <summary>
	/// The tile comes back still parented under its pool and in whatever active state it had, so
	/// the caller must place and activate it.
	/// </summary>
	public GameObject PopTile(TILE_TYPE type)
	{
		GameObject tile = null;

		switch(type)
		{
			case TILE_TYPE.BASE:
				// Stack.Pop throws InvalidOperationException when the pool is empty, so the caller
				// is responsible for not asking for more tiles than the pool holds.
				tile = BaseTileList.Pop();
			Debug.Log("Pop BAse : " +  tile);
				break;
			case TILE_TYPE.BORDER:
				tile = BorderTileList.Pop();
			Debug.Log("Pop Border : " +  tile);
				break;
			case TILE_TYPE.PLATFORM:
				tile = PlatformTileList.Pop();
				break;
			case TILE_TYPE.PLATFORM_BUMPS:
				tile = PlatformBumpsTileList.Pop();
				break;
		}
		// Stays null for a type none of the cases match.
		return tile;
	}	

	public void PushTile(TILE_TYPE type, GameObject tile)
	{
		
		Debug.Log("_______________________________________________Push________________________________________________________");

		// Stack allows duplicates, so returning the same tile twice puts it in the pool twice and
		// it can later be handed out twice.
		switch(type)
		{
			case TILE_TYPE.BASE:
				BaseTileList.Push(tile);
				tile.transform.parent = _baseTilePoolParent.transform;
				break;
			case TILE_TYPE.BORDER:
				BorderTileList.Push(tile);
				tile.transform.parent = _borderTilePoolParent.transform;
				break;
			case TILE_TYPE.PLATFORM:
				PlatformTileList.Push(tile);
				tile.transform.parent = _platformTilePoolParent.transform;
				break;
			case TILE_TYPE.PLATFORM_BUMPS:
				PlatformBumpsTileList.Push(tile);
				tile.transform.parent = _platformBumpTilePoolParent.transform;
				break;		
			// An unknown type is only logged; the tile still reaches SetActive(false) below
			// without joining any pool.
			default:
				Debug.LogError("TILE TYPE ERROR: " + type + " not found");
				break;		
		}

		// Deactivating on return keeps pooled tiles hidden until PopTile's caller reactivates
		// them.
		tile.SetActive(false);
	}
	#endregion

	#region Tile Materials
	/// <summary>
	/// The outer switch picks the material by texture and the inner one picks the prefab by tile
	/// type; a combination neither switch matches leaves every prefab unchanged.
	/// </summary>
	public void SetTileMaterial(TILE_TYPE type, TILE_TEXTURE mat)
	{
		switch(mat)
		{
			case TILE_TEXTURE.BLACK:
				switch(type)
				{
					case TILE_TYPE.BASE:
						// Setting sharedMaterial on the prefab's renderer does not touch copies
						// already instantiated, so existing pooled tiles keep their old material
						// until the pool is rebuilt.
						_baseTilePref.renderer.sharedMaterial = _blackTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _blackTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _blackTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _blackTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.BLUE:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _blueTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _blueTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _blueTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _blueTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.DARK_BLUE:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _dark_blueTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _dark_blueTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _dark_blueTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _dark_blueTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.GRAY:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _grayTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _grayTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _grayTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _grayTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.GREEN:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _greenTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _greenTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _greenTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _greenTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.MARBLE:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _marbleTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _marbleTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _marbleTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _marbleTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.CREAM:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _creamTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _creamTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _creamTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _creamTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.PLATFORM_BUMPS:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _platformBumpsTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _platformBumpsTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _platformBumpsTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _platformBumpsTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.PLATFORM_BUMPS_YELLOW:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _platformBumps_YellowTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _platformBumps_YellowTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _platformBumps_YellowTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _platformBumps_YellowTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.RED:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _redTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _redTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _redTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _redTileMat;
						break;										
				}
				break;
			case TILE_TEXTURE.WHITE:
				switch(type)
				{
					case TILE_TYPE.BASE:
						_baseTilePref.renderer.sharedMaterial = _whiteTileMat;
						break;
					case TILE_TYPE.BORDER:
						_borderTilePref.renderer.sharedMaterial = _whiteTileMat;
						break;
					case TILE_TYPE.PLATFORM:
						_platformTilePref.renderer.sharedMaterial = _whiteTileMat;
						break;
					case TILE_TYPE.PLATFORM_BUMPS:
						_platformBumpsTilePref.renderer.sharedMaterial = _whiteTileMat;
						break;										
				}
				break;
		}
	}

	/// <summary>
	/// Looks up which line id the current station assigns to this key and gives the wall prefab for
	/// that key the line material with that id.
	/// </summary>
	public void SetColorLine(LINE_KEY key, Color color)
	{
		int id = -1;
		// The GameMgr lookup sits inside the predicate, so FindGameObjectWithTag runs once for
		// each station entry compared. Either Find that matches nothing returns the element type's
		// default value instead of throwing.
		id= GameObject.FindGameObjectWithTag("LevelMgr").GetComponent<LevelMgr>().StationBuildDataList.Find(
			(sD)=>sD.StationId == GameObject.FindGameObjectWithTag("GameMgr").GetComponent<GameMgr>().CurrentStation.Id).KeyValueLineList.Find((kV)=>kV.Key == key).LineId;

		// Both lists are indexed directly. For a key whose integer value is 2 and a line id of 5,
		// wall prefab 2 gets material 5, and either index past the end of its list throws
		// ArgumentOutOfRangeException.
		_wallColorTilePref[(int)key].renderer.sharedMaterial = _colorLineMaterialList[id]; 

	}

	#endregion
}
