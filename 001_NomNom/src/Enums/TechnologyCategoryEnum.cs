namespace NomNom.Enums;

/// <summary>
/// None is the default owner of inventories and items. Names double as translation keys
/// (InventoryChest); the numbers are not used.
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
}
