/*
 * Exposes a settlement's production output as a fixed, non-resizable 2-by-1 cargo inventory, read
 * from the SettlementStatesV2 entry at JsonIndex. Load turns each ProductionState element into a
 * slot on row 0. GetSlot and SetSlot read and replace those same elements by index. CanAddItem
 * keeps out null, technology and procedural items.
 */
namespace NomNom.Models;

using libNOM.map;
using NomNom.Enums;
using NomNom.Extensions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents a <see cref="TechnologyCategoryEnum.Settlement">Settlement</see> <see cref="Inventory"/>.
/// </summary>
/// <inheritdoc />
public class InventorySettlement : Inventory
{
    /// <summary>
    /// The path is resolved on every access, so it follows the save's current context instead of a
    /// cached object.
    /// </summary>
    protected override JObject JInventory => (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{this.JsonIndex}]");

    /// <inheritdoc />
    public override int Height
    {
        get => 1;
        // Assignments are ignored so the grid stays 1 high; the Width setter below does the same
        // to keep it 2 wide.
        set
        {
            return;
        }
    }

    /// <inheritdoc />
    public override int Width
    {
        get => 2;
        set
        {
            return;
        }
    }

    /// <inheritdoc />
    public override long HeightMax => 1;

    /// <inheritdoc />
    public override long WidthMax => 2;

    /// <summary>
    /// Initializes a new instance of the <see cref="InventorySettlement"/> class.
    /// </summary>
    /// <inheritdoc />
    public InventorySettlement(int settlementIndex) : base(settlementIndex)
    {
        IsResizable = false;
        IsSlotStateChangeable = false;

        OwnerEnum = TechnologyCategoryEnum.Settlement;
        OwnerEnums = [TechnologyCategoryEnum.Settlement];

        CategoryEnum = InventoryCategoryEnum.Cargo;

        Load();
        SetInternationalizationProperties();
    }

    /// <inheritdoc />
    protected override void Load()
    {
        // With no save loaded, no slots are built and Slots is left as it was.
        if (Global.SaveContainer.IsLoaded)
        {
            _slots = new InventorySlot[WidthMax, HeightMax];

            // Each production entry maps to column equal to its index and row 0; for example,
            // entry 1 becomes _slots[1, 0].
            foreach (var (sIndex, sToken) in JInventory["ProductionState"].Index())
            {
                var arrayIndex_X = sIndex;
                var arrayIndex_Y = 0;

                _slots[arrayIndex_X, arrayIndex_Y] = new(this, sIndex, arrayIndex_X, arrayIndex_Y);
            }

            Slots.AddRange(_slots.ToEnumerable());
        }
    }

    /// <inheritdoc />
    public override bool CanAddItem(ItemWrapper item)
    {
        if (item is null)
        {
            return false;
        }

        return !item.IsTechnology && !item.IsProcedural;
    }

    /// <inheritdoc />
    public override JObject GetSlot(int index)
    {
        // Indices that fail the IsValidIndex(2) check return null instead of reading the array;
        // SetSlot ignores them the same way.
        if (index.IsValidIndex(2))
        {
            return JInventory["ProductionState"][index] as JObject;
        }

        return null;
    }

    /// <inheritdoc />
    public override void SetSlot(int index, JObject value)
    {
        if (index.IsValidIndex(2))
        {
            JInventory["ProductionState"][index] = value;
        }
    }
}
