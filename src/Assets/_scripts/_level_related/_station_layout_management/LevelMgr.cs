/*
 * Restyles and relabels the station modules in the current scene for one station id.
 * SetStationTextures copies textures from the matching StationBuildData onto each module's tiles.
 * RespawnSignsAndTexts refreshes module texts and sets up the tagged signs. A second LevelMgr does
 * not destroy itself; Instance simply stays on the first one.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelMgr : MonoBehaviour {

	public static LevelMgr Instance;

	[SerializeField]
	private List<StationBuildData> _stationBuildDataList;

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	public void SetStationTextures(int stationId) {
		StationBuildData station = _stationBuildDataList.Find(sD => sD.StationId == stationId);
		Debug.Log("Setting textures of station: " + station.StationName);

		foreach (StationModule module in FindObjectsOfType<StationModule>()) {
			SetTileTexture(module.BaseFloor, station.BaseFloorTx);
			SetTileTexture(module.BorderFloor, station.BorderFloorTx);
			SetTileTexture(module.PlatformOuterBorder, station.PlatformBorderTx);
			SetTileTexture(module.PlatformInnerBorder, station.PlatformBumpsTx);
			SetTileTexture(module.WallColorLine, station.WallColorLineTx);
			SetTileTexture(module.BaseWall, station.BaseWallTx);
		}
	}

	public void RespawnSignsAndTexts(int stationId) {
		foreach (StationModule module in FindObjectsOfType<StationModule>()) {
			if (module.CanvasObj != null) {
				module.SetStationTexts();
			}
		}
		foreach (GameObject sign in GameObject.FindGameObjectsWithTag("Sign")) {
			sign.GetComponent<Cartel>().Setup(GameMgr.Instance.CurrentLine.Id, stationId);
		}
		foreach (GameObject sign in GameObject.FindGameObjectsWithTag("LineSign")) {
			sign.GetComponent<ArrowSign>().Setup();
		}
	}

	private void SetTileTexture(GameObject tile, Texture texture) {
		if (tile != null) {
			// sharedMaterial is the material asset shared by every renderer using it, so one
			// assignment restyles every tile that uses that material.
			tile.renderer.sharedMaterial.mainTexture = texture;
		}
	}

	public List<StationBuildData> StationBuildDataList {
		get { return _stationBuildDataList; }
		set { _stationBuildDataList = value; }
	}
}
