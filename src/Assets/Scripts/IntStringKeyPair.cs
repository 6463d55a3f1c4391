/// <summary>
/// A mutable int key and string value; both can be replaced after construction through the
/// properties.
/// </summary>
public class IntStringKeyPair {
  private int _key;
  private string _value;

  public IntStringKeyPair(int key, string value) {
    _key = key;
    _value = value;
  }

  public int Key {
    get { return _key; }
    set { _key = value; }
  }

  public string Value {
    get { return _value; }
    set { _value = value; }
  }
}
