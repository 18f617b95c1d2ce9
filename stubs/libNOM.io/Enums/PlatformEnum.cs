// Stand-in for libNOM.io's PlatformEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// Settings stores the humanized name (PreferredPlatform); the numbers are not used. Unknown is
/// the command line's starting value.
/// </summary>
public enum PlatformEnum
{
    Unknown,
    Gog,
    Microsoft,
    Playstation,
    Steam,
    Switch,
    Library,
}
