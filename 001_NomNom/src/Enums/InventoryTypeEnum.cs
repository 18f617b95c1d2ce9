namespace NomNom.Enums;

/// <summary>
/// Names are written to the save (Type.InventoryType) and used as translation keys; the numbers
/// are not used.
/// </summary>
public enum InventoryTypeEnum
{
    Product,
    Substance,
    Technology,
}
