namespace NomNom.Enums;

/// <summary>
/// Hidden = 0 and every other state above it: InventorySlot.IsVisible tests State > 0.
/// </summary>
public enum InventorySlotStateEnum
{
    Hidden,
    Disabled,
    Enabled,
    Occupied,
}
