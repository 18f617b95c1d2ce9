namespace NomNom.Enums;

/// <summary>
/// Names are the "type" values passed to the collection and JSON dialogs; the numbers are not used.
/// </summary>
public enum CollectionTypeEnum
{
    Outfit,
    Starship,
    SquadronPilot,
    Weapon,
    Vehicle,
    Companion,
    Freighter,
    Frigate,
    Settlement,
    Base,
    Place,
    Save,
}
