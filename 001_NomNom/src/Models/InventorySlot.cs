/*
 * Presents one cell of an inventory grid for data binding. The cell holds a grid position and an
 * index into the owning Inventory's list of JSON slot entries, and that entry is fetched through
 * JsonSlot on every access rather than cached. Getters derive state, colours, icons and lock
 * status from the entry, the looked-up ItemWrapper and the inventory. Setters write the JSON,
 * report the change through OnSetSaveProperty and raise change notifications for the properties
 * that depend on it. AddItem, ReplaceItem and DeleteItem change the contents, and RebuildIndex
 * shifts the stored index when an earlier entry is removed. Settlement production slots are fixed
 * entries keyed by ElementId instead of Id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using NomNom.Enums;
using NomNom.Extensions;
using Newtonsoft.Json.Linq;
using NomNom.Models.Database;

namespace NomNom.Models;

public class InventorySlot : ModelsBase
{
    // ReSharper disable StringLiteralTypo
    private static readonly string COLOR_INFO = System.Drawing.Color.DarkBlue.Name;
    private static readonly string COLOR_ITEM = System.Drawing.Color.White.Name;
    private static readonly string COLOR_SUPERCHARGED = System.Drawing.Color.Yellow.Name;
    private static readonly string COLOR_TECHNOLOGY = System.Drawing.Color.Black.Name;
    private static readonly string COLOR_WARNING = System.Drawing.Color.DarkRed.Name;
    /// <summary>
    /// Suit technology ids that IsLocked holds locked while only one slot across the suit's
    /// inventories contains them.
    /// </summary>
    private static readonly string[] ENFORCED_TECH_SUIT = ["^ENERGY", "^JET1", "^PROTECT"];
    // ReSharper restore StringLiteralTypo

    public        string                             BackgroundColor => State switch
    {
        InventorySlotStateEnum.Enabled => System.Drawing.Color.DarkSlateGray.Name,
        InventorySlotStateEnum.Occupied => Item.Color,
        _ => System.Drawing.Color.Transparent.Name
    };

    /// <summary>
    /// For technology, damage comes first: COLOR_INFO while not fully installed, COLOR_WARNING once
    /// installed but still damaged. Undamaged technology over the procedural same-group limit also
    /// gets COLOR_WARNING. Non-technology shows yellow on a supercharged cell and white otherwise.
    /// </summary>
    public string BorderColor
    {
        get
        {
            if (IsTechnology)
            {
                if (IsDamageable && ! IsFullyRepaired)
                {
                    return (! IsFullyInstalled) ? COLOR_INFO : COLOR_WARNING;
                }
                else if (IsProceduralTechAndOverloaded)
                {
                    return COLOR_WARNING;
                }

                return COLOR_TECHNOLOGY;
            }

            return IsSupercharged ? COLOR_SUPERCHARGED : COLOR_ITEM;
        }
    }

    /// <summary>
    /// Non-transparent only for intact technology that the inventory reports as having a same-group
    /// neighbour.
    /// </summary>
    public string LinkColor
    {
        get
        {
            // locked upgrade/damaged/overloaded tech doesn't count
            if (IsTechnology && !(IsDamageable && !IsFullyRepaired || IsProceduralTechAndOverloaded) && _inventory.HasSameTechGroupAdjacent(this))
            {
                Technology data = (Technology)Item.Data;
                // Uses the first non-procedural database technology with the same BaseStat, so
                // procedural items take their base technology's link colour. If none is found, or
                // the database is unavailable, the item's own LinkColour is used.
                Technology? technology = Global.GetDatabase()?.Technologies.Values.FirstOrDefault(t => !t.IsProcedural && t.BaseStat == data.BaseStat);

                if (technology != null)
                {
                    return technology.LinkColour;
                }

                return Item.Data.LinkColour;
            }

            return System.Drawing.Color.Transparent.Name;
        }
    }

    /// <summary>
    /// Uses the same damage colours as BorderColor, but overloaded procedural technology is not
    /// flagged, and a supercharged non-technology item stays white.
    /// </summary>
    public string NameBackgroundColor
    {
        get
        {
            if (IsDamageable && !IsFullyRepaired)
            {
                return IsFullyInstalled ? COLOR_WARNING : COLOR_INFO;
            }

            if (!IsTechnology)
            {
                return COLOR_ITEM;
            }

            return IsSupercharged ? COLOR_SUPERCHARGED : COLOR_TECHNOLOGY;
        }
    }

    /// <summary>
    /// For example, Amount 40 with AmountMax 100 can be charged; 100 of 100 cannot.
    /// </summary>
    public bool CanBeCharged => IsChargeable && Amount < AmountMax;

    public bool CanToggle => _inventory.IsSlotStateChangeable;

    /// <summary>
    /// A slot is chargeable if the item says so, or if the item is not familiar, holds at least one
    /// unit and has a maximum above 1.
    /// </summary>
    public bool IsChargeable => IsOccupied && ((!Item.IsFamiliar && AmountMax > 1 && Amount >= 1) || Item.IsChargeable);

    /// <summary>
    /// Only technology has install and damage state, and every repair and install getter
    /// short-circuits on this.
    /// </summary>
    public bool IsDamageable => IsTechnology;

    /// <summary>
    /// The enabled flag is kept by the inventory per grid position, not in the JSON entry.
    /// Disabling deletes any item first so no entry remains at a disabled cell. Then every derived
    /// property is re-announced, because State and all item flags may change.
    /// </summary>
    public bool IsEnabled
    {
        get => _inventory.SlotIsEnabled(X, Y);
        set
        {
            if (value)
            {
                _inventory.SlotDoEnable(X, Y);
            }
            else
            {
                DeleteItem();
                _inventory.SlotDoDisable(X, Y);
            }

            OnSetSaveProperty(value);

            RaisePropertyChanged(nameof(Amount));
            RaisePropertyChanged(nameof(AmountMax));
            RaisePropertyChanged(nameof(Seed));
            RaisePropertyChanged(nameof(State));
            RaisePropertyChanged(nameof(CanBeCharged));
            RaisePropertyChanged(nameof(IsChargeable));
            RaisePropertyChanged(nameof(IsDamageable));
            RaisePropertyChanged(nameof(IsFamiliar));
            RaisePropertyChanged(nameof(IsFullyInstalled));
            RaisePropertyChanged(nameof(IsFullyRepaired));
            RaisePropertyChanged(nameof(IsLockVisible));
            RaisePropertyChanged(nameof(IsLocked));
            RaisePropertyChanged(nameof(IsUnlocked));
            RaisePropertyChanged(nameof(IsOccupied));
            RaisePropertyChanged(nameof(IsProcedural));
            RaisePropertyChanged(nameof(IsProceduralProduct));
            RaisePropertyChanged(nameof(IsProceduralTechnology));
            RaisePropertyChanged(nameof(IsProduct));
            RaisePropertyChanged(nameof(IsTechnology));
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(IsSupercharged));
            RaisePropertyChanged(nameof(BackgroundColor));
            RaisePropertyChanged(nameof(BorderColor));
            RaisePropertyChanged(nameof(LinkColor));
            RaisePropertyChanged(nameof(NameBackgroundColor));
            RaisePropertyChanged(nameof(IconClass));
            RaisePropertyChanged(nameof(IconItem));
            RaisePropertyChanged(nameof(AmountProgress));
            RaisePropertyChanged(nameof(DisplayName));
        }
    }

    public bool IsFamiliar => IsOccupied && Item.IsFamiliar;

    public bool IsFullyInstalled
    {
        // For technology, a missing key or false reads as not installed; anything else counts as
        // installed.
        get => IsDamageable ? JsonSlot["FullyInstalled"]?.Value<bool>() == true : true;
        set
        {
            // The key is written even on non-technology entries, where the getter ignores it.
            JsonSlot["FullyInstalled"] = value;

            OnSetSaveProperty(value);

            RaisePropertyChanged(nameof(IsFullyInstalled));
            RaisePropertyChanged(nameof(IsFullyRepaired));
            RaisePropertyChanged(nameof(NameBackgroundColor));
            RaisePropertyChanged(nameof(LinkColor));
            RaisePropertyChanged(nameof(BorderColor));
            RaisePropertyChanged(nameof(NameBackgroundColor));
            RaisePropertyChanged(nameof(IsProceduralTechAndOverloaded));
        }
    }

    public bool IsFullyRepaired
    {
        // Repaired means installed and the float "DamageFactor" is exactly 0. A missing key counts
        // as damaged. Non-technology items always count as repaired.
        get => !IsDamageable || (IsFullyInstalled && JsonSlot["DamageFactor"]?.Value<float>() == 0);
        // True also marks the item installed. False writes DamageFactor 1 but leaves
        // FullyInstalled unchanged, so an installed item then reads as damaged (warning colour)
        // and an uninstalled one as not installed (info colour).
        set
        {
            if (value)
            {
                IsFullyInstalled = value;
            }

            JsonSlot["DamageFactor"] = value ? 0 : 1;

            OnSetSaveProperty(value);

            RaisePropertyChanged(nameof(IsFullyInstalled));
            RaisePropertyChanged(nameof(IsFullyRepaired));
            RaisePropertyChanged(nameof(NameBackgroundColor));
            RaisePropertyChanged(nameof(LinkColor));
            RaisePropertyChanged(nameof(BorderColor));
            RaisePropertyChanged(nameof(NameBackgroundColor));
            RaisePropertyChanged(nameof(IsProceduralTechAndOverloaded));
        }
    }

    /// <summary>
    /// Without an owning inventory, IsLocked falls back to the item's known state and the lock is
    /// always shown.
    /// </summary>
    public bool IsInInventory => _inventory != null;

    public bool IsLockVisible => (!IsInInventory) || (IsTechnology && (Item.Data as Technology)!.Rarity == TechnologyRarityEnum.Always && IsLocked) || IsLocked;

    /// <summary>
    /// Outside an inventory, locked means the item is missing or not known. Inside one, only
    /// technology can be locked. In Survival restriction mode, Always-rarity technology is always
    /// locked. A weapon's technology is locked when it is the inventory's only occupied slot. A
    /// suit's ENFORCED_TECH_SUIT technology is locked when exactly one slot holds it across the
    /// inventories Global returns for this owner and JsonIndex.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            if (!IsInInventory)
            {
                return Item?.IsKnown != true;
            }

            if (IsTechnology)
            {
                if (Settings.ModeRestriction == RestrictionModeEnum.Survival && (Item.Data as Technology)!.Rarity == TechnologyRarityEnum.Always)
                {
                    return true;
                }

                switch (_inventory.OwnerEnum)
                {
                    case TechnologyCategoryEnum.Weapon:
                        return _inventory.SlotsOccupiedCount == 1;
                    case TechnologyCategoryEnum.Suit:
                        return ENFORCED_TECH_SUIT.Any(_itemId.Equals) && Global.GetInventories(_inventory.OwnerEnum, _inventory.JsonIndex).GetAllSlotsWithTechnology(_itemId).Count() == 1;
                }
            }

            return false;
        }
    }

    public bool IsUnlocked => !IsLocked;

    /// <summary>
    /// Needs both a JSON entry and a resolved item. A settlement entry holding "^" has an entry but
    /// no Item, so it reads as empty.
    /// </summary>
    public bool IsOccupied => JsonSlot != null && Item != null;

    public bool IsProcedural => IsOccupied && Item.IsProcedural;

    public bool IsProceduralProduct => IsOccupied && Item.IsProceduralProduct;

    public bool IsProceduralTechnology => IsOccupied && Item.IsProceduralTechnology;

    /// <summary>
    /// Strictly greater: with a MaxProceduralSameGroupTech of 3, a fourth procedural technology of
    /// the same group makes the slot overloaded.
    /// </summary>
    public bool IsProceduralTechAndOverloaded => IsProceduralTechnology && _inventory.GetCountForProceduralTechGroup(Item?.Data as Technology)! > Global.SaveContainerWrapper.Database.Globals.Inventories.MaxProceduralSameGroupTech;

    public bool IsProduct => IsOccupied && Item.IsProduct;

    public bool IsTechnology => IsOccupied && Item.IsTechnology;

    public bool CanSupercharge => _inventory.CanSupercharge;

    /// <summary>
    /// Read and written by grid position in the inventory, independent of the JSON entry and of
    /// which item it holds.
    /// </summary>
    public bool IsSupercharged
    {
        get => _inventory.SlotIsSupercharged(X, Y);
        set
        {
            if (value)
            {
                _inventory.SlotSuperchargeEnable(X, Y);
            }
            else
            {
                _inventory.SlotSuperchargeDisable(X, Y);
            }

            OnSetSaveProperty(value);

            RaisePropertyChanged(nameof(IsSupercharged));
            RaisePropertyChanged(nameof(NameBackgroundColor));
            RaisePropertyChanged(nameof(BorderColor));
        }
    }

    public bool IsVisible => State > 0;

    public bool ShowControls => IsInInventory && _inventory.ShowControls;

    /// <summary>
    /// Only technology gets a class badge. Procedural items map their Quality string, and upgrades
    /// map the Level of their first stat bonus, to a texture suffix; for example, level 2 gives
    /// CLASSMINI.B. An unmatched value leaves the path empty and null is returned.
    /// </summary>
    public ImageSource IconClass
    {
        get
        {
            if (IsTechnology)
            {
                string path = string.Empty;
                if (IsProcedural)
                {
                    path = (Item?.Data?.ProceduralData.Quality as string) switch
                    {
                        "Normal" => "CLASSMINI.C",
                        "Rare" => "CLASSMINI.B",
                        "Epic" => "CLASSMINI.A",
                        "Legendary" => "CLASSMINI.S",
                        "Illegal" => "CLASSMINI",
                        "Sentinel" => "CLASSMINI.SENTINEL",
                        _ => null
                    };
                }
                else if (Item?.Data?.IsUpgrade == true)
                {
                    Technology? tech = Item?.Data as Technology;
                    long? level = tech?.StatBonuses.FirstOrDefault()?.Level;
                    path = level switch
                    {
                        1 => "CLASSMINI.C",
                        2 => "CLASSMINI.B",
                        3 => "CLASSMINI.A",
                        4 => "CLASSMINI.S",
                        _ => null
                    };
                }

                if (! string.IsNullOrEmpty(path))
                {
                    return Global.GetResourceImage($@"TEXTURES.UI.FRONTEND.ICONS.CLASS.{path}.DDS");
                }
            }

            return null;
        }
    }

    /// <summary>
    /// An enabled empty cell shows the inventory's empty icon; an occupied cell shows the item
    /// image only for familiar items.
    /// </summary>
    public ImageSource IconItem => State switch
    {
        InventorySlotStateEnum.Enabled => _inventory.IconEmpty,
        InventorySlotStateEnum.Occupied => IsFamiliar ? Global.GetItemImage(Item.Data?.Icon) : null,
        _ => null
    };

    /// <summary>
    /// For example, "40 / 100"; empty for a slot with no item.
    /// </summary>
    public string  AmountProgress => IsOccupied ? $"{Amount} / {AmountMax}" : string.Empty;

    public string                       DisplayName { get => _name; private set => SetProperty(ref _name, value); }
    /// <summary>
    /// Reading expects an Amount key on an occupied entry. Writing stores the value unclamped, and
    /// ReplaceItem does the clamping against AmountMax.
    /// </summary>
    public long                         Amount      { get => IsOccupied ? JsonSlot[nameof(Amount)].Value<long>() : 0; set { JsonSlot[nameof(Amount)] = value; OnSetSaveProperty(value); RaisePropertyChanged(nameof(AmountProgress)); } }
    /// <summary>
    /// With no MaxAmount key, an occupied slot falls back to the settlement MaxProductionSlotUnits;
    /// an empty slot gives 0. The private setter writes only JSON and raises no notification.
    /// </summary>
    public long                         AmountMax   { get => IsOccupied ? JsonSlot["MaxAmount"]?.Value<int>() ?? Global.SaveContainerWrapper.Database.Globals.Settlements.MaxProductionSlotUnits : 0; private set => JsonSlot["MaxAmount"] = value; }
    public ItemWrapper                  Item        { get; private set; }
    /// <summary>
    /// In settlements the id goes to ElementId. Elsewhere, procedural items keep their seed because
    /// Seed is read from the current Id before it is overwritten, so value ID with seed 1234 writes
    /// "ID#1234". For an empty slot only the cached id changes.
    /// </summary>
    public string                       ItemId      { get => _itemId ?? string.Empty; set { if (IsOccupied) { if (_inventory.OwnerEnum == TechnologyCategoryEnum.Settlement) { JsonSlot["ElementId"] = value; } else { JsonSlot["Id"] = IsProcedural ? $"{value}#{Seed}" : value; } OnSetSaveProperty(value); } _itemId = value; } }
    /// <summary>
    /// Parses the part after '#' in the JSON Id, so "ID#42" yields 42. A procedural item with no
    /// suffix gets a fresh Global.GetItemSeed value on each such read. A non-procedural item gives
    /// -1 when it is familiar or its id has no suffix.
    /// </summary>
    public int                          Seed        { get { string[] split = JsonSlot?.SelectToken("Id")?.Value<string>()?.Split('#') ?? Array.Empty<string>(); return Item?.IsProcedural == true ? split.Length <= 1 ? Global.GetItemSeed() : Convert.ToInt32(split[1]) : IsFamiliar || split.Length <= 1 ? -1 : Convert.ToInt32(split[1]); } set { JsonSlot["Id"] = $"{ItemId}#{value}"; OnSetSaveProperty(value); } }
    /// <summary>
    /// Order matters: an occupied slot is Occupied even beyond Width or Height. Otherwise a
    /// position outside the size is Hidden before enabled state is checked, so X 8 in a width-8
    /// inventory is Hidden.
    /// </summary>
    public InventorySlotStateEnum       State       => IsOccupied ? InventorySlotStateEnum.Occupied : X >= _inventory.Width || Y >= _inventory.Height ? InventorySlotStateEnum.Hidden : IsEnabled ? InventorySlotStateEnum.Enabled : InventorySlotStateEnum.Disabled;
    /// <summary>
    /// Moving an occupied slot also moves its JSON Index.X, and the written value is reported
    /// through OnSetSaveProperty.
    /// </summary>
    public int                          X           { get => _x; set { if (IsOccupied) { OnSetSaveProperty((JsonSlot["Index"]["X"] = value).Value<int>()); } _x = value; } }
    public int                          Y           { get => _y; set { if (IsOccupied) { OnSetSaveProperty((JsonSlot["Index"]["Y"] = value).Value<int>()); } _y = value; } }
    public void Disable() => IsEnabled = false;

    public void Enable() => IsEnabled = true;

    private int _amount;
    private string _itemId;
    /// <summary>
    /// Fetched through the inventory on every access, so after RebuildIndex shifts _jsonIndex the
    /// slot still reaches its own entry.
    /// </summary>
    private JObject JsonSlot { get => _inventory.GetSlot(_jsonIndex); set => _inventory.SetSlot(_jsonIndex, value); }
    /// <summary>
    /// Null for a slot outside any inventory, which IsInInventory reports.
    /// </summary>
    public Inventory _inventory = null;
    private int _jsonIndex = 0;
    private string _name;

    private int _x = 0;
    private int _y = 0;

    /// <summary>
    /// index is the position of this slot's entry in the inventory's JSON list, and x and y are its
    /// grid cell. The id comes from ElementId for settlements; otherwise it comes from Id with any
    /// "#seed" suffix dropped, and is then resolved to an ItemWrapper.
    /// </summary>
    public InventorySlot(Inventory inventory, int index, int x, int y)
    {
        _jsonIndex = index;
        _x = x;
        _y = y;
        _inventory = inventory;

        if (JsonSlot != null)
        {
            _itemId = _inventory.OwnerEnum == TechnologyCategoryEnum.Settlement ? JsonSlot["ElementId"].Value<string>() : JsonSlot["Id"].Value<string>().Split('#')[0];
            // An emptied production slot holds the empty id "^".
            Item = _itemId == "^" ? null : Global.GetItem(_itemId);
        }

        // Also runs for an empty slot, leaving DisplayName empty.
        SetInternationalizationProperties();
    }

    public override string ToString() => $"{_inventory} Slot X{X}/Y{Y}";

    /// <summary>
    /// Procedural items use their translated Subtitle with %NAME% replaced by the item name; other
    /// items use the name as is.
    /// </summary>
    public override void SetInternationalizationProperties() => DisplayName = IsOccupied ? (IsProcedural ? StaticI18N.GetTranslation(Item.Data.Subtitle).Replace(@"%NAME%", Item.Name) : Item.Name) : string.Empty;

    public void PublicOnPropertyChanged() => PublicOnPropertyChanged(null);

    /// <summary>
    /// A null property name tells bindings that all properties changed, so every bound value is
    /// refreshed.
    /// </summary>
    public void PublicOnPropertyChanged(PropertyChangedEventArgs args) => OnPropertyChanged(args ?? new PropertyChangedEventArgs(null));

    /// <summary>
    /// Replaces item in a slot, creating slot if it did not exists
    /// </summary>
    /// <param name="item">Item</param>
    /// <param name="amount">Amount to be added to specified slot</param>
    public void AddItem(ItemWrapper item, long amount, bool fullyInstalled)
    {
        // A null item leaves the slot and its JSON untouched.
        if (item == null)
        {
            return;
        }

        // An existing JSON entry is kept, and only its id and amount are replaced. A settlement
        // production slot always has its entry, empty or not.
        if (IsOccupied || _inventory.OwnerEnum == TechnologyCategoryEnum.Settlement)
        {
            // Replace contents
            ReplaceItem(item.Id);
            // Replace amount
            Amount = amount;
        }
        else
        {
            // Set slot as valid
            Enable();
            // Add contents
            Item = item;
            // Item is set before ItemId and the new entry because the entry's Id, MaxAmount and
            // InventoryType are built from it. AddItemToSlot then stores the entry and hands back
            // its index in _jsonIndex, which JsonSlot uses from then on.
            ItemId = Item.Id;

            // Define new slot
            var slot = new JObject
            {
                ["Amount"] = amount,
                ["Id"]     = Item.IsProcedural ? $"{ItemId}#{Seed}" : ItemId,
                ["Index"]  = new JObject
                {
                    ["X"] = X,
                    ["Y"] = Y
                },
                ["MaxAmount"] = item.GetMaxAmount(_inventory),
                ["Type"] = new JObject
                {
                    ["InventoryType"] = Item.InventoryType.ToString()
                }
            };

            // Add slot
            _inventory.AddItemToSlot(slot, out _jsonIndex);
        }

        // Chained assignment: IsFullyRepaired is set first, then IsFullyInstalled gets the same
        // value. True marks the entry installed with DamageFactor 0; false writes DamageFactor 1
        // and FullyInstalled false.
        IsFullyInstalled = IsFullyRepaired = fullyInstalled;
        // The description comes from ToString, in the form "{inventory} Slot X2/Y0".
        OnSetSaveProperty(ItemId, ToString());
        SetInternationalizationProperties();

        // Re-announces every derived property, as IsEnabled does, since contents, state and
        // colours may all have changed.
        RaisePropertyChanged(nameof(Amount));
        RaisePropertyChanged(nameof(AmountMax));
        RaisePropertyChanged(nameof(Seed));
        RaisePropertyChanged(nameof(State));
        RaisePropertyChanged(nameof(CanBeCharged));
        RaisePropertyChanged(nameof(IsChargeable));
        RaisePropertyChanged(nameof(IsDamageable));
        RaisePropertyChanged(nameof(IsFamiliar));
        RaisePropertyChanged(nameof(IsFullyInstalled));
        RaisePropertyChanged(nameof(IsFullyRepaired));
        RaisePropertyChanged(nameof(IsLockVisible));
        RaisePropertyChanged(nameof(IsLocked));
        RaisePropertyChanged(nameof(IsUnlocked));
        RaisePropertyChanged(nameof(IsOccupied));
        RaisePropertyChanged(nameof(IsProcedural));
        RaisePropertyChanged(nameof(IsProceduralProduct));
        RaisePropertyChanged(nameof(IsProceduralTechnology));
        RaisePropertyChanged(nameof(IsProduct));
        RaisePropertyChanged(nameof(IsTechnology));
        RaisePropertyChanged(nameof(IsVisible));
        RaisePropertyChanged(nameof(IsSupercharged));
        RaisePropertyChanged(nameof(BackgroundColor));
        RaisePropertyChanged(nameof(BorderColor));
        RaisePropertyChanged(nameof(LinkColor));
        RaisePropertyChanged(nameof(NameBackgroundColor));
        RaisePropertyChanged(nameof(IconClass));
        RaisePropertyChanged(nameof(IconItem));
        RaisePropertyChanged(nameof(AmountProgress));
        RaisePropertyChanged(nameof(DisplayName));
    }

    /// <summary>
    /// The cached item and id are cleared first, so DisplayName is already empty before the JSON
    /// changes.
    /// </summary>
    public void DeleteItem()
    {
        if (_jsonIndex < 0)
        {
            return;
        }

        Item = null;
        _itemId = null;
        SetInternationalizationProperties();

        // A settlement production slot is a fixed entry by position, so it is emptied in place.
        // Elsewhere the index is set to -1 before the inventory deletes the entry. RebuildIndex
        // only lowers indexes above the removed one, so this slot stays at -1 and the guard above
        // stops a second delete.
        if (_inventory.OwnerEnum == TechnologyCategoryEnum.Settlement)
        {
            JsonSlot["ElementId"] = "^";
            JsonSlot["Amount"] = 0;
        }
        else
        {
            int oldIndex = _jsonIndex;
            _jsonIndex = -1;
            _inventory.SlotDoDeleteItem(oldIndex);
        }
        // null is reported as the new value, with a description naming the cell.
        OnSetSaveProperty(null, $"item in slot X{X}/Y{Y}");

        // Colour, icon, amount and the Repair button follow the now empty slot.
        PublicOnPropertyChanged();
    }

    /// <summary>
    /// For familiar items the maximum is recomputed from the item for this inventory; otherwise the
    /// stored AmountMax, or its fallback, is used.
    /// </summary>
    public long GetMaxAmountForItemInInventory() => IsFamiliar ? Item.GetMaxAmount(_inventory) : AmountMax;

    /// <summary>
    /// Re-align index
    /// </summary>
    /// <param name="removedIndex">Removed slot index</param>
    public void RebuildIndex(int removedIndex)
    {
        // With entries 0 to 4 and entry 2 removed, a slot at 4 becomes 3, while slots at 2 or
        // below keep their index.
        if (_jsonIndex > removedIndex)
        {
            _jsonIndex--;
        }
    }

    /// <summary>
    /// Fully repair item in slot
    /// </summary>
    public void Repair()
    {
        // Goes through the IsFullyRepaired setter, which marks the item installed and writes
        // DamageFactor 0.
        IsFullyRepaired = true;
    }

    /// <summary>
    /// Order matters: Item first, so ItemId and IsProcedural see the new item; then AmountMax
    /// before Amount is clamped. For example, Amount 250 with a new maximum of 100 becomes 100.
    /// </summary>
    public void ReplaceItem(string id)
    {
        Item = Global.GetItem(id);
        ItemId = Item.Id;
        // The type follows the new item, as AddItem writes it; settlement production has no type.
        if (_inventory.OwnerEnum != TechnologyCategoryEnum.Settlement) JsonSlot["Type"]!["InventoryType"] = Item.InventoryType.ToString();
        AmountMax = GetMaxAmountForItemInInventory();
        Amount = Math.Min(Amount, AmountMax);
        SetInternationalizationProperties();
        _inventory.OnTechnologySlotsPropertyChanged();
    }

    /// <summary>
    /// Update amount and seed of an item in a slot
    /// </summary>
    /// <param name="amount">Amount of specified item in slot</param>
    /// <param name="seed">Seed of specified item in slot</param>
    public void UpdateItem(int amount, int seed)
    {
        // Amount is written unclamped, and Seed rewrites Id as "ItemId#seed" whether or not the
        // item is procedural.
        Amount = amount;
        Seed = seed;
    }
}
