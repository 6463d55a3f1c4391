/*
 * A map station: an int id and a name, both read and written as XML attributes of the station
 * element.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class Station {
  [SerializeField]
  private int _id;
  [SerializeField]
  private string _name;

  [XmlAttribute]
  public int Id {
    get { return _id; }
    set { _id = value; }
  }

  [XmlAttribute]
  public string Name {
    get { return _name; }
    set { _name = value; }
  }
}
