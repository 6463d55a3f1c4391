/*
 * Builds the geometry of one station module at runtime. TileThisElement clears any earlier tiles,
 * then picks a layout by module type and lays a grid of floor, wall, border, line-colored and roof
 * prefab instances around the module's position; platforms also get track, tunnel-wall and roof
 * pieces and a station-name sign. Spawned objects are parented under Floor_root or Ceiling_root,
 * so RemoveTiles can destroy them by walking those roots' children. Station and line data come
 * from LevelMgr and GameMgr objects found by tag, so both must be in the scene before tiling.
 * Props and sign texts are handled by separate methods that work on SpawnedProps_root and
 * CanvasObj.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// Holds prefab references and layout data for one module. TileThisElement turns Type and
/// Dimensions into spawned tiles, and the module is placed at Position and Rotation only after the
/// tiles exist.
/// </summary>
public class StationModule : MonoBehaviour {

	/// <summary>
	/// Selects which branch of the switch in TileThisElement lays out this module.
	/// </summary>
	public MODULE_TYPE Type;

	[Header("Const")]
	public TILE_TEXTURE BaseFloorMat; 
	public TILE_TEXTURE BorderFloorMat;
	/// <summary>
	/// Roof prefab spawned 3 units above each floor cell for every grid-based type except
	/// REGULAR_STAIRS.
	/// </summary>
	public GameObject BaseRoof;
	/// <summary>
	/// BaseFloor fills interior cells and BorderFloor fills edge cells; both get a random
	/// quarter-turn yaw so repeated tiles look less uniform.
	/// </summary>
	public GameObject BaseFloor;
	public GameObject BorderFloor;

	/// <summary>
	/// Stair prefabs used only by REGULAR_STAIRS: the left set for column 0, the right set for
	/// column Dimensions.x - 2, and the middle pieces for every column between them.
	/// </summary>
	public GameObject LeftStairsTile;
	public GameObject RightStairsTile;
	public GameObject MiddleStairsTile;

	public GameObject LeftStairsWall;
	public GameObject RightStairsWall;
	public GameObject RightStairsRoof;
	public GameObject MiddleStairsRoof;
	public GameObject LeftStairsRoof;

	/// <summary>
	/// A wall and its border are always spawned together at the same cell and rotation, along with
	/// one line-colored strip.
	/// </summary>
	public GameObject BaseWall;
	public GameObject WallBorder;

	public GameObject WallColorLine;
	/// <summary>
	/// Indexed by gameMgr.CurrentLine.Id in most branches and by the station's lineId in
	/// DoesntCollideWithEntry, so it needs an entry at every id either value can take.
	/// </summary>
	public List<GameObject> WallLineColorList;

	/// <summary>
	/// Platform-only prefabs. The inner and outer borders fill the two outermost columns, and the
	/// track, roof and tunnel pieces are placed after the main grid.
	/// </summary>
	public GameObject PlatformInnerBorder;
	public GameObject PlatformOuterBorder;
	public GameObject Track;
	public GameObject TrackFloor;
	public GameObject TrackMiddle;
	public GameObject PlatformRoof;
	public GameObject PlatformTunnelWall;
	/// <summary>
	/// Key looked up in this station's KeyValueLineList to find lineId, which picks the
	/// line-colored prefab for stairs and entry corners.
	/// </summary>
	public LINE_KEY ColorLineKey;


	public GameObject RightStairsWallBorder;
	/// <summary>
	/// Stair line-colored prefabs, indexed by lineId in the same way as WallLineColorList.
	/// </summary>
	public List<GameObject> RightStairsWallLineColorList;

	public GameObject LeftStairsWallBorder;
	public List<GameObject> LeftStairsWallLineColorList;


	/// <summary>
	/// A random entry is chosen for each cell that rolls a decal. The list must not be empty
	/// whenever a roll succeeds, because the chosen index would then be 0.
	/// </summary>
	public List<GameObject> FloorDecalList;
	public List<GameObject> WallDecalList;

	/// <summary>
	/// Bounds for the per-call decal chance. For example, Min 0.05 and Max 0.15 could give 0.1, so
	/// each cell then has about a one-in-ten chance of a decal.
	/// </summary>
	public float DecalMinRatio;
	public float DecalMaxRatio;


	[HideInInspector]
	public Vector3 Rotation;
	[HideInInspector]
	public Vector3 Position;
	[HideInInspector]
	public Vector4 Dimensions;

	[HideInInspector]
	public bool DoublePlatform;
	[HideInInspector]
	public Vector2 HallEntryPos;
	/// <summary>
	/// Each entry marks openings on the border: (x, y) is the first cell and (z, w) the extent. A
	/// cell falls inside when x &lt;= cx &lt;= x + z and y &lt;= cy &lt;= y + w, bounds included,
	/// so an extent of 3 covers 4 cells.
	/// </summary>
	[HideInInspector]
	public List<Vector4> PlatformEntryList;
	[HideInInspector]
	public List<GenericProp> AttachedPropList;

	/// <summary>
	/// Every Text component under this object receives the station name.
	/// </summary>
	public GameObject CanvasObj;

	/// <summary>
	/// Parents for all spawned tiles. RemoveTiles destroys every child of both roots, including any
	/// object placed there by other code.
	/// </summary>
	public GameObject Floor_root;
	public GameObject Ceiling_root;

	public GameObject SpawnedProps_root;

	/// <summary>
	/// Key used to find this module's entry in LevelMgr.StationBuildDataList.
	/// </summary>
	public int StationId;

	[HideInInspector]
	public List<GameObject> AttachedColorTiles;

	/// <summary>
	/// World position of grid cell (0, 0) for the current layout. DoesntCollideWithEntry also reads
	/// it to place corner walls, so it must be set before that helper runs, as the HALL and
	/// PLATFORM branches do.
	/// </summary>
	private Vector3 _startSpawnPoint;

	/// <summary>
	/// Bookkeeping of spawned tiles and roofs; RemoveTiles clears both lists after destroying the
	/// root children.
	/// </summary>
	private List<GameObject> _spawnedTileList;
	private List<GameObject> _spawnedRoofList;


	/// <summary>
	/// Rebuilds the module from scratch. It resets rotation, removes old tiles, lays out cells by
	/// Type, adds platform extras, and finally moves the module to Position and Rotation. Each cell
	/// is one world unit, and cell (i, j) sits at _startSpawnPoint plus (i, 0, j).
	/// </summary>
	public void TileThisElement(){
		
		// FindGameObjectWithTag returns null when no object has the tag, so both manager objects
		// must exist or this line throws.
		GameMgr gameMgr = GameObject.FindGameObjectWithTag("GameMgr").GetComponent<GameMgr>();
		LevelMgr levelMgr = GameObject.FindGameObjectWithTag("LevelMgr").GetComponent<LevelMgr>();

		GameObject floorTile = null;
		GameObject roofTile = null;

		GameObject borderTile = null;
		GameObject wallTile = null;
		GameObject lineTile = null;

		GameObject tempWallsTile = null;
		GameObject decalTile = null;

		float decalProbability = 0;
		float spawnDecalProbability = -1;
		int decalIndex = 0;

		int lineId = -1;
		// Created on first call so that tiles from several calls keep accumulating in the same
		// list.
		if(AttachedColorTiles == null){
			AttachedColorTiles = new List<GameObject>();
		}
		// Two chained lookups: the station with this StationId, then its entry whose Key equals
		// ColorLineKey. Both are expected to match.
		lineId = levelMgr.StationBuildDataList.Find(sD => sD.StationId == StationId)
			.KeyValueLineList.Find(kV => kV.Key == ColorLineKey).LineId;

		// One chance is drawn per call and shared by every cell of this module.
		decalProbability = UnityEngine.Random.Range (DecalMinRatio, DecalMaxRatio);


		// The cell offsets add i and j directly to world x and z, and several branches multiply by
		// transform.right.x and transform.forward.z. These match the intended axes only while the
		// rotation is identity, so the stored Rotation is applied at the end instead.
		transform.rotation = Quaternion.identity;
			
		// An earlier build is destroyed before the new one is laid out; on the very first call
		// only the list is created.
		if (_spawnedTileList != null && _spawnedTileList.Count > 0) {
			RemoveTiles ();
		} else if(_spawnedTileList == null){
			_spawnedTileList = new List<GameObject> ();
		}

		if(_spawnedRoofList == null){
			_spawnedRoofList = new List<GameObject>();
		}

		switch (this.Type) {
		case MODULE_TYPE.HALL:
		
			// Offsets the origin by half the grid minus half a cell so the grid centers on the
			// transform. For example, x = 4, y = 6 at (10, 0, 20) gives a start of (8.5, 0, 17.5),
			// and cells span 8.5 to 11.5 in x and 17.5 to 22.5 in z.
			_startSpawnPoint = (transform.position - transform.right * ((Dimensions.x * 0.5f) - 0.5f))
				- transform.forward * ((Dimensions.y * 0.5f) - 0.5f);


			// HALL fills an x by y rectangle whose four sides are all walled, except where
			// PlatformEntryList marks an opening.
			for (int i = 0; i < Dimensions.x; i++) {
				for (int j = 0; j < Dimensions.y; j++) {
					// Reset for each cell so that the list additions at the bottom of the loop
					// only see walls built for this cell.
					tempWallsTile = borderTile = lineTile = null;

					// Any cell on the outer ring gets the border floor, including the cells that
					// end up as openings.
					if (i == 0 || i == Dimensions.x - 1 || j == 0 || j == Dimensions.y - 1) {

						// The rotation combines a random multiple of 90 degrees about y with 270
						// degrees about x to lay the quad flat. The assignment just after this
						// instantiation rolls the yaw again, so the second roll sets the final
						// orientation.
						floorTile = (GameObject)Instantiate (BorderFloor, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j);

						_spawnedTileList.Add(floorTile);

						// Returns false for cells inside an entry, which then get no walls and
						// stay open. For corner cells inside an entry, the helper itself builds
						// the perpendicular wall.
						if (DoesntCollideWithEntry (new Vector2 (i, j))) {
							
							float angle = 0;

							// Side walls face inward: column 0 uses 90 degrees and the last column
							// uses 270. Row 0 uses 0 degrees and the last row uses 180, so a
							// corner cell such as (0, 0) gets two walls, one from each check.
							if (i == 0) {
								angle = 90;
								tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								tempWallsTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (tempWallsTile);

								borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							
								borderTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (borderTile);

								// The line color here follows the game's current line rather than
								// the station's lineId.
								lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								AttachedColorTiles.Add (lineTile);
								lineTile.transform.parent = Floor_root.transform;

								// A chained assignment, so the wall, border and line strip all
								// share the same facing.
								tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
								_spawnedTileList.Add (lineTile);

							} else if (i == Dimensions.x - 1) {
								angle = 270;
								tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								tempWallsTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (tempWallsTile);

								borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							
								borderTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (borderTile);

								lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								AttachedColorTiles.Add (lineTile);
								lineTile.transform.parent = Floor_root.transform;

								tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
								_spawnedTileList.Add (lineTile);

							}

							// The x-side wall has already been added to the list above; clearing
							// the reference means the later null check only sees a wall from the
							// row checks below.
							tempWallsTile = null;

							if (j == 0) {
								angle = 0;
								tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								tempWallsTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (tempWallsTile);

								borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							
								borderTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (borderTile);

								lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								AttachedColorTiles.Add (lineTile);
								lineTile.transform.parent = Floor_root.transform;


								tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
								_spawnedTileList.Add (lineTile);
							} else if (j == Dimensions.y - 1) {
								angle = 180;
								tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								tempWallsTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (tempWallsTile);

								borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							
								borderTile.transform.parent = Floor_root.transform;
								_spawnedTileList.Add (borderTile);

								lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
								AttachedColorTiles.Add (lineTile);
								lineTile.transform.parent = Floor_root.transform;

								tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
								_spawnedTileList.Add (lineTile);
							}

						}
					} else {
						floorTile = (GameObject)Instantiate (BaseFloor, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j);

						_spawnedTileList.Add (floorTile);
					}

					//Spawning roof
					roofTile = (GameObject)Instantiate (BaseRoof, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
						_startSpawnPoint.y + 3, _startSpawnPoint.z + j), Quaternion.Euler (new Vector3 (90, 0, 0)));

					// Roof tiles sit 3 units above the floor and are rotated 90 degrees about x so
					// they face downward. Under identity rotation transform.right.x is 1, so x
					// follows i.
					roofTile.transform.parent = Ceiling_root.transform;

					// Each cell rolls independently against the per-call decalProbability.
					spawnDecalProbability = UnityEngine.Random.Range (0f, 1f);

					if (spawnDecalProbability < decalProbability) {

						// Random.Range with int arguments excludes the maximum, so the index falls
						// between 0 and Count - 1.
						decalIndex = UnityEngine.Random.Range (0, FloorDecalList.Count);

						// Raised 0.01 above the floor so the decal draws over the floor tile at
						// the same height.
						decalTile = (GameObject)Instantiate (FloorDecalList[decalIndex], new Vector3 (_startSpawnPoint.x + i, 
							_startSpawnPoint.y + 0.01f, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						decalTile.transform.parent = Floor_root.transform;
					}

					floorTile.transform.parent = Floor_root.transform;

					// Each cell's pieces are recorded here, although destruction itself goes
					// through the root children.
					_spawnedRoofList.Add (roofTile);
					_spawnedTileList.Add (floorTile);

					if (tempWallsTile != null) {
						_spawnedTileList.Add (tempWallsTile);
					}

					if (borderTile != null) {
						_spawnedTileList.Add (borderTile);
					}

					if (lineTile != null) {
						_spawnedTileList.Add (lineTile);
					}
				}
			}
			break;
		case MODULE_TYPE.BIFURCATION:
			
			// BIFURCATION joins a stem rectangle (x by y) to a crossbar (z by w) placed after it
			// in z. For example, x = 4, y = 6, z = 10, w = 4 gives offsets of 1.5 + 4.5 = 6 along
			// right and 4.5 + 1.5 = 6 along forward, so the start is the position minus (6, 0, 6).
			_startSpawnPoint = this.transform.position
				- transform.right * (Dimensions.x * 0.5f - 0.5f + (Dimensions.y + Dimensions.w) * 0.5f - 0.5f)
				- transform.forward * ((Dimensions.y + Dimensions.w) * 0.5f - 0.5f + Dimensions.x * 0.5f - 0.5f);


			// The stem has walls only on its two x sides; both ends along z are left open, one of
			// them onto the crossbar.
			for (int i = 0; i < Dimensions.x; i++) {
				for (int j = 0; j < Dimensions.y; j++) {

					if (i == 0 || i == Dimensions.x - 1) {
						float angle = 0;
						if (i == 0) {
							angle = 90;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;
							_spawnedTileList.Add (tempWallsTile);

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;
							_spawnedTileList.Add (borderTile);

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;
							_spawnedTileList.Add (lineTile);

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);


						} else if (i == Dimensions.x - 1) {
							angle = 270;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;
							_spawnedTileList.Add (tempWallsTile);

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;
							_spawnedTileList.Add (borderTile);

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);


						}

						// This branch rotates floors without adding transform.rotation, which is
						// identity at this point anyway.
						floorTile = (GameObject)Instantiate (BorderFloor, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), 
							Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j);

					} else {
						floorTile = (GameObject)Instantiate (BaseFloor, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), 
							Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j);

					}

					floorTile.transform.parent = Floor_root.transform;

					spawnDecalProbability = UnityEngine.Random.Range (0f, 1f);

					if (spawnDecalProbability < decalProbability) {

						decalIndex = UnityEngine.Random.Range (0, FloorDecalList.Count);

						decalTile = (GameObject)Instantiate (FloorDecalList[decalIndex], new Vector3 (_startSpawnPoint.x + i, 
							_startSpawnPoint.y + 0.01f, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						decalTile.transform.parent = Floor_root.transform;
					}

					//Roof

					roofTile = (GameObject)Instantiate (BaseRoof, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
						_startSpawnPoint.y + 3, _startSpawnPoint.z + j), Quaternion.Euler (new Vector3 (90, 0, 0)));

					roofTile.transform.parent = Ceiling_root.transform;


					_spawnedRoofList.Add (roofTile);
					_spawnedTileList.Add (floorTile);

					if (tempWallsTile != null) {
						_spawnedTileList.Add (tempWallsTile);
					}

					if (borderTile != null) {
						_spawnedTileList.Add (borderTile);
					}

					if (lineTile != null) {
						_spawnedTileList.Add (lineTile);
					}
				}
			}

			// Moves the origin to the crossbar. x shifts left by (z - x) / 2 to center it on the
			// stem, and z advances by y. With x = 4 and z = 10, the shift is -3, so stem columns 0
			// to 3 line up with crossbar columns 3 to 6.
			_startSpawnPoint += new Vector3 (-(Dimensions.z - Dimensions.x) * 0.5f, 0, Dimensions.y);


			for (int i = 0; i < Dimensions.z; i++) {
				for (int j = 0; j < Dimensions.w; j++) {

					// Border floor covers the far row and the near row, except the stem's inner
					// columns. With x = 4 and z = 10, the bounds are ceil(3) = 3 and ceil(6) = 6,
					// so columns 4 and 5 of row 0 get plain floor where the stem joins.
					if (j == 0 && (i <= Mathf.CeilToInt((Dimensions.z - Dimensions.x) * 0.5f) || i >= Mathf.CeilToInt((Dimensions.x + Dimensions.z) * 0.5f - 1)) || j == Dimensions.w - 1) {
						float angle = 0;
						// Strict comparisons leave out columns 3 and 6 from the example. Those
						// cells get border floor but no row-0 wall, because the stem's own side
						// walls end there.
						if (j == 0 && (i < Mathf.CeilToInt((Dimensions.z - Dimensions.x) * 0.5f) || i > Mathf.CeilToInt((Dimensions.x + Dimensions.z) * 0.5f - 1))) {
							angle = 0;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;
						
							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);

						} else if (j == Dimensions.w - 1) {
							angle = 180;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;
						
							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);

						}

						floorTile = (GameObject)Instantiate (BorderFloor, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j);

					} else {
						floorTile = (GameObject)Instantiate (BaseFloor, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), 
							Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j);

					}

					floorTile.transform.parent = Floor_root.transform;

					spawnDecalProbability = UnityEngine.Random.Range (0f, 1f);

					if (spawnDecalProbability < decalProbability) {

						decalIndex = UnityEngine.Random.Range (0, FloorDecalList.Count);

						decalTile = (GameObject)Instantiate (FloorDecalList[decalIndex], new Vector3 (_startSpawnPoint.x + i, 
							_startSpawnPoint.y + 0.01f, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						decalTile.transform.parent = Floor_root.transform;
					}

					//Roof
					roofTile = (GameObject)Instantiate (BaseRoof, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
						_startSpawnPoint.y + 3, _startSpawnPoint.z + j), Quaternion.Euler (new Vector3 (90, 0, 0)));

					roofTile.transform.parent = Ceiling_root.transform;


					_spawnedRoofList.Add (roofTile);
					_spawnedTileList.Add (floorTile);

					if (tempWallsTile != null) {
						_spawnedTileList.Add (tempWallsTile);
					}

					if (borderTile != null) {
						_spawnedTileList.Add (borderTile);
					}

					if (lineTile != null) {
						_spawnedTileList.Add (lineTile);
					}

				}  
			}
			break;
		case MODULE_TYPE.CORRIDOR:

			// CORRIDOR centers its grid like HALL but walls only the two x sides, leaving both
			// ends along z open to neighbouring modules.
			_startSpawnPoint = (transform.position - transform.right * ((Dimensions.x * 0.5f) - 0.5f))
				- transform.forward * ((Dimensions.y * 0.5f) - 0.5f);


			for (int i = 0; i < Dimensions.x; i++) {
				for (int j = 0; j < Dimensions.y; j++) {

					// There is no entry check in this branch, so every cell of both side columns
					// gets a wall.
					if (i == 0 || i == Dimensions.x - 1) {

						float angle = 0;
						if (i == 0) {
							angle = 90;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);

						} else if (i == Dimensions.x - 1) {
							angle = 270;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);

						}

						// transform.right.x and transform.forward.z are both 1 under the identity
						// rotation set earlier, so these positions reduce to plain i and j
						// offsets.
						floorTile = (GameObject)Instantiate (BorderFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);					
					} else {
						floorTile = (GameObject)Instantiate (BaseFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);
					}

					floorTile.transform.parent = Floor_root.transform;

					spawnDecalProbability = UnityEngine.Random.Range (0f, 1f);

					if (spawnDecalProbability < decalProbability) {

						decalIndex = UnityEngine.Random.Range (0, FloorDecalList.Count);

						decalTile = (GameObject)Instantiate (FloorDecalList[decalIndex], new Vector3 (_startSpawnPoint.x + i, 
							_startSpawnPoint.y + 0.01f, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						decalTile.transform.parent = Floor_root.transform;
					}

					//Roof
					roofTile = (GameObject)Instantiate (BaseRoof, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
						_startSpawnPoint.y + 3, _startSpawnPoint.z + j), Quaternion.Euler (new Vector3 (90, 0, 0)));

					roofTile.transform.parent = Ceiling_root.transform;

					_spawnedRoofList.Add (roofTile);
					_spawnedTileList.Add (floorTile);

					if (tempWallsTile != null) {
						_spawnedTileList.Add (tempWallsTile);
					}

					if (borderTile != null) {
						_spawnedTileList.Add (borderTile);
					}

					if (lineTile != null) {
						_spawnedTileList.Add (lineTile);
					}

				}
			}
			break;
		case MODULE_TYPE.CORNER:

			// CORNER places a first strip (x by y) running along x and a second block (z by w)
			// beside it. The origin is centered on the combined width and depth.
			_startSpawnPoint = (transform.position - transform.right * ((Dimensions.x + Dimensions.z)* 0.5f - 0.5f)
				- transform.forward * ((Dimensions.y + Dimensions.w)*0.5f - 0.5f));


			for (int i = 0; i < Dimensions.x; i++) {
				for (int j = 0; j < Dimensions.y; j++) {					

					// In the first strip only the two z sides are walled (0 degrees at row 0, 180
					// at the last row), so both x ends are open; the far end leads into the second
					// block.
					if (j == 0 || j == Dimensions.y - 1) {
						
						float angle = 0;
						if(j == 0 || j == Dimensions.y - 1){
							angle = (j == 0) ? 0 : 180;
							floorTile = (GameObject)Instantiate (BorderFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
								_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

							floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
							floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);

							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
						}

					} else {
						floorTile = (GameObject)Instantiate (BaseFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);
					}

					floorTile.transform.parent = Floor_root.transform;

					spawnDecalProbability = UnityEngine.Random.Range (0f, 1f);

					if (spawnDecalProbability < decalProbability) {

						decalIndex = UnityEngine.Random.Range (0, FloorDecalList.Count);

						decalTile = (GameObject)Instantiate (FloorDecalList[decalIndex], new Vector3 (_startSpawnPoint.x + i, 
							_startSpawnPoint.y + 0.01f, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						decalTile.transform.parent = Floor_root.transform;
					}
					
					roofTile = (GameObject)Instantiate (BaseRoof, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
						_startSpawnPoint.y + 3, _startSpawnPoint.z + j), Quaternion.Euler (new Vector3 (90, 0, 0)));

					roofTile.transform.parent = Ceiling_root.transform;


					_spawnedRoofList.Add (roofTile);
					_spawnedTileList.Add (floorTile);

					if (tempWallsTile != null) {
						_spawnedTileList.Add (tempWallsTile);
					}

					if (borderTile != null) {
						_spawnedTileList.Add (borderTile);
					}

					if (lineTile != null) {
						_spawnedTileList.Add (lineTile);
					}

				}
			}

			// The second block starts right after the first strip in x, at the same z.
			_startSpawnPoint += new Vector3 ((Dimensions.x), 0, 0);

			for (int i = 0; i < Dimensions.z; i++) {
				for (int j = 0; j < Dimensions.w; j++) {

					// Column 0 of the second block is walled only from row y upward, because rows
					// below y meet the first strip. For example, with x = 5, y = 3, z = 3, w = 8,
					// the cells (0, 0) to (0, 2) stay open toward the strip.
					if ((i == 0 && j >= Dimensions.y) || i == Dimensions.z - 1 || j == 0) {
						float angle = 0;
						if (i == 0 && j >= Dimensions.y) {
							angle = 90;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);

						} else if (i == Dimensions.z - 1) {
							angle = 270;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);

						}


						// This check is separate from the chain above, so cells in row 0 at the
						// last column get both a 270-degree wall and a 0-degree wall.
						if (j == 0) {
							angle = 0;
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y, _startSpawnPoint.z + j), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);

						}

						floorTile = (GameObject)Instantiate (BorderFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);

					} else {
						floorTile = (GameObject)Instantiate (BaseFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);
					}
					floorTile.transform.parent = Floor_root.transform;

					spawnDecalProbability = UnityEngine.Random.Range (0f, 1f);

					if (spawnDecalProbability < decalProbability) {

						decalIndex = UnityEngine.Random.Range (0, FloorDecalList.Count);

						decalTile = (GameObject)Instantiate (FloorDecalList[decalIndex], new Vector3 (_startSpawnPoint.x + i, 
							_startSpawnPoint.y + 0.01f, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						decalTile.transform.parent = Floor_root.transform;
					}

					//Roof
					roofTile = (GameObject)Instantiate (BaseRoof, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
						_startSpawnPoint.y + 3, _startSpawnPoint.z + j), Quaternion.Euler (new Vector3 (90, 0, 0)));

					roofTile.transform.parent = Ceiling_root.transform;


					_spawnedRoofList.Add (roofTile);
					_spawnedTileList.Add (floorTile);

					if (tempWallsTile != null) {
						_spawnedTileList.Add (tempWallsTile);
					}

					if (borderTile != null) {
						_spawnedTileList.Add (borderTile);
					}

					if (lineTile != null) {
						_spawnedTileList.Add (lineTile);
					}
				}  }
			break;
		case MODULE_TYPE.PLATFORM:

			// PLATFORM centers its grid like HALL. Column 0 faces the hall side, and the last two
			// columns form the platform edge next to the track.
			_startSpawnPoint = (transform.position - transform.right * ((Dimensions.x * 0.5f) - 0.5f))
				- transform.forward * ((Dimensions.y * 0.5f) - 0.5f);


			for (int i = 0; i < Dimensions.x; i++) {
				for (int j = 0; j < Dimensions.y; j++) {

					// 90 degrees is the facing for the hall-side wall in column 0; the end walls
					// below overwrite it with 0 or 180.
					float angle = 90;

					if (i == 0) {

						// Openings in PlatformEntryList leave column 0 without a wall, so those
						// cells connect to the hall.
						if (DoesntCollideWithEntry (new Vector2 (i, j))) {
							tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
								_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;

							borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
								_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.identity);

							borderTile.transform.parent = Floor_root.transform;

							lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
								_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.identity);
							AttachedColorTiles.Add (lineTile);
							lineTile.transform.parent = Floor_root.transform;

							tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
						}

						floorTile = (GameObject)Instantiate (BorderFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);
					
					} else if (i == Dimensions.x - 1) {
						
						// Edge pieces use a fixed rotation instead of a random yaw, since they
						// need to line up along the platform edge.
						floorTile = (GameObject)Instantiate (PlatformOuterBorder, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (new Vector3(270,0,0)));

					} else if (i == Dimensions.x - 2) {
						
						floorTile = (GameObject)Instantiate (PlatformInnerBorder, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (new Vector3(270,270,0)));
					} else {
						floorTile = (GameObject)Instantiate (BaseFloor, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						floorTile.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270);
						floorTile.transform.position = new Vector3 (_startSpawnPoint.x + i * transform.right.x, _startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z);
					}

					floorTile.transform.parent = Floor_root.transform;

					spawnDecalProbability = UnityEngine.Random.Range (0f, 1f);

					if (spawnDecalProbability < decalProbability) {

						decalIndex = UnityEngine.Random.Range (0, FloorDecalList.Count);

						decalTile = (GameObject)Instantiate (FloorDecalList[decalIndex], new Vector3 (_startSpawnPoint.x + i, 
							_startSpawnPoint.y, _startSpawnPoint.z + j), 
							Quaternion.Euler (transform.rotation.eulerAngles + Vector3.up * UnityEngine.Random.Range (0, 4) * 90 + Vector3.right * 270));

						decalTile.transform.parent = Floor_root.transform;
					}

					// Both end rows are walled across every column, including the two edge
					// columns, closing the platform at each end.
					if (j == 0 || j == Dimensions.y - 1) {
						angle = (j == 0) ? 0 : 180;
						// The yaw is set both at instantiation and again by the chained assignment
						// below; the two values are the same.
						tempWallsTile = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.Euler (new Vector3(0,angle,0)));
						tempWallsTile.transform.parent = Floor_root.transform;

						borderTile = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.identity);

						borderTile.transform.parent = Floor_root.transform;

						lineTile = (GameObject)Instantiate (WallLineColorList [gameMgr.CurrentLine.Id]  , new Vector3 (_startSpawnPoint.x + i * transform.right.x, 
							_startSpawnPoint.y, _startSpawnPoint.z + j * transform.forward.z), Quaternion.identity);
						lineTile.transform.parent = Floor_root.transform;

						tempWallsTile.transform.localEulerAngles = borderTile.transform.localEulerAngles = lineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
					}

					//Roof
					_spawnedRoofList.Add (roofTile);
					_spawnedTileList.Add (floorTile);

					if (tempWallsTile != null) {
						_spawnedTileList.Add (tempWallsTile);
					}

					if (borderTile != null) {
						_spawnedTileList.Add (borderTile);
					}

					if (lineTile != null) {
						_spawnedTileList.Add (lineTile);
					}
				}
			}
			break;
		case MODULE_TYPE.REGULAR_STAIRS:

			// Stairs start half the width to the left plus one unit, at the transform's own height
			// and depth. Unlike the other types, the stairs are not centered in z.
			_startSpawnPoint = new Vector3 (this.transform.position.x - (Dimensions.x * 0.5f) + 1, this.transform.position.y, this.transform.position.z);


			// Stair pieces are two units wide and two units tall, so both loops step by 2. For
			// example, x = 6 gives columns 0 (left), 2 (middle) and 4 (right).
			for (int i = 0; i < Dimensions.x; i += 2) {
				for (int j = 0; j < Dimensions.y; j += 2) {

					if (i == 0) {
						// Each step rises j in y and advances j / 2 in z. j is an even int, so the
						// division is exact: j = 0, 2, 4, 6 gives heights 0, 2, 4, 6 and depths 0,
						// 1, 2, 3.
						floorTile = (GameObject)Instantiate (LeftStairsTile, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + (j / 2)), Quaternion.identity);
						floorTile.transform.parent = Floor_root.transform;

						tempWallsTile = (GameObject)Instantiate (LeftStairsWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + j / 2), Quaternion.identity);
						tempWallsTile.transform.parent = Floor_root.transform;


						borderTile = (GameObject)Instantiate (LeftStairsWallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + j / 2), Quaternion.identity);
						borderTile.transform.parent = Floor_root.transform;


						// Stair line colors follow the station's lineId rather than the game's
						// current line, and they are rotated to lie along the side wall.
						lineTile = (GameObject)Instantiate (LeftStairsWallLineColorList [lineId]  , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + j / 2), Quaternion.Euler(new Vector3(0, 90, 90)));
						AttachedColorTiles.Add (lineTile);
						lineTile.transform.parent = Floor_root.transform;

						roofTile = (GameObject)Instantiate (LeftStairsRoof, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + (j / 2)), Quaternion.identity);
						roofTile.transform.parent = Floor_root.transform;

					} else if (i == (int)Dimensions.x - 2) {
						floorTile = (GameObject)Instantiate (RightStairsTile, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + (j / 2)), Quaternion.identity);
						floorTile.transform.parent = Floor_root.transform;

						tempWallsTile = (GameObject)Instantiate (RightStairsWall, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + j / 2), Quaternion.identity);
						tempWallsTile.transform.parent = Floor_root.transform;


						borderTile = (GameObject)Instantiate (RightStairsWallBorder, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + j / 2), Quaternion.identity);
						borderTile.transform.parent = Floor_root.transform;


						lineTile = (GameObject)Instantiate (RightStairsWallLineColorList [lineId] , new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + j / 2), Quaternion.Euler(new Vector3(0, 90, 270)));
						AttachedColorTiles.Add (lineTile);
						lineTile.transform.parent = Floor_root.transform;

						roofTile = (GameObject)Instantiate (RightStairsRoof, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + (j / 2)), Quaternion.identity);
						roofTile.transform.parent = Ceiling_root.transform;

					} else {
						floorTile = (GameObject)Instantiate (MiddleStairsTile, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + (j / 2)), Quaternion.identity);
						floorTile.transform.parent = Floor_root.transform;

						roofTile = (GameObject)Instantiate (MiddleStairsRoof, new Vector3 (_startSpawnPoint.x + i, _startSpawnPoint.y + j, _startSpawnPoint.z + (j / 2)), Quaternion.identity);
						roofTile.transform.parent = Floor_root.transform;
					}
					// Only the floor piece is recorded; walls, borders, lines and roofs are still
					// destroyed through the root children.
					_spawnedTileList.Add (floorTile);
				}
			}
				break;
			}

		// Platform extras are placed in Floor_root-local coordinates after the main grid.
		if (Type == MODULE_TYPE.PLATFORM) {
			// j runs from -y to 2y - 1, three platform lengths, so the track bed reaches past both
			// ends. For example, y = 30 gives j from -30 to 59.
			for (int j = Mathf.RoundToInt(-(Dimensions.y)); j < (Dimensions.y) * 2; j++) {

				// In C#, % returns 0 for negative multiples as well, so j = -30, -24, ... 54 each
				// place a TrackFloor piece every 6 units. The pieces sit at x / 2 + 2 across and 2
				// units below the platform, at z = -y / 2 + 3 + j.
				if (j % 6 == 0) {
					tempWallsTile = (GameObject)Instantiate (TrackFloor, this.transform.position, Quaternion.identity);
					tempWallsTile.transform.parent = Floor_root.transform;
					tempWallsTile.transform.localPosition = Vector3.right * (Dimensions.x * 0.5f + 2) - Vector3.up * 2 + Vector3.forward * (-Dimensions.y*0.5f+3 + j);
					tempWallsTile.transform.localRotation = Quaternion.Euler (new Vector3(270,0,0));
					_spawnedTileList.Add (tempWallsTile);

					// The ray starts x / 2 + 5 to the right of the module and casts straight down
					// with no length limit. Any hit skips the middle strip and only logs; with no
					// hit, a TrackMiddle piece is placed at that offset.
					if(!Physics.Raycast(transform.position + Vector3.right * (Dimensions.x*0.5f+5), -Vector3.up, Mathf.Infinity)){ 
							tempWallsTile = (GameObject)Instantiate (TrackMiddle, this.transform.position, Quaternion.identity);
							tempWallsTile.transform.parent = Floor_root.transform;
							tempWallsTile.transform.localPosition = Vector3.right * (Dimensions.x * 0.5f + 5) - Vector3.up * 2 + Vector3.forward * (-Dimensions.y * 0.5f + 3 + j);
							tempWallsTile.transform.localRotation = Quaternion.Euler (new Vector3 (270, 0, 0));
							_spawnedTileList.Add (tempWallsTile);
						} else {
							Debug.Log ("MidFloor already spanwed");
						}
					
				}

				// Platform roof pieces are placed every 20 units, only for j within 0 to y - 1.
				// With y = 30, j = 0 and 20 give two pieces, at local z -5 and 15.
				if (j % 20 == 0 && j < Dimensions.y && j >= 0) {

					roofTile = (GameObject)Instantiate (PlatformRoof, this.transform.position, Quaternion.identity);
					roofTile.transform.parent = Ceiling_root.transform;
					roofTile.transform.localPosition = Vector3.right * 8 + Vector3.forward * (-Dimensions.y * 0.5f + 10 + j);
					roofTile.transform.localRotation = Quaternion.Euler (Vector3.up * 180);

					_spawnedRoofList.Add (roofTile);

				}
			}

			// Three Track pieces are placed on the same line: one centered and two shifted by half
			// the Track prefab's world-space z scale in each direction.
			tempWallsTile = (GameObject)Instantiate (Track, this.transform.position, Quaternion.Euler(new Vector3(270,0,0)));
			tempWallsTile.transform.parent = Floor_root.transform;
			tempWallsTile.transform.localPosition = Vector3.right * (Dimensions.x * 0.5f + 2) - Vector3.up * 2;
			_spawnedTileList.Add (tempWallsTile);

			tempWallsTile = (GameObject)Instantiate (Track, this.transform.position, Quaternion.Euler(new Vector3(270,0,0)));
			tempWallsTile.transform.parent = Floor_root.transform;
			tempWallsTile.transform.localPosition = Vector3.right * (Dimensions.x * 0.5f + 2) - Vector3.up * 2 - Vector3.forward *(Track.transform.lossyScale.z * 0.5f);
			_spawnedTileList.Add (tempWallsTile);

			tempWallsTile = (GameObject)Instantiate (Track, this.transform.position, Quaternion.Euler(new Vector3(270,0,0)));
			tempWallsTile.transform.parent = Floor_root.transform;
			tempWallsTile.transform.localPosition = Vector3.right * (Dimensions.x * 0.5f + 2) - Vector3.up * 2 + Vector3.forward *(Track.transform.lossyScale.z * 0.5f);
			_spawnedTileList.Add (tempWallsTile);

			// Tunnel wall pieces close both ends of the platform at local x 8, at z -y / 2 and +y
			// / 2.
			roofTile = (GameObject)Instantiate (PlatformTunnelWall, this.transform.position, Quaternion.identity);
			roofTile.transform.parent = Floor_root.transform;
			roofTile.transform.localPosition = Vector3.right * 8 - Vector3.forward * (Dimensions.y * 0.5f);
			roofTile.transform.localRotation = Quaternion.identity;

			_spawnedTileList.Add (roofTile);

			roofTile = (GameObject)Instantiate (PlatformTunnelWall, this.transform.position, Quaternion.identity);
			roofTile.transform.parent = Floor_root.transform;
			roofTile.transform.localPosition = Vector3.right * 8 + Vector3.forward * (Dimensions.y * 0.5f);
			roofTile.transform.localRotation = Quaternion.identity;

			_spawnedTileList.Add (roofTile);

			// The sign shows the name of this module's own StationId, unlike SetStationTexts,
			// which uses the game's current station.
			StationBuildData station = GameObject.FindGameObjectWithTag("LevelMgr")
				.GetComponent<LevelMgr> ().StationBuildDataList.Find(s => s.StationId == StationId);

			foreach (Text text in CanvasObj.GetComponentsInChildren<Text>()) {
				text.text = station.StationName;
			}
		}

		// Only now is the module moved to its stored placement; the tiles were laid out around its
		// position at the time of the call.
		transform.rotation = Quaternion.Euler (Rotation);
		transform.position = Position;
	}

	/// <summary>
	/// Destroys every child of both roots, whether or not the tiling code spawned it, then clears
	/// the bookkeeping lists. DestroyImmediate removes objects at once, which matters because
	/// TileThisElement rebuilds right after calling this.
	/// </summary>
	public void RemoveTiles(){

		int toBeDestroyed = Floor_root.transform.childCount;

		int roofToBeDestoyed = Ceiling_root.transform.childCount;

		// Iterates from the last child down, so each GetChild(i) stays valid as earlier removals
		// shrink the child list.
		for (int i = roofToBeDestoyed - 1; i >= 0; i--) {
			DestroyImmediate (Ceiling_root.transform.GetChild (i).gameObject);
		}

		for (int i = toBeDestroyed - 1; i >= 0; i--) {
			DestroyImmediate (Floor_root.transform.GetChild (i).gameObject);
		}

		if(_spawnedTileList != null){
			_spawnedTileList.Clear ();
		}
		if (_spawnedRoofList != null) {
			_spawnedRoofList.Clear ();
		}
	}


	/// <summary>
	/// Lets each attached prop create its own objects; the module only forwards the call.
	/// </summary>
	public void SpawnProps(){

		foreach (GenericProp prop in AttachedPropList) {
			prop.Spawn ();
		}

	}
		

	/// <summary>
	/// With no props root the count stays 0 and the loop is skipped. Children are destroyed in
	/// reverse for the same index reason as in RemoveTiles.
	/// </summary>
	public void RemoveProps(){

		int toBeRemovedChilds = 0;

		if (SpawnedProps_root != null) {
			toBeRemovedChilds = SpawnedProps_root.transform.childCount;
		}

		for (int i = toBeRemovedChilds -  1; i >= 0; i--) {
			DestroyImmediate (SpawnedProps_root.transform.GetChild (i).gameObject);
		}

	}

	/// <summary>
	/// Uses the GameMgr singleton's current station rather than StationId, so every module's sign
	/// shows the station the game is currently at.
	/// </summary>
	public void SetStationTexts(){

		Debug.Log (("Set text to: " + GameMgr.Instance.CurrentStation.Name));

		StationBuildData station = GameObject.FindGameObjectWithTag("LevelMgr")
			.GetComponent<LevelMgr> ().StationBuildDataList.Find(s => s.StationId == GameMgr.Instance.CurrentStation.Id);

		Debug.Log (station.StationName);

		foreach (Text text in CanvasObj.GetComponentsInChildren<Text>()) {
			text.text = station.StationName;
		}
	}



	/// <summary>
	/// Returns true when the border cell lies outside every entry in PlatformEntryList. It also has
	/// a side effect: a grid corner cell that lies inside an entry gets a wall built here, because
	/// the caller skips walls for it.
	/// </summary>
	private bool DoesntCollideWithEntry(Vector2 borderCoords){

		bool collides = false;

		GameMgr gameMgr = null;
		LevelMgr levelMgr = null;

		int lineId = -1;

		gameMgr = GameObject.FindGameObjectWithTag("GameMgr").GetComponent<GameMgr>();
		levelMgr = GameObject.FindGameObjectWithTag("LevelMgr").GetComponent<LevelMgr>();

		// Computes the same lineId as TileThisElement, since this helper builds its own
		// line-colored tile.
		lineId = levelMgr.StationBuildDataList.Find(sD => sD.StationId == StationId)
			.KeyValueLineList.Find(kV => kV.Key == ColorLineKey).LineId;


		// Every entry is checked, even after a match has been found.
		foreach (Vector4 entry in PlatformEntryList) {

			if (borderCoords.x >= entry.x && borderCoords.x <= entry.x + entry.z && borderCoords.y >= entry.y && borderCoords.y <= entry.y + entry.w) {

				collides = true;

				// Only the four grid corners qualify: (0, 0), (0, y - 1), (x - 1, 0) and (x - 1, y
				// - 1).
				if (borderCoords.x == 0 && borderCoords.y == 0 || borderCoords.x == 0 && borderCoords.y == Dimensions.y - 1 || borderCoords.x == Dimensions.x - 1 && borderCoords.y == 0 || borderCoords.x == Dimensions.x - 1 && borderCoords.y == Dimensions.y - 1) {

					float angle = 0;

					// An entry with zero x extent is a single column running along z. Its corner
					// cell still needs the wall of the crossing row, so the angle is 0 on row 0
					// and 180 otherwise. For example, entry (0, 0, 0, 3) covers (0, 0) to (0, 3),
					// so (0, 0) gets a 0-degree wall.
					if (entry.z == 0) {
						angle = (borderCoords.y == 0) ? 0 : 180;
					} else if (entry.w == 0) {
						angle = (borderCoords.x == 0) ? 90 : 270;
					}

					// These pieces are parented to Floor_root but not added to _spawnedTileList;
					// RemoveTiles still clears them through the root.
					GameObject wall = (GameObject)Instantiate (BaseWall, new Vector3 (_startSpawnPoint.x + borderCoords.x, _startSpawnPoint.y, _startSpawnPoint.z + borderCoords.y), Quaternion.identity);
					wall.transform.parent = Floor_root.transform;


					GameObject wallBorder = (GameObject)Instantiate (WallBorder, new Vector3 (_startSpawnPoint.x + borderCoords.x, _startSpawnPoint.y, _startSpawnPoint.z + borderCoords.y), Quaternion.identity);
					wallBorder.transform.parent = Floor_root.transform;

					GameObject colorLineTile = (GameObject)Instantiate (WallLineColorList [lineId], new Vector3 (_startSpawnPoint.x + borderCoords.x, _startSpawnPoint.y, _startSpawnPoint.z + borderCoords.y), Quaternion.identity);
					colorLineTile.transform.parent = Floor_root.transform;
					wall.transform.localEulerAngles = wallBorder.transform.localEulerAngles = colorLineTile.transform.localEulerAngles = new Vector3 (0, angle, 0);
				
				}
			
			}
		
		}

		// Returns the inverse flag, so a return value of true means the caller should build a wall
		// for this cell.
		return !collides;
	}
}
