/*
 * Holds the inspector-set data for building a station: its name, id and type, its floor, platform
 * and wall textures, and a serializable list pairing LINE_KEY values with line ids.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LineKeyValue
{
	public LINE_KEY Key;
	public int LineId;
}

public class StationBuildData : MonoBehaviour {
	
	public string 					StationName;
	public int 						StationId;
	public STATION_TYPE 			StationType;
	public Texture 					BaseFloorTx;
	public Texture 					BorderFloorTx;
	public Texture					PlatformBorderTx;
	public Texture					PlatformBumpsTx;
	public Texture					WallColorLineTx;
	public Texture					BaseWallTx;

	public List<LineKeyValue> 		KeyValueLineList;
}
