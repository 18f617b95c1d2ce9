namespace NomNom.Enums;

/// <summary>
/// Unknown is the value until an inventory sets its category. Names double as translation keys;
/// the numbers are not used.
/// </summary>
public enum InventoryCategoryEnum
{
    Unknown,
    General,
    Technology,
    Cargo,
    Salvage,
}
