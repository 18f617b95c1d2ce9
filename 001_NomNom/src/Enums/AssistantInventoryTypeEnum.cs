/*
 * Two enums for an inventory's kind and section; Unknown is 0 in both, so it is the value an unset
 * property keeps.
 */
namespace NomNom.Enums;

public enum AssistantInventoryTypeEnum
{
    Unknown,
    Exosuit,
    Starship,
    Roamer,
    Nomad,
    Pilgrim,
    Colossus,
    Minotaur,
    Nautilon,
    Freighter,
    StorageContainer0,
    StorageContainer1,
    StorageContainer2,
    StorageContainer3,
    StorageContainer4,
    StorageContainer5,
    StorageContainer6,
    StorageContainer7,
    StorageContainer8,
    StorageContainer9,
    NutrientProcessor,
    MultiTool,
}

public enum AssistantSubInventoryTypeEnum
{
    Unknown,
    General,
    Cargo,
    Tech,
}
