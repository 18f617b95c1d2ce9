/*
 * Presents one starship of the loaded save: the entry at _index of PlayerStateData.ShipOwnership
 * in the active context. Every property reads the save JSON anew through JObject. Every setter
 * first writes that JSON, then reports the edit through ModelsBase.OnSetSaveProperty, and only
 * then raises change events for the property and for those derived from the same token. The
 * constructor fetches the collection item, builds the inventories from the current Type and only
 * then composes DisplayName. DisplayName is cached and rebuilt whenever the name or the filename
 * is set.
 */
namespace NomNom.Models;

#region Using Directives

using Newtonsoft.Json.Linq;

using libNOM.collect.Enums;

using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;

#endregion

/// <summary>
/// Wraps one entry of PlayerStateData.ShipOwnership. A slot holds a ship while its
/// Resource.Filename is set; the filename is one of the database resources of the ship's type.
/// </summary>
public class StarshipWrapper : InventoryModelsBase, IRenamable
{
    #region Consts

    /// <summary>
    /// Stat ids passed as they stand to GetBaseStat and SetBaseStat of the base class.
    /// </summary>
    private const string BASE_STAT_DAMAGE = "^SHIP_DAMAGE";
    private const string BASE_STAT_HYPERDRIVE = "^SHIP_HYPERDRIVE";
    private const string BASE_STAT_SHIELD = "^SHIP_SHIELD";
    private const string BASE_STAT_AGILE = "^SHIP_AGILE";

    #endregion

    #region Fields

    private readonly int _index;

    private string _displayName = string.Empty;

    #endregion

    #region Properties

    public double BaseStatDamage
    {
        get => GetBaseStat(BASE_STAT_DAMAGE);

        set
        {
            // Each stat setter writes first, then reports the new value to the save, and only then
            // notifies the view, so a view reading back already sees the stored value.
            SetBaseStat(BASE_STAT_DAMAGE, value);

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
        }
    }

    public double BaseStatHyperdrive
    {
        get => GetBaseStat(BASE_STAT_HYPERDRIVE);

        set
        {
            SetBaseStat(BASE_STAT_HYPERDRIVE, value);

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
        }
    }

    public double BaseStatShield
    {
        get => GetBaseStat(BASE_STAT_SHIELD);

        set
        {
            SetBaseStat(BASE_STAT_SHIELD, value);

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
        }
    }

    public double BaseStatAgile
    {
        get => GetBaseStat(BASE_STAT_AGILE);

        set
        {
            SetBaseStat(BASE_STAT_AGILE, value);

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
        }
    }

    public int Class
    {
        // Every inventory of the ship has the same class; the first one is read.
        get => (int)Inventories[0].Class;

        // The int is cast without a range check, so a value outside InventoryClassEnum is stored
        // as it is. Every inventory gets the same class, which keeps the getter's read of the
        // first one right, and one save report covers them all.
        set
        {
            var inventoryClassEnum = (InventoryClassEnum)value;

            foreach (var inventory in Inventories)
            {
                inventory.Class = inventoryClassEnum;
            }

            ModelsBase.OnSetSaveProperty(inventoryClassEnum);

            RaisePropertyChanged();
        }
    }

    public libNOM.collect.CollectionItem? CollectionData { get; set; }

    public string? Name
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[{_index}].Name")?.Value<string>()
            ?? string.Empty;

