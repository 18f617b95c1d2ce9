// Stand-in for libNOM.io's SaveTypeEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// Tells the containers of one slot apart; names are translation keys. Callers name no member.
/// </summary>
public enum SaveTypeEnum
{
}
