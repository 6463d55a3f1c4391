/*
 * A map line with an id, written as an XML attribute, and an ordered station list; MapMgr treats
 * neighbours in that list as connected.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class Line {
  [SerializeField]
  private int _id;
  [SerializeField]
  private List<Station> _stationsList;

  [XmlAttribute]
  public int Id {
    get { return _id; }
    set { _id = value; }
  }

  public List<Station> StationsList {
    get { return _stationsList; }
    set { _stationsList = value; }
  }
}
