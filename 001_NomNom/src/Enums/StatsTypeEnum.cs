namespace NomNom.Enums;

/// <summary>
/// Base stat of a technology, also the stat of its stat bonuses. Technologies with the same base
/// stat link when adjacent. Only Unspecified is named by callers (ItemWrapper compares the name);
/// App's GetStats* lists name some of the others. The numbers are not used.
/// </summary>
public enum StatsTypeEnum
{
    Unspecified,
    Suit_Armour_Health,
    Suit_Energy,
    Suit_Jetpack,
    Suit_Jetpack_Drain,
    Suit_Jetpack_MidairRefill,
    Suit_Protection,
    Suit_Utility,
    Weapon_Laser,
    Weapon_Projectile,
    Weapon_Projectile_ClipSize,
    Weapon_Projectile_ReloadTime,
    Weapon_Scan,
    Weapon_Scan_Surveying,
    Ship_Armour_Shield,
    Ship_Hyperdrive,
    Ship_Launcher_AutoCharge,
    Ship_Weapons_Guns,
    Ship_Weapons_Guns_BulletsPerShot,
    Freighter_Hyperdrive,
    Freighter_Scanner,
    Vehicle_Engine,
    Vehicle_Gun,
    Vehicle_GunHeatTime,
    Vehicle_Laser,
}
