namespace NomNom.Enums;

/// <summary>
/// Names are the save's FrigateClass strings. Values are positions in the frigate type list, which
/// is built from the names in this order.
/// </summary>
public enum FrigateClassEnum
{
    Combat,
    Exploration,
    Mining,
    Diplomacy,
    Support,
    Normandy,
    DeepSpace,
    DeepSpaceCommon,
}
