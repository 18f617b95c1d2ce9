// Stand-in for libNOM.io's LoadingStrategyEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// Settings stores the humanized name; the numbers are not used.
/// </summary>
public enum LoadingStrategyEnum
{
    Full,
}
