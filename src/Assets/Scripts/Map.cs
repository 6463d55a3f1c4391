using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Map {
  [SerializeField]
  private List<Line> _linesList;

  public List<Line> LinesList {
    get { return _linesList; }
    set { _linesList = value; }
  }
}
