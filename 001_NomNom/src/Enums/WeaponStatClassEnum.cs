namespace NomNom.Enums;

/// <summary>
/// All must stay last: the type list drops the last name. Values must equal those of
/// libNOM.collect's WeaponTypeEnum. Names are Globals.Weapons keys.
/// </summary>
public enum WeaponStatClassEnum
{
    Pistol,
    Rifle,
    Pristine,
    Alien,
    Royal,
    All,
}
