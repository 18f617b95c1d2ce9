namespace NomNom.Enums;

/// <summary>
/// None is the default owner of inventories and items. Names double as translation keys
/// (InventoryChest); the numbers are not used. Maintenance owns the portal glyphs and other
/// technology that no inventory takes; ItemWrapper.IsLearnable skips it, glyphs aside.
/// </summary>
public enum TechnologyCategoryEnum
{
    None,
    Suit,
    Weapon,
    Ship,
    AllShips,
    AllShipsExceptAlien,
    AlienShip,
    RobotShip,
    Corvette,
    Freighter,
    Exocraft,
    AllVehicles,
    Colossus,
    Submarine,
    Mech,
    Chest,
    Cooking,
    Salvage,
    Settlement,
    Maintenance,
}
