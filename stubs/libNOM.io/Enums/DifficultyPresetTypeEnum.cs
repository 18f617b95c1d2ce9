// Stand-in for libNOM.io's DifficultyPresetTypeEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// Names form GAMEMODE_ translation keys. Milestone ranks use HardMode thresholds for presets at or
/// above HARDCORE, so only HARDCORE and PERMADEATH may follow it.
/// </summary>
public enum DifficultyPresetTypeEnum
{
    CUSTOM,
    ATLAS,
    CREATIVE,
    NORMAL,
    HARDCORE,
    PERMADEATH,
}
