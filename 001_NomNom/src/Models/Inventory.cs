/*
 * Wraps one inventory node of the loaded save JSON as a grid of slots that the UI can show, resize
 * and edit. Reads and writes go straight to the JSON through the abstract JInventory node, while
 * an in-memory grid (_slots) and the bound Slots collection hold the same InventorySlot objects.
 * Load fills the grid from the stored "Slots" array and pads every other cell with an empty slot.
 * Drag and drop, item deletion and slot swaps update the JSON, both slot collections and any
 * technology-slot listeners together. Slot enablement and supercharging are stored as coordinate
 * entries in "ValidSlotIndices" and "SpecialSlots".
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Humanizer;
using NomNom.Controls;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;
using NomNom.Models.Database;
using Serilog;
using Technology = NomNom.Models.Database.Technology;
using Newtonsoft.Json.Linq;

namespace NomNom.Models;

public abstract class Inventory : ModelsBase, IDropTarget, IRenamable
{
    /// <summary>
    /// Grid indexed [x, y], sized WidthMax by HeightMax rather than the current Width by Height, so
    /// cells outside the visible area still hold slot objects.
    /// </summary>
    protected InventorySlot?[,]? _slots;

    protected bool _isTechInstallable = true;

    private const string IMAGE_EMPTY_GENERAL = "TEXTURES.UI.FRONTEND.COMPONENTS.EMPTYSLOTCIRCLE.DDS";

    private const string IMAGE_EMPTY_TECH = "TEXTURES.UI.FRONTEND.COMPONENTS.EMPTYSLOTCIRCLE.TECH.DDS";

    private const string IMAGE_EMPTY_CARGO = "TEXTURES.UI.FRONTEND.COMPONENTS.EMPTYSLOTCIRCLE.CARGO.DDS";

    protected string? _propertyName;

    public ObservableCollection<InventorySlot?> Slots { get; } = [];

    /// <summary>
    /// This inventory's own JSON node; every getter and setter below reads or writes through it.
    /// </summary>
    protected abstract JObject JInventory { get; }

    /// <summary>
    /// Root object of the whole loaded save, as opposed to the single inventory node in JInventory.
    /// </summary>
    protected static JObject JObject
    {
        get
        {
            return Global.SaveContainer.GetJsonObject();
        }
    }

    public bool IsNameable { get; protected set; }

    public bool IsResizable { get; protected set; } = true;

    public bool IsSlotStateChangeable { get; protected set; } = true;

    public bool IsTechInstallable
    {
        get
        {
            // Cargo inventories never accept technology, whatever the backing field says.
            return CategoryEnum != InventoryCategoryEnum.Cargo && _isTechInstallable;
        }
        protected set
        {
            _isTechInstallable = value;
        }
    }

    public bool IsTechOnly
    {
        get
        {
            return CategoryEnum == InventoryCategoryEnum.Technology;
        }
    }

    public virtual bool CanSupercharge
    {
        get
        {
            // Needs both the save flag and a technology-only inventory.
            return Global.SaveContainer.IsVersion405WaypointWithSuperchargedSlots
                   && IsTechOnly;
        }
    }

    public virtual bool ShowControls { get; } = true;

    public ImageSource? IconEmpty
    {
        get
        {
            // An Unknown category has no empty-slot image and yields null.
            return CategoryEnum switch
            {
                InventoryCategoryEnum.General => Global.GetResourceImage(IMAGE_EMPTY_GENERAL),
                InventoryCategoryEnum.Technology => Global.GetResourceImage(IMAGE_EMPTY_TECH),
                InventoryCategoryEnum.Cargo => Global.GetResourceImage(IMAGE_EMPTY_CARGO),
                _ => null
            };
        }
    }

    public string DisplayName { get; protected set; } = null!;

    public long ProductMaxStorageMultiplier
    {
        get
        {
            // Falls back to 5 when the save has no such token; the substance multiplier below
            // falls back to 2 in the same way.
            return JInventory.SelectToken("ProductMaxStorageMultiplier")?.Value<long>() ?? 5;
        }
    }

    public long SubstanceMaxStorageMultiplier
    {
        get
        {
            return JInventory.SelectToken("SubstanceMaxStorageMultiplier")?.Value<long>() ?? 2;
        }
    }

    public TechnologyCategoryEnum OwnerEnum { get; protected set; } = TechnologyCategoryEnum.None;

    public virtual TechnologyCategoryEnum[] OwnerEnums { get; protected set; } = [TechnologyCategoryEnum.None];

    public virtual int Height
    {
        get
        {
            return JInventory.SelectToken("Height")?.Value<int>() ?? 0;
        }
        set
        {
            // The JSON is written before Resize runs, because Resize reads Height back from the
            // JSON to decide which rows to disable.
            JInventory["Height"] = value;
            Resize(false, true);
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Special edge case for handling the need to disable resizing if the respective axis's border slots
    /// have placed an item with a 2x2+ area footprint, to avoid data corruption
    /// </summary>
    private bool HeightIsBlockedByItem
    {
        get
        {
            // Bottom row of the current height. For example, with Height 4 the check looks at row
            // Y = 3.
            int border = Height - 1;

            return Slots.Any(e => e.Y == border && e.IsLocked);
        }
    }

    public virtual long HeightMax
    {
        get
        {
            return Global.SaveContainerWrapper.Database.Globals.Inventories.MaxHeightGeneral;
        }
    }

    public virtual long HeightMin
    {
        get
        {
            // A locked slot on the bottom row pins the minimum to the current height. For example,
            // Height 4 with a locked slot at Y = 3 gives a minimum of 4, so the height cannot
            // shrink; otherwise the minimum is 1.
            return HeightIsBlockedByItem ? long.Max(1, Height) : 1;
        }
    }

    public virtual int Width
    {
        get
        {
            return JInventory.SelectToken("Width")?.Value<int>() ?? 0;
        }
        set
        {
            // Written before Resize for the same reason as in the Height setter.
            JInventory["Width"] = value;
            Resize(true, false);
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    private bool WidthIsBlockedByItem
    {
        get
        {
            int border = Width - 1;

            return Slots.Any(e => e.X == border && e.IsLocked);
        }
    }

    public virtual long WidthMax
    {
        get
        {
            return Global.SaveContainerWrapper.Database.Globals.Inventories.MaxWidthGeneral;
        }
    }

    public virtual long WidthMin
    {
        get
        {
            return WidthIsBlockedByItem ? long.Max(1, Width) : 1;
        }
    }

    public int SlotsOccupiedCount
    {
        get
        {
            // Counts entries in the stored "Slots" array, which lists only occupied slots, so it
            // is also the index the next appended slot will get.
            return JInventory["Slots"]?.Count() ?? 0;
        }
    }

    public InventoryCategoryEnum CategoryEnum { get; protected set; } = InventoryCategoryEnum.Unknown;

    public InventoryClassEnum Class
    {
        get
        {
            // Assumes the node has Class.InventoryClass; a missing token throws here.
            string value = JInventory.SelectToken("Class.InventoryClass")!.Value<string>()!;

            // The stored text "-1" is read as class C; any other text is parsed by DehumanizeTo.
            if (value == "-1")
            {
                return InventoryClassEnum.C;
            }

            return value.DehumanizeTo<InventoryClassEnum>();
        }
        set
        {
            JInventory["Class"]!["InventoryClass"] = value.ToString();

            OnSetSaveProperty(value);
        }
    }

    public int JsonIndex { get; }

    public string Name
    {
        get
        {
            return JInventory.SelectToken("Name")?.Value<string>() ?? string.Empty;
        }
        set
        {
            // The name passes through AdjustName before storage, and DisplayName is then rebuilt
            // from the stored value.
            JInventory["Name"] = ((IRenamable)this).AdjustName(value);

            SetInternationalizationProperties();

            OnSetSaveProperty(value);
        }
    }

    /// <summary>
    /// A JSON index alone leaves the property name null, so the category stays Unknown.
    /// </summary>
    public Inventory(int jsonIndex)
        : this(null, jsonIndex)
    { }

    /// <summary>
    /// A property name alone uses -1 as the JSON index.
    /// </summary>
    public Inventory(string? propertyName)
        : this(propertyName, -1)
    { }

    public Inventory(string? propertyName, int jsonIndex)
    {
        _propertyName = propertyName;

        if (_propertyName is not null)
        {
            // In 4.00 Waypoint saves any property not ending in "TechOnly" is taken as Cargo; in
            // other saves only a "Cargo" suffix does, and other names keep Unknown.
            if (Global.SaveContainer.IsVersion400Waypoint)
            {
                if (_propertyName.EndsWith("TechOnly", StringComparison.Ordinal))
                {
                    CategoryEnum = InventoryCategoryEnum.Technology;
                }
                else
                {
                    CategoryEnum = InventoryCategoryEnum.Cargo;
                }
            }
            else if (_propertyName.EndsWith("TechOnly", StringComparison.Ordinal))
            {
                CategoryEnum = InventoryCategoryEnum.Technology;
            }
            else if (_propertyName.EndsWith("Cargo", StringComparison.Ordinal))
            {
                CategoryEnum = InventoryCategoryEnum.Cargo;
            }
        }

        JsonIndex = jsonIndex;

        // Load runs here only when OwnerEnum, as seen at this point of construction, is neither
        // Settlement nor None.
        if (OwnerEnum != TechnologyCategoryEnum.Settlement && OwnerEnum != TechnologyCategoryEnum.None)
        {
            Load();
        }

        SetInternationalizationProperties();
    }

    protected virtual void Load()
    {
        // Nothing is built until the save is loaded, so _slots stays null and Slots empty before
        // then.
        if (Global.SaveContainer.IsLoaded)
        {
            _slots = new InventorySlot[WidthMax, HeightMax];

            foreach ((int index, JToken? slot) in JInventory["Slots"]!.Index())
            {
                // Each stored entry carries its own grid position; its position in the "Slots"
                // array becomes the slot's index.
                int x = slot["Index"]!["X"]!.Value<int>();
                int y = slot["Index"]!["Y"]!.Value<int>();

                _slots[x, y] = new(this, index, x, y);
            }

            // Empty slots
            for (int x = 0; x < WidthMax; x++)
            {
                for (int y = 0; y < HeightMax; y++)
                {
                    // Cells without a stored entry get an empty slot with index -1, so every cell
                    // of the grid holds a slot object.
                    _slots[x, y] ??= new(this, -1, x, y);
                }
            }

            Slots.AddRange(_slots.ToEnumerable());
        }
    }

    public override void SetInternationalizationProperties()
    {
        // Nameable inventories translate their stored name; others translate the category name,
        // such as "Cargo".
        DisplayName = StaticI18N.GetTranslation(IsNameable ? Name : CategoryEnum.ToString());
    }

    public virtual bool CanAddItem(ItemWrapper? item)
    {
        // Technology-only inventories take only technology whose owner is listed in OwnerEnums.
        if (IsTechOnly)
        {
            return item!.InventoryType == InventoryTypeEnum.Technology
                   && OwnerEnums.Contains(item.InventoryOwner);
        }

        if (IsTechInstallable)
        {
            // Mixed inventories take any item without an owner, or one owned by a listed owner.
            return item!.InventoryOwner == TechnologyCategoryEnum.None
                   || OwnerEnums.Contains(item.InventoryOwner);
        }

        // The remaining case is a Cargo inventory, which refuses technology of any kind.
        return item!.InventoryType != InventoryTypeEnum.Technology;
    }

    /// <summary>
    /// Cheap helper to lookup number of nodes in inventory for a given techGroup
    /// </summary>
    public int GetAdjacentCountForProceduralTechGroup(string techGroup)
    {
        // This counts every matching slot across the whole grid, not just neighbours.
        return _slots!
            .ToEnumerable()
            .Where(e => e.IsProceduralTechnology && (e.Item!.Data as Technology)!.ProceduralData.Group.Equals(techGroup, StringComparison.Ordinal))
            .Count();
    }

    /// <summary>
    /// Cheap helper to lookup number of nodes in inventory for a given procedural tech's group
    /// </summary>
    public int GetCountForProceduralTechGroup(Technology? tech)
    {
        // Null or non-procedural technology counts as 0 without searching the grid.
        return tech?.IsProcedural == true ? GetCountForProceduralTechGroup(tech.ProceduralData.Group) : 0;
    }

    /// <summary>
    /// Cheap helper to lookup number of nodes in inventory for a given id for procedural techs
    /// </summary>
    public int GetCountForProceduralTechGroup(string techGroup)
    {
        // Counted from the live slots, so adding, deleting and moving items are taken into account.
        return GetAdjacentCountForProceduralTechGroup(techGroup);
    }

    public long GetMaxAmount(string id)
    {
        return Global.GetItem(id).GetMaxAmount(this);
    }

    public IEnumerable<InventorySlot?> GetAllSlotsWithItem()
    {
        // These queries walk the whole grid, including cells beyond the current Width and Height.
        return _slots!.ToEnumerable().Where(s => s!.IsOccupied);
    }

    public IEnumerable<InventorySlot?> GetAllSlotsWithItem(string id)
    {
        return _slots!.ToEnumerable().Where(s => s!.IsOccupied && s.Item!.Id.Equals(id, StringComparison.Ordinal));
    }

    public IEnumerable<InventorySlot?> GetAllSlotsWithTechnology()
    {
        return _slots!.ToEnumerable().Where(s => s!.IsTechnology);
    }

    public IEnumerable<InventorySlot?> GetAllSlotsWithTechnology(string id)
    {
        return _slots!.ToEnumerable().Where(s => s!.IsTechnology && s.Item!.Id.Equals(id, StringComparison.Ordinal));
    }

    public double GetBaseStat(string id)
    {
        // The id is placed inside a quoted JSONPath filter; -1 is returned when no matching stat
        // exists.
        return JInventory.SelectToken($"BaseStatValues[?(@.BaseStatID == '{id}')].Value")?.Value<double>() ?? -1;
    }

    #region IDropTarget

    public void DragOver(IDropInfo dropInfo)
    {
        // A move effect is offered only when a slot is dragged onto a slot; the adorner is set in
        // both branches so the drop target still shows feedback.
        if (dropInfo.Data is InventorySlot && dropInfo.TargetItem is InventorySlot)
        {
            dropInfo.DropTargetAdorner = typeof(DropTargetNomNomAdorner);
            dropInfo.Effects = DragDropEffects.Move;
        }
        else
        {
            dropInfo.DropTargetAdorner = typeof(DropTargetNomNomAdorner);
            dropInfo.Effects = DragDropEffects.None;
        }
    }

    public void Drop(IDropInfo dropInfo)
    {
        if (dropInfo.Data is InventorySlot source && dropInfo.TargetItem is InventorySlot target)
        {
            // Ctrl+Drag will insert a copy of the same original slot element without mutating any shared JSON references or recalcing IsFullyInstalled
            if (dropInfo.KeyStates == DragDropKeyStates.ControlKey)
            {
                target.AddItem(source.Item, source.Amount, source.IsFullyInstalled);
            }
            else if (source._inventory == this)
            {
                // A slot is moved within its own inventory only.
                SwitchSlots(source, target);
            }
        }
    }

    #endregion

    /// <summary>
    /// Raised after a technology slot of this inventory changed: an item added, replaced, deleted or moved.
    /// </summary>
    public event Action? TechnologySlotsChanged;

    public void OnTechnologySlotsPropertyChanged()
    {
        // Each technology slot is refreshed first, so listeners of the event see refreshed slots.
        foreach (InventorySlot? slot in GetAllSlotsWithTechnology())
        {
            slot!.PublicOnPropertyChanged();
        }

        TechnologySlotsChanged?.Invoke();
    }

    public void AddItemToSlot(JObject slot, out int index)
    {
        // The new entry's index is the count before appending. For example, with 3 stored entries
        // the new one gets index 3.
        index = SlotsOccupiedCount;
        (JInventory["Slots"] as JArray)!.Add(slot);

        OnTechnologySlotsPropertyChanged();
    }

    public virtual JObject? GetSlot(int index)
    {
        // Indices are checked against the stored entry count; an index that fails IsValidIndex
        // returns null.
        return index.IsValidIndex(SlotsOccupiedCount) ? JInventory["Slots"]![index] as JObject : null;
    }

    public virtual void SetSlot(int index, JObject? value)
    {
        if (index.IsValidIndex(SlotsOccupiedCount))
        {
            if (value is not null)
            {
                // Replaces the entry in place, so other entries keep their indices.
                JInventory["Slots"]![index] = value;
            }
            else
            {
                // Removing the entry shifts every later entry down by one, so later indices held
                // elsewhere no longer match their entries.
                JInventory["Slots"]![index]!.Remove();
            }
        }
    }

    /// <summary>
    /// Checks all inventory slots for matching technology bonuses adjacent to the parameter slot,
    /// used by the UI bind to update the UI with the shared slot outline
    /// </summary>
    public bool HasSameTechGroupAdjacent(InventorySlot center)
    {
        // Only a fully repaired technology slot can share an outline, and only with fully repaired
        // technology neighbours.
        if (center is { IsTechnology: true, IsFullyRepaired: true })
        {
            StatsTypeEnum centerGroup = (center.Item!.Data as Technology)!.BaseStat;

            foreach (InventorySlot slot in _slots!.AdjacentElements(center.X, center.Y).Where(a => a!.IsTechnology && a.IsFullyRepaired))
            {
                StatsTypeEnum otherGroup = (slot.Item!.Data as Technology)!.BaseStat;

                // Groups are compared by the technology's BaseStat; the first neighbour with the
                // same stat ends the search.
                if (centerGroup == otherGroup)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool SlotIsEnabled(long x, long y)
    {
        // Settlement inventories treat every cell as enabled; others need a matching entry in
        // "ValidSlotIndices", and a missing array counts as disabled.
        if (OwnerEnum != TechnologyCategoryEnum.Settlement)
        {
            JToken? slot = JInventory["ValidSlotIndices"]
                ?.FirstOrDefault(i => i["X"]?.Value<int>() == x && i["Y"]?.Value<int>() == y);

            return slot is not null;
        }

        return true;
    }

    public void SlotDoEnable(int x, int y)
    {
        // An enabled slot is listed once, so that SlotDoDisable, which removes the first match,
        // disables it.
        if (SlotIsEnabled(x, y))
        {
            return;
        }

        JObject slot = new()
        {
            ["X"] = x,
            ["Y"] = y
        };

        (JInventory["ValidSlotIndices"] as JArray)?.Add(slot);
    }

    public void SlotDoDisable(int x, int y)
    {
        JToken? slot = JInventory["ValidSlotIndices"]
                        ?.FirstOrDefault(i => i["X"]?.Value<int>() == x && i["Y"]?.Value<int>() == y);

        if (slot is not null)
        {
            (JInventory["ValidSlotIndices"] as JArray)?.Remove(slot);
        }
    }

    public bool SlotIsSupercharged(long x, long y)
    {
        if (CategoryEnum == InventoryCategoryEnum.Technology)
        {
            // Only technology inventories look up "SpecialSlots"; each entry there is assumed to
            // have an "Index" object.
            JToken? supercharge = JInventory["SpecialSlots"]
                ?.FirstOrDefault(i => i["Index"]!["X"]?.Value<int>() == x && i["Index"]!["Y"]?.Value<int>() == y);

            return supercharge is not null;
        }

        return false;
    }

    public void SlotSuperchargeEnable(int x, int y)
    {
        // No duplicate check is made here, so enabling an already supercharged cell adds a second
        // entry and one disable removes only the first.
        JObject power = new()
        {
            ["Type"] = new JObject()
            {
                ["InventorySpecialSlotType"] = InventorySpecialSlotTypeEnum.TechBonus.ToString()
            },
            ["Index"] = new JObject()
            {
                ["X"] = x,
                ["Y"] = y
            },
        };

        (JInventory["SpecialSlots"] as JArray)?.Add(power);
    }

    public void SlotSuperchargeDisable(int x, int y)
    {
        JToken? power = JInventory["SpecialSlots"]
                            ?.FirstOrDefault(i => i["Index"]!["X"]?.Value<int>() == x && i["Index"]!["Y"]?.Value<int>() == y);

        if (power is not null)
        {
            (JInventory["SpecialSlots"] as JArray)?.Remove(power);
        }
    }

    public void SlotDoDeleteItem(int index)
    {
        (JInventory["Slots"] as JArray)?.RemoveAt(index);

        foreach (InventorySlot? slot in Slots)
        {
            slot!.RebuildIndex(index);
        }

        OnTechnologySlotsPropertyChanged();
    }

    public void SetBaseStat(string id, double value)
    {
        // Assumes an entry with this id exists; a missing one throws instead of adding a new stat.
        JInventory["BaseStatValues"]!
            .FirstOrDefault(b => b["BaseStatID"]!.Value<string>() == id)!
            ["Value"] = value;
    }
    
    public void Resize(bool widthChanged = false, bool heightChanged = false)
    {
        // Every enabled slot at X >= Width, in rows Y < Height, is disabled, however far the width
        // shrank. For example, going from Width 5 to 3 disables the slots at X = 3 and X = 4. All
        // slots of those rows are refreshed so that the ones coming into view or leaving it
        // re-evaluate their bindings.
        if (widthChanged)
        {
            // Filters on every pass over the grid, so it sees the state changed by Disable in the
            // loop below.
            IEnumerable<InventorySlot?> column = _slots!.ToEnumerable().Where(e => e!.Y < Height);

            // Disable slots (in column) that are no longer available
            foreach (InventorySlot? slot in column.Where(e => e!.X >= Width && e.IsEnabled))
            {
                slot!.Disable();
            }

            foreach (InventorySlot? slot in column)
            {
                slot!.PublicOnPropertyChanged();
            }
        }

        if (heightChanged)
        {
            // Same as the width case, for the rows at Y >= Height in columns X < Width.
            IEnumerable<InventorySlot?> row = Slots.Where(e => e!.X < Width);

            // Disable slots (in row) that are no longer available
            foreach (InventorySlot? slot in row.Where(e => e!.Y >= Height && e.IsEnabled))
            {
                slot!.Disable();
            }

            foreach (InventorySlot? slot in row)
            {
                slot!.PublicOnPropertyChanged();
            }
        }
    }

    public void SwitchSlots(InventorySlot source, InventorySlot target)
    {
        // Dropping a slot onto itself changes nothing.
        if (!source.Equals(target))
        {
            // Two empty slots in the same state are left alone; a swap happens when the states
            // differ or either slot is occupied.
            if (source.State != target.State || source.State == InventorySlotStateEnum.Occupied || target.State == InventorySlotStateEnum.Occupied)
            {
                // Copy source
                bool sourceEnabled = source.IsEnabled;
                int sourceX = source.X;
                int sourceY = source.Y;

                // Copy target
                bool targetEnabled = target.IsEnabled;
                int targetX = target.X;
                int targetY = target.Y;

                // Apply source to target
                source.X = targetX;
                source.Y = targetY;

                // Apply target to source
                target.X = sourceX;
                target.Y = sourceY;

                // Apply enabled state
                source.IsEnabled = sourceEnabled;
                target.IsEnabled = targetEnabled;

                // The grid cells (read by AdjacentElements) and the shown order follow the new positions.
                (_slots![sourceX, sourceY], _slots[targetX, targetY]) = (target, source);
                (Slots[Slots.IndexOf(source)], Slots[Slots.IndexOf(target)]) = (target, source);

                source.PublicOnPropertyChanged();
                target.PublicOnPropertyChanged();

                // Recalculate procedural tech node count on any drag n drop functionality
                OnTechnologySlotsPropertyChanged();
            }
        }
    }
}
