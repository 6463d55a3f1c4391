[System.Serializable]
public class StaNode {
  public int id;
}
