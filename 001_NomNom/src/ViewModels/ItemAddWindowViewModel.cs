/*
 * Drives a dialog that adds an item to an inventory through a type, category and item cascade.
 * Setting Inventory rebuilds the type list. If the cache holds a last item id, it also runs a
 * search with that id, forcing id matching. Selecting a type rebuilds categories, selecting a
 * category rebuilds items, and any list left with exactly one entry selects it automatically, so
 * one change can cascade down to an item. Selecting an item resets the amount and installation
 * defaults.
 */
using libNOM.io.Enums;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;
using NomNom.Models;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NomNom.ViewModels;

public class ItemAddWindowViewModel : BindableBase, IInternationalization
{

    // I18N
    private const string I18N_BLACKLIST_CATEGORY_BUILDING_PART = "BuildingPart";
    private const string I18N_BLACKLIST_CATEGORY_CUSTOMISATION_PART = "CustomisationPart";
    private const string I18N_BLACKLIST_CATEGORY_EMOTE = "Emote";
    private const string I18N_BLACKLIST_CATEGORY_MAINTENANCE = "Maintenance";
    private const string I18N_BLACKLIST_CATEGORY_CREATURE_EGG = "CreatureEgg";
    private const string I18N_PROCEDURAL = "Procedural";

    // Cache
    public const string CACHE_LAST_ITEM = "LAST_ITEM";

    public ObservableCollection<string> Types { get; } = [];
    public ObservableCollection<string> Categories { get; } = [];
    public ObservableCollection<ItemWrapper> Items { get; } = [];

    /// <summary>
    /// The getter assumes Inventory was set first; every Update method reads it.
    /// </summary>
    public Inventory Inventory
    {
        get => _inventory!;
        set
        {
            _inventory = value;
            UpdateTypeCollection();

            if (Global.Cache.TryGetValue(CACHE_LAST_ITEM, out string? lastItemId))
            {
                UpdateItemCollection(lastItemId, forceDebug: true);
            }
        }
    }

    /// <summary>
    /// The command parameter is used as the search text.
    /// </summary>
    public DelegateCommand<string?> SearchCommand => _commandSearch
        ??= new DelegateCommand<string?>(UpdateItemCollection);

    public bool Debug => Settings.ModeDebug;

    /// <summary>
    /// Stays 1 unless the item is chargeable and its inventory maximum exceeds 1.
    /// </summary>
    public long AmountMax => NeedsCharge
        ? SelectedItem!.GetMaxAmount(Inventory)
        : 1;

    public bool NeedsCharge => SelectedItem is not null
            && SelectedItem.IsChargeable == true
            && SelectedItem.GetMaxAmount(Inventory) > 1;

    /// <summary>
    /// True only for non-procedural technology.
    /// </summary>
    public bool NeedsInstallation => SelectedItem is not null
            && SelectedItem.InventoryType is InventoryTypeEnum.Technology
            && SelectedItem.IsProcedural == false;

    public string? SelectedCategory
    {
        get => _selectedCategory;
        set
        {
            _selectedCategory = value;
            RaisePropertyChanged(nameof(SelectedCategory));
            UpdateItemCollection();
        }
    }

    public string? SelectedType
    {
        get => _selectedType;
        set
        {
            _selectedType = value;
            RaisePropertyChanged(nameof(SelectedType));
            UpdateCategoryCollection();
        }
    }

    /// <summary>
    /// Plain property; its change notification is raised by the SelectedItem setter.
    /// </summary>
    public bool IsFullyInstalledSelected
    {
        get;
        set;
    }

    public long SelectedAmount
    {
        get => _selectedAmount;
        set
        {
            _selectedAmount = value;
            RaisePropertyChanged(nameof(SelectedAmount));
        }
    }

