/*
 * Keeps a single MapMgr across scene loads, loads the metro map from an XML text resource, and
 * finds paths between stations. LoadMapObject must run before GetStationListPath, which reads
 * _map. The search is breadth-first, and two stations are joined when they sit next to each other
 * in any line's list. The result therefore has the fewest stops, not the shortest distance, and
 * changing lines costs nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class MapMgr : MonoBehaviour {
  public static MapMgr Instance;

  [SerializeField]
  private string _mapFileName = "Map/MetroMap";

  private Map _map;

  void Awake() {
    if (Instance != null && Instance != this) {
      Destroy(gameObject);
      return;
    }
    if (Instance == null) {
      Instance = this;
    }
    DontDestroyOnLoad(gameObject);
  }

  public void LoadMapObject() {
    TextAsset xmlAsset = Resources.Load(_mapFileName) as TextAsset;
    XmlSerializer serializer = new XmlSerializer(typeof(Map));
    _map = (Map)serializer.Deserialize(new StringReader(xmlAsset.text));
    Debug.Log("Map loaded: " + _map.LinesList.Count + " lines");
  }

  public List<StaNode> GetStationListPath(int fromStationId, int fromLineId, int toStationId, int toLineId) {
    Line fromLine = _map.LinesList.Find(l => l.Id == fromLineId);
    Line toLine = _map.LinesList.Find(l => l.Id == toLineId);
    // Each endpoint must be on the line given for it, but the lines play no further part, because
    // the search below walks every line.
    if (fromLine == null || toLine == null || !fromLine.StationsList.Exists(s => s.Id == fromStationId) || !toLine.StationsList.Exists(s => s.Id == toStationId)) {
      Debug.Log("No path from " + fromStationId + " to " + toStationId);
      return null;
    }

    // previous maps each reached station id to the id it was reached from. The start maps to
    // itself, which also marks it as visited.
    Dictionary<int, int> previous = new Dictionary<int, int>();
    Queue<int> open = new Queue<int>();
    previous[fromStationId] = fromStationId;
    open.Enqueue(fromStationId);
    while (open.Count > 0 && !previous.ContainsKey(toStationId)) {
      int current = open.Dequeue();
      foreach (Line line in _map.LinesList) {
        int index = line.StationsList.FindIndex(s => s.Id == current);
        if (index < 0) {
          continue;
        }
        for (int next = index - 1; next <= index + 1; next += 2) {
          if (next >= 0 && next < line.StationsList.Count && !previous.ContainsKey(line.StationsList[next].Id)) {
            previous[line.StationsList[next].Id] = current;
            open.Enqueue(line.StationsList[next].Id);
          }
        }
      }
    }

    if (!previous.ContainsKey(toStationId)) {
      Debug.Log("No path from " + fromStationId + " to " + toStationId);
      return null;
    }
    List<StaNode> path = new List<StaNode>();
    // Walks back from the goal through previous, inserting at the front, so the list runs from
    // start to goal. For example, if 5 was reached from 3 and 3 from 1, the path is 1, 3, 5; if
    // start equals goal, the path is just the start.
    for (int id = toStationId; id != fromStationId; id = previous[id]) {
      path.Insert(0, new StaNode { id = id });
    }
    path.Insert(0, new StaNode { id = fromStationId });
    return path;
  }

  public Map Map {
    get { return _map; }
    set { _map = value; }
  }
}
