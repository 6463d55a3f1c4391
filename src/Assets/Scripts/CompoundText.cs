/*
 * A key paired with a list of IntStringKeyPair entries, both exposed as plain get/set properties
 * with no checks.
 */
using System.Collections.Generic;

public class CompoundText {
  private int _key;
  private List<IntStringKeyPair> _textList;

  public int Key {
    get { return _key; }
    set { _key = value; }
  }

  public List<IntStringKeyPair> TextList {
    get { return _textList; }
    set { _textList = value; }
  }
}
