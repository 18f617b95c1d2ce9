// Stand-in for libNOM.io's SeasonEnum (the library is not served here).

namespace libNOM.io.Enums;

/// <summary>
/// Seasons below FINAL_MILESTONE get a labelled name in the slot list, so the remix seasons must
/// come before it.
/// </summary>
public enum SeasonEnum
{
    REMIX_1,
    REMIX_2,
    REMIX_3,
    REMIX_4,
    REMIX_5,
    FINAL_MILESTONE,
}
