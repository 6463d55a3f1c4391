/*
 * Writes the station name and "Línea <id>" on its child TextMesh, looked up by line id and then
 * station id in MapMgr's map.
 */
using UnityEngine;

public class Cartel : MonoBehaviour {

  public void Setup(int lineId, int stationId) {
    Line line = MapMgr.Instance.Map.LinesList.Find(l => l.Id == lineId);
    Station station = line.StationsList.Find(s => s.Id == stationId);
    GetComponentInChildren<TextMesh>().text = station.Name + "\nLínea " + line.Id;
  }
}
