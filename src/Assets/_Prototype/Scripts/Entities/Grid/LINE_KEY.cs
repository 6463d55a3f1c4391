/// <summary>
/// Five keys, A to E, with default underlying values 0 to 4.
/// </summary>
public enum LINE_KEY
{
    A,

    B,

    C,

    D,

    E
}
