/// <summary>
/// Eleven texture values numbered 0 to 10; reordering changes every number after.
/// </summary>
public enum TILE_TEXTURE
{
    BLACK,
    BLUE,
    DARK_BLUE,
    GRAY,
    GREEN,
    MARBLE,
    CREAM,
    PLATFORM_BUMPS,
    PLATFORM_BUMPS_YELLOW,
    RED,
    WHITE,
}