        // The assignment expression yields the written token, and that token is what gets
        // reported. DisplayName is rebuilt before the change event because it embeds the name.
        set
        {
            var token = JObject[Global.SaveContainerContext]
                ["PlayerStateData"]
                ["ShipOwnership"]
                [_index]
                ["Name"] = ((IRenamable)this).AdjustName(value);

            SetInternationalizationProperties();

            ModelsBase.OnSetSaveProperty(token);

            RaisePropertyChanged();
        }
    }

    public string? Seed
    {
        // Position 1 of the [flag, seed] array holds the seed. A missing entry or array reads as
        // an empty string rather than null.
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[{_index}].Resource.Seed[1]")?.Value<string>()
            ?? string.Empty;

        set
        {
            // Normalized as the other seeds are; an invalid seed is dropped.
            value = value.Trim().ToUpperInvariant().Replace("0X", "0x");

            // Example: " 0xabc " is trimmed and upper-cased to "0XABC", and its prefix is lowered
            // back, giving "0xABC", which is written. Anything IsValidHexSeed rejects returns with
            // no write and no event.
            if (value.IsValidHexSeed())
            {
                var token = JObject[Global.SaveContainerContext]
                    ["PlayerStateData"]
                    ["ShipOwnership"]
                    [_index]
                    ["Resource"]
                    ["Seed"][1] = value;

                ModelsBase.OnSetSaveProperty(token);

                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// A ShipClassEnum value: the type whose database resources hold the filename, else Unknown.
    /// </summary>
    public int Type
    {
        // The filename is looked up in every ship type of the database. A blank filename, or one
        // that no type lists, gives Unknown. IsAlien and the inventory choice in FillInventories
        // both rest on this value.
        get => GetShipClassEnumFromResource(TypeRaw) is ShipClassEnum ship ? (int)ship : (int)ShipClassEnum.Unknown;

        set
        {
            // A type is stored by writing one of its resource filenames, and the getter maps that
            // filename back. The enum name is the key into the database's Ships, so any
            // ShipClassEnum written here needs a database entry of the same name.
            var ship = value.DenumerateTo<ShipClassEnum>();

            // The first resource of the type in the database is written.
            JObject[Global.SaveContainerContext]
                ["PlayerStateData"]
                ["ShipOwnership"]
                [_index]
                ["Resource"]
                ["Filename"] = Global.GetDatabase().Globals.Ships[ship.ToString()].Resources[0];

            // Type, TypeRaw and IsAlien all derive from the one filename token, so all three are
            // raised. DisplayName is rebuilt first because it shows the translated type.
            SetInternationalizationProperties();

            ModelsBase.OnSetSaveProperty(ship);

            RaisePropertyChanged();
            RaisePropertyChanged(nameof(TypeRaw));
            RaisePropertyChanged(nameof(IsAlien));
        }
    }

    public string TypeRaw
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[{_index}].Resource.Filename")?.Value<string>()
            ?? string.Empty;

        set
        {
            // The filename is written without a check against the database. A filename that no
            // type lists makes Type read back as Unknown.
            var token = JObject[Global.SaveContainerContext]
                ["PlayerStateData"]
                ["ShipOwnership"]
                [_index]
                ["Resource"]
                ["Filename"] = value;

            SetInternationalizationProperties();

            ModelsBase.OnSetSaveProperty(token);

            // IsActive is not raised here; Invalidate raises it itself after clearing the
            // filename.
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(Type));
            RaisePropertyChanged(nameof(IsAlien));
        }
    }

    public bool IsActive => !string.IsNullOrEmpty(TypeRaw);

    public bool IsAlien => Type == (int)ShipClassEnum.Alien;

    public bool IsPrimary
    {
        // PrimaryShip holds the index of the primary ship. When it is missing, the comparison with
        // null is false and no wrapper counts as primary. Example: with PrimaryShip 2, the wrapper
        // with _index 2 is primary.
        get => _index == JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.PrimaryShip")?.Value<int>();
    }

    /// <summary>
    /// Fetched on each use, so every property works on the JSON the save container returns now
    /// rather than one captured at construction.
    /// </summary>
    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    public string DisplayName
    {
        get => _displayName;
        set => SetProperty(ref _displayName, value);
    }

    public int Index => _index;

    #endregion

    #region Constructors

    /// <summary>
    /// Order matters: FillInventories reads Type from the save entry, and DisplayName is built last
    /// from Type and Name.
    /// </summary>
    public StarshipWrapper(int index)
    {
        _index = index;

        CollectionData = Global.StarshipCollection.GetOrAdd(JObject, index);

        FillInventories();

        SetInternationalizationProperties();
    }

    #endregion

    #region Overrides

    public override string ToString()
    {
        return $"Starship [{_index}]";
    }

    public override void SetInternationalizationProperties()
    {
        // The key is built from the enum name, e.g. SHIP_Alien. Example: _index 3, type Alien and
        // Name "Nova" give "[3]", then the SHIP_Alien translation, then "Nova" in quotes. A blank
        // or whitespace name leaves the quoted part out.
        var shipTypeString = StaticI18N.GetTranslation($"SHIP_{Type.DenumerateTo<ShipClassEnum>()}");

        if (string.IsNullOrWhiteSpace(Name))
        {
            DisplayName = $"[{_index}] {shipTypeString}";
        }
        else
        {
            DisplayName = $"[{_index}] {shipTypeString} \"{Name}\"";
        }
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        CollectionData?.Export(json, format, path);

        SetInternationalizationProperties();
    }

    protected override void FillInventories()
    {
        // The base stats are in the first inventory. A separate cargo inventory exists from
        // Outlaws until Waypoint.
        var inventories = new List<(string container, string property, int index)>()
        {
            ($"Ship{_index}", "Inventory", _index),
            ($"Ship{_index}TechOnly", "Inventory_TechOnly", _index),
        };

        // Example: a save at the Outlaws version gets three inventories; one at Waypoint or later
        // gets two.
        if (Global.SaveContainer.IsVersion385Outlaws && !Global.SaveContainer.IsVersion400Waypoint)
        {
            inventories.Add(($"Ship{_index}Cargo", "Inventory_Cargo", _index));
        }

        // Alien ships take the living inventory type, and ships whose filename maps to no type
        // take the unknown one. Every other type takes the standard starship inventory.
        switch (Type)
        {
            case (int)ShipClassEnum.Alien:
                AddToInventories<InventoryStarshipLiving>(inventories);
                break;
            case (int)ShipClassEnum.Unknown:
                AddToInventories<InventoryStarshipUnknown>(inventories);
                break;
            default:
                AddToInventories<InventoryStarship>(inventories);
                break;
        }
    }

    #endregion

    #region My Methods

    private static ShipClassEnum? GetShipClassEnumFromResource(string resource)
    {
        if (string.IsNullOrWhiteSpace(resource))
        {
            return null;
        }

        // Walks the database ship types and returns the first one whose resource list holds the
        // filename and whose key parses as a ShipClassEnum. A matching key that does not parse is
        // skipped, and the search goes on.
        foreach (var (name, ship) in Global.GetDatabase().Globals.Ships)
        {
            if (ship.Resources.Contains(resource) && Enum.TryParse<ShipClassEnum>(name, out var shipClassEnum))
            {
                return shipClassEnum;
            }
        }

        return null;
    }

    /// <summary>
    /// Empties the slot: without a filename it holds no ship and is no longer listed. The slot
    /// stays in the array, so no other wrapper moves.
    /// </summary>
    public void Invalidate()
    {
        // Goes through the TypeRaw setter, so the clear is reported to the save, DisplayName is
        // rebuilt, and Type and IsAlien are raised.
        TypeRaw = string.Empty;

        RaisePropertyChanged(nameof(IsActive));
    }

    public void SetAsPrimary()
    {
        // The assignment writes _index into PrimaryShip and passes the written token on to the
        // save report.
        ModelsBase.OnSetSaveProperty(JObject[Global.SaveContainerContext]["PlayerStateData"]["PrimaryShip"] = _index);

        RaisePropertyChanged(nameof(IsPrimary));
    }

    #endregion
}
