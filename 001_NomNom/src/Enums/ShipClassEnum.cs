namespace NomNom.Enums;

/// <summary>
/// Type lists drop the first and the last name, so Freighter (0) and Unknown (last) are never
/// offered and a ship's value is its list position + 1. Names are Globals.Ships keys.
/// </summary>
public enum ShipClassEnum
{
    Freighter,
    Alien,
    Dropship,
    Fighter,
    FighterClassicGold,
    FighterSpecialSwitch,
    Royal,
    Sail,
    Shuttle,
    Unknown,
}
