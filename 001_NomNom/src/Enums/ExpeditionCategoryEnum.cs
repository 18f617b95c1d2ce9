namespace NomNom.Enums;

/// <summary>
/// Names are the save's ExpeditionCategory strings. Values are positions in the category list,
/// which is built from the names in this order.
/// </summary>
public enum ExpeditionCategoryEnum
{
    Exploration,
    Diplomacy,
}
