// Stand-in for libNOM.collect's WeaponTypeEnum (the library is not served here).

namespace libNOM.collect.Enums;

/// <summary>
/// Multi-tool type kept with a collected weapon. The values must equal those of
/// NomNom.Enums.WeaponStatClassEnum (which adds All after Royal), since the program converts
/// between the two by number.
/// </summary>
public enum WeaponTypeEnum
{
    Pistol,
    Rifle,
    Pristine,
    Alien,
    Royal,
}
