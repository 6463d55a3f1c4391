/// <summary>
/// Exposes one read-only boolean, isSingletonObject, to implementers within this assembly only.
/// </summary>
internal interface ISingletonMonoBehaviour
{
    // Properties
    bool isSingletonObject { get; }
}
