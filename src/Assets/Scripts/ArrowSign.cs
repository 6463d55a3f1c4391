/*
 * Sets its child TextMesh to "Línea " and a line number. It finds the current station's build data
 * in LevelMgr by the id GameMgr holds, then the line id mapped to this sign's _lineKey.
 */
using UnityEngine;

public class ArrowSign : MonoBehaviour {

  [SerializeField]
  private LINE_KEY _lineKey;

  public void Setup() {
    // If either Find matches nothing, it returns null and the member access after it throws a
    // NullReferenceException.
    int lineId = LevelMgr.Instance.StationBuildDataList.Find(sD => sD.StationId == GameMgr.Instance.CurrentStation.Id)
      .KeyValueLineList.Find(kV => kV.Key == _lineKey).LineId;
    GetComponentInChildren<TextMesh>().text = "Línea " + lineId;
  }
}
