// Stand-in for libNOM.io's SaveContextQueryEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// The context a container is edited in; the numbers are not used.
/// </summary>
public enum SaveContextQueryEnum
{
    Main,
    Expedition,
}
