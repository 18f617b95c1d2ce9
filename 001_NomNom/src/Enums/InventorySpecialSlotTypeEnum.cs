namespace NomNom.Enums;

/// <summary>
/// Names are written to the save (SpecialSlots[].Type.InventorySpecialSlotType).
/// </summary>
public enum InventorySpecialSlotTypeEnum
{
    TechBonus,
}
