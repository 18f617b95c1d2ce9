// Stand-in for libNOM.collect's PlaceTypeEnum (the library is not served here).

namespace libNOM.collect.Enums;

/// <summary>
/// What a collected place shows; chosen by the user, not read from the save. The values run
/// 0..n-1 because the program uses them as list positions; the names are its translation keys
/// and part of its Discord resource keys (UriDiscordSharingPlace&lt;name&gt;).
/// </summary>
public enum PlaceTypeEnum
{
    Other,
    Planet,
    SolarSystem,
    Base,
    Structure,
}
