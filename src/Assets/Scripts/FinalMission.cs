/*
 * A serializable final mission: the costume id is serialized, while the state from START to FINISH
 * is a private field without SerializeField and so is not serialized by Unity.
 */
using UnityEngine;

[System.Serializable]
public class FinalMission {
  public enum STATE { START, STATION_REACHED, COSTUME_PICKED, COSTUME_USED, MINIGAME, FINISH };

  [SerializeField]
  private int _costumeId;

  private FinalMission.STATE _fmState;

  public FinalMission.STATE FM_STATE {
    get { return _fmState; }
    set { _fmState = value; }
  }

  public int CostumeId {
    get { return _costumeId; }
    set { _costumeId = value; }
  }
}
