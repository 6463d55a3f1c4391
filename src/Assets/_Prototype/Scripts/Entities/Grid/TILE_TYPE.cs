/// <summary>
/// Four tile kinds with implicit values 0 to 3, in declaration order.
/// </summary>
public enum TILE_TYPE
{
    BASE,
    BORDER,
    PLATFORM,
    PLATFORM_BUMPS
}
