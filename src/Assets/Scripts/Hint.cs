/// <summary>
/// Ties a GameMgr.DIFFICULTY to an IntStringKeyPair, so that a piece of hint text belongs to one
/// difficulty level.
/// </summary>
public class Hint {
  private GameMgr.DIFFICULTY _dif;
  private IntStringKeyPair _keyPair;

  public Hint(GameMgr.DIFFICULTY dif, IntStringKeyPair keyPair) {
    _dif = dif;
    _keyPair = keyPair;
  }

  public GameMgr.DIFFICULTY Dif {
    get { return _dif; }
    set { _dif = value; }
  }

  public IntStringKeyPair KeyPair {
    get { return _keyPair; }
    set { _keyPair = value; }
  }
}
