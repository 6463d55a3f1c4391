/*
 * A component holding inspector-editable lists of location ids and object ids plus one line id.
 * The lists start empty rather than null, and the component has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionObjectSpot : MonoBehaviour {
  [SerializeField]
  private List<int> _questLocationIdList = new List<int>();
  [SerializeField]
  private int _questIdLine;
  [SerializeField]
  private List<int> _questObjectIdList = new List<int>();

  public List<int> QuestLocationIdList {
    get { return _questLocationIdList; }
    set { _questLocationIdList = value; }
  }

  public int QuestIdLine {
    get { return _questIdLine; }
    set { _questIdLine = value; }
  }

  public List<int> QuestObjectIdList {
    get { return _questObjectIdList; }
    set { _questObjectIdList = value; }
  }
}
