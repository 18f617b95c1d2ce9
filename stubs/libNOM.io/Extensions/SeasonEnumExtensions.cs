// Stand-in for libNOM.io's SeasonEnum extensions (the library is not served here).
using libNOM.io.Enums;

namespace libNOM.io.Extensions;

public static class SeasonEnumExtensions
{
    /// <summary>
    /// The season's number as shown to the user: its position in SeasonEnum counted from 1, so
    /// REMIX_1 to REMIX_5 are 1 to 5 and FINAL_MILESTONE is 6.
    /// </summary>
    public static int GetActualNumber(this SeasonEnum season) => (int)season + 1;
}