    /// <summary>
    /// The amount is Math.Ceiling of AmountMax times the underfill setting. For example, AmountMax
    /// 250 with 0.5 gives 125. A non-chargeable item has AmountMax 1, so any setting between 0 and
    /// 1 rounds up to 1. A null item also has AmountMax 1.
    /// </summary>
    public ItemWrapper? SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            IsFullyInstalledSelected = true;
            SelectedAmount = (long)Math.Ceiling(AmountMax * Settings.UnderfillInventoryPercentage);
            RaisePropertyChanged(nameof(SelectedItem));
            RaisePropertyChanged(nameof(IsFullyInstalledSelected));
            RaisePropertyChanged(nameof(SelectedAmount));
            RaisePropertyChanged(nameof(NeedsCharge));
            RaisePropertyChanged(nameof(NeedsInstallation));
            RaisePropertyChanged(nameof(AmountMax));
        }
    }

    /// <summary>
    /// Compared against each item's CategoryRaw when categories are built.
    /// </summary>
    private readonly string[] _categoryBlacklist = {
        I18N_BLACKLIST_CATEGORY_BUILDING_PART,
        I18N_BLACKLIST_CATEGORY_CUSTOMISATION_PART,
        I18N_BLACKLIST_CATEGORY_EMOTE,
        I18N_BLACKLIST_CATEGORY_MAINTENANCE,
        I18N_BLACKLIST_CATEGORY_CREATURE_EGG
    };

    /// <summary>
    /// Each entry is matched as a prefix of the item Id with "^" put in front.
    /// </summary>
    private readonly string[] _itemBlacklist = {
        "U_TECH",
        "SPEC_HOOD01",
        "SPEC_XOHELMET",
        "SPEC_DIVEHELMET",
        "TWITCH",
        "SPEC_BB",
        "EXPD",
        "TITLE_UNLOCK",
        "SWITCH"
    };

    private Inventory? _inventory;
    private string? _selectedCategory;
    private string? _selectedType;
    private ItemWrapper? _selectedItem;
    private long _selectedAmount;
    private DelegateCommand<string?>? _commandSearch;

    /// <summary>
    /// Internationalization
    /// </summary>
    public void SetInternationalizationProperties()
    {
        // Nothing to translate here.
    }

    /// <summary>
    /// Translates by enum name, and null comes back as null.
    /// </summary>
    private static string? GetLocalizedItemTypeEnum(InventoryTypeEnum? itemType)
    {
        return GetLocalizedItemTypeEnum(itemType?.ToString());
    }

    [return: NotNullIfNotNull(nameof(itemType))]
    private static string? GetLocalizedItemTypeEnum(string? itemType)
    {
        if (itemType is null)
        {
            return null;
        }

        return StaticI18N.GetTranslation(itemType);
    }

    /// <summary>
    /// Clearing SelectedType first runs a category rebuild before the lists are cleared. Tech-only
    /// inventories offer only Technology. Otherwise Technology comes first when installable,
    /// followed by Product and Substance in sorted order. A single type is selected automatically,
    /// which starts the category rebuild.
    /// </summary>
    private void UpdateTypeCollection()
    {
        SelectedType = null;
        Types.Clear();
        Categories.Clear();
        Items.Clear();

        if (Inventory.IsTechOnly)
        {
            Types.Add(GetLocalizedItemTypeEnum(InventoryTypeEnum.Technology)!);
        }
        else
        {
            if (Inventory.IsTechInstallable)
            {
                Types.Add(GetLocalizedItemTypeEnum(InventoryTypeEnum.Technology)!);
            }
            Types.AddSorted(GetLocalizedItemTypeEnum(InventoryTypeEnum.Product)!);
            Types.AddSorted(GetLocalizedItemTypeEnum(InventoryTypeEnum.Substance)!);
        }

        if (Types.Count == 1)
        {
            SelectedType = Types[0];
        }
    }

    private void UpdateCategoryCollection()
    {
        SelectedCategory = null;

        // None is always included so items without an owner qualify for any inventory.
        List<TechnologyCategoryEnum> inventoryOwner = [TechnologyCategoryEnum.None];
        inventoryOwner.AddRange(Inventory.OwnerEnums);

        Categories.Clear();
        Items.Clear();

        // Keeps items whose translated type matches the selected type case-insensitively and whose
        // owner fits, then yields their distinct raw categories sorted. A null item table gives an
        // empty list.
        IEnumerable<string>? categories = Global.GetItems(gameVersion: Global.SaveContainer.GameVersion)?.Values
            .Where(i => string.Equals(GetLocalizedItemTypeEnum(i.InventoryType), SelectedType, StringComparison.OrdinalIgnoreCase)
                && inventoryOwner.Contains(i.InventoryOwner)
                && !_categoryBlacklist.Contains(i.CategoryRaw))
            .Select(i => i.CategoryRaw)
            .Distinct()
            .OrderBy(i => i);
        foreach (var category in categories ?? [])
        {
            Categories.Add(category);
        }

        if (Categories.Count == 1)
        {
            SelectedCategory = Categories[0];
        }
    }

    private void UpdateItemCollection()
    {
        UpdateItemCollection(null, false);
    }

    private void UpdateItemCollection(string? searchText)
    {
        UpdateItemCollection(searchText, false);
    }

    /// <summary>
    /// Every list is limited to items that can be picked up, that the inventory accepts and that
    /// are not blacklisted. Without search text, the category filter applies. With search text,
    /// type and category are ignored and names are matched case-insensitively. Debug mode or
    /// forceDebug also matches ids.
    /// </summary>
    private void UpdateItemCollection(string? searchText, bool forceDebug)
    {
        SelectedItem = null;

        var items = Global.GetItems().Values
            .Where(i => i.CanPickUp is true
                && Inventory.CanAddItem(i)
                && !_itemBlacklist.Any(b => i.Id.StartsWith($"^{b}")));

        if (string.IsNullOrEmpty(searchText))
        {
            items = items.Where(IsItemInCategory);
        }
        else
        {
            // These resets trigger nested rebuilds that clear Items. That happens before the
            // Items.Clear() below, so the search result added after it is what remains.
            SelectedType = null;
            SelectedCategory = null;

            if (Settings.ModeDebug | forceDebug)
            {
                items = items.Where(i => i.Name!.Contains(searchText, StringComparison.OrdinalIgnoreCase) || i.Id.Contains(searchText, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                items = items.Where(i => i.Name!.Contains(searchText, StringComparison.OrdinalIgnoreCase));
            }
        }

        Items.Clear();
        // Ordered by category and then name; a single result is selected automatically.
        items.OrderBy(i => i.Category).ThenBy(i => i.Name).ForEach(i => Items.Add(i));

        if (Items.Count == 1)
        {
            SelectedItem = Items[0];
        }
    }

    /// <summary>
    /// Without a selected category every item passes. Otherwise items pass if their raw category
    /// equals the selection or is null, so uncategorised items show under every category.
    /// </summary>
    private bool IsItemInCategory(ItemWrapper item)
    {
        if (item is null)
        {
            return false;
        }

        if (SelectedCategory is null)
        {
            return true;
        }

        var itemCategory = item.CategoryRaw;

        return (new[] { SelectedCategory, null }).Contains(itemCategory);
    }
}
