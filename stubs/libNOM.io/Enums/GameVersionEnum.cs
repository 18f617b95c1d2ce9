// Stand-in for libNOM.io's GameVersionEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// The versions named by the container's IsVersion flags, in the order of their version numbers
/// (220 Synthesis to 630 XenoArena), so a later version compares greater.
/// </summary>
public enum GameVersionEnum
{
    Synthesis,
    Origins,
    Companions,
    Prisms,
    Frontiers,
    Emergence,
    Sentinel,
    Outlaws,
    Endurance,
    Waypoint,
    Echoes,
    Omega,
    WorldsPartII,
    Beacon,
    XenoArena,
}
