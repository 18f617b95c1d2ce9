// Stand-in for libNOM.io's SaveTypeEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// Tells the containers of one slot apart; names are translation keys. In a save folder the type is
/// the middle part of the file name: "auto" is AutoSave, "manual" is ManualSave.
/// </summary>
public enum SaveTypeEnum
{
    AutoSave,
    ManualSave,
}
