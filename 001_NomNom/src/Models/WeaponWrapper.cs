/*
 * Wraps one multitool of the save, addressed by its position, and exposes its name, seed, base
 * stats, class, type and installed technology for binding. Each property branches on the save
 * format: Synthesis-era saves keep a Multitools array with an active index, while older ones hold
 * a single current weapon under PlayerStateData. The resource link that records the type is only
 * written for saves flagged IsVersion381SentinelWithWeaponResource. Type is resolved from the
 * collection item, then a cached value, then the resource filename, and finally a guess from base
 * stats and class. Removing a multitool shifts the later entries, so Invalidate and RebuildIndex
 * together keep each wrapper's index, inventories and collection item aligned with the array.
 */
namespace NomNom.Models;

#region Using Directives

using System.Windows.Media.Imaging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using libNOM.collect.Enums;
using libNOM.io.Enums;

using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;
using NomNom.Properties;

#endregion

public class WeaponWrapper : InventoryModelsBase, IRenamable
{
    #region Consts

    /// <summary>
    /// Translation key used for the display name when no type is known.
    /// </summary>
    private const string I18N_WEAPON = "NPC_TECHSHOP_CATEGORY_WEAP";

    /// <summary>
    /// Stat ids with a leading caret; the caret is sliced off with [1..] when the same ids key the
    /// database's BaseStats tables.
    /// </summary>
    private const string BASE_STAT_DAMAGE = "^WEAPON_DAMAGE";
    private const string BASE_STAT_MINING = "^WEAPON_MINING";
    private const string BASE_STAT_SCAN = "^WEAPON_SCAN";

    /// <summary>
    /// Technology ids used both for the icons and for the installed checks below.
    /// </summary>
    private const string ITEM_SCANNER = "^SCAN1";
    private const string ITEM_ANALYSIS_VISOR = "^SCANBINOC1";
    private const string ITEM_SURVEY_DEVICE = "^UT_SURVEY";
    private const string ITEM_MINING_BEAM = "^LASER";
    private const string ITEM_ADVANCED_MINING_LASER = "^STRONGLASER";
    private const string ITEM_TERRAINEDITOR = "^TERRAINEDITOR";

    #endregion

    #region Fields

    /// <summary>
    /// Not readonly: Invalidate and RebuildIndex move the wrapper to another slot.
    /// </summary>
    private int _index;
    /// <summary>
    /// Type chosen through the setter, cached so the getter need not resolve it again; Invalidate
    /// clears it.
    /// </summary>
    private int? _type;

    private string _displayName = string.Empty;

    #endregion

    #region Properties

    /// <summary>
    /// The three base-stat properties share one pattern: write through SetBaseStat, which also
    /// mirrors the primary multitool's store on Synthesis saves, then report the value and notify.
    /// </summary>
    public double BaseStatDamage
    {
        get => GetBaseStat(BASE_STAT_DAMAGE);

        set
        {
            SetBaseStat(BASE_STAT_DAMAGE, value);

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
        }
    }

    public double BaseStatMining
    {
        get => GetBaseStat(BASE_STAT_MINING);

        set
        {
            SetBaseStat(BASE_STAT_MINING, value);

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
        }
    }

    public double BaseStatScan
    {
        get => GetBaseStat(BASE_STAT_SCAN);

        set
        {
            SetBaseStat(BASE_STAT_SCAN, value);

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
        }
    }

    public int Class
    {
        // Reads the first inventory's class, so at least one inventory must exist; the setter
        // gives every inventory the same class to keep them equal.
        get => (int)Inventories[0].Class;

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
        // Synthesis saves store a name per multitool; older saves have one PlayerWeaponName
        // whatever the index. A missing token yields an empty string.
        get => (Global.SaveContainer.IsVersion220Synthesis
            ? JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Multitools[{_index}].Name")?.Value<string>()
            : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.PlayerWeaponName")?.Value<string>())
            ?? string.Empty;

        set
        {
            var name = ((IRenamable)this).AdjustName(value);

            if (Global.SaveContainer.IsVersion220Synthesis)
            {
                JObject[Global.SaveContainerContext]
                    ["PlayerStateData"]
                    ["Multitools"]
                    [_index]
                    ["Name"] = name;
            }
            else
            {
                JObject[Global.SaveContainerContext]
                    ["PlayerStateData"]
                    ["PlayerWeaponName"] = name;
            }

            SetInternationalizationProperties();

            ModelsBase.OnSetSaveProperty(name);

            RaisePropertyChanged();
        }
    }

    public string? Seed
    {
        get => (Global.SaveContainer.IsVersion220Synthesis
            ? JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Multitools[{_index}].Seed[1]")?.Value<string>()
            : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.CurrentWeapon.GenerationSeed[1]")?.Value<string>())
            ?? string.Empty;

        set
        {
            // Input is normalised before validation: " 0xab12 " becomes "0XAB12" and then
            // "0xAB12". A value failing IsValidHexSeed is dropped with no write and no
            // notification.
            value = value.Trim().ToUpperInvariant().Replace("0X", "0x");

            if (value.IsValidHexSeed())
            {
                if (Global.SaveContainer.IsVersion220Synthesis)
                {
                    JObject[Global.SaveContainerContext]
                        ["PlayerStateData"]
                        ["Multitools"]
                        [_index]
                        ["Seed"][1] = value;

                    // The active multitool's seed is also copied into CurrentWeapon so that both
                    // places agree.
                    if (IsPrimary == true)
                    {
                        JObject[Global.SaveContainerContext]
                        ["PlayerStateData"]
                        ["CurrentWeapon"]
                        ["GenerationSeed"][1] = value;
                    }
                }
                else
                {
                    JObject[Global.SaveContainerContext]
                        ["PlayerStateData"]
                        ["CurrentWeapon"]
                        ["GenerationSeed"][1] = value;
                }

                ModelsBase.OnSetSaveProperty(value);

                RaisePropertyChanged();
            }
        }
    }

    public int Type
    {
        get
        {
            // Resolution order: the collection item's type, then the value cached by the setter,
            // then the resource filename, then the stat heuristic, else -1.
            if (CollectionData is libNOM.collect.Weapon weaponCollectionData)
            {
                if (weaponCollectionData.Type.HasValue)
                {
                    return weaponCollectionData.Type.Numerate();
                }
            }

            if (_type != null)
            {
                return _type.Value;
            }
            else if (GetWeaponClassEnumFromResource() is WeaponStatClassEnum wepResolved)
            {
                return (int)wepResolved; //return those resolved from resource link first
            } 
            else if (GetWeaponClassEnumByStats() is WeaponStatClassEnum wepPredicted)
            {
                return (int)wepPredicted; // if no resource link found, this tries to resolve weapons by stats
            }
            else
            {
                return -1; //finally, do not predict the type if nothing was found
            } 
        }

        set
        {
            //extra check for 3.81 Sentinel where the resource is written
            if (!Global.SaveContainer.IsVersion381SentinelWithWeaponResource)
            {
                // On other saves the value is ignored entirely, including the cache and the
                // collection item.
                return;
            }

            if (CollectionData is libNOM.collect.Weapon weaponCollectionData)
            {
                // The collection item receives the value before the negative clamp below.
                weaponCollectionData.Type = value.DenumerateTo<WeaponTypeEnum>();
            }

            // A negative value such as -1 is raised to 0 before conversion, so a resource can
            // still be looked up and written.
            if (value < 0)
            {
                value = 0;
            }

            var weaponTypeEnum = value.DenumerateTo<WeaponStatClassEnum>();

            _type = weaponTypeEnum.Numerate();

            // The database entry is keyed by the enum member's name, and its resource string is
            // written into the save.
            JObject[Global.SaveContainerContext]
                ["PlayerStateData"]
                ["Multitools"]
                [_index]
                ["Resource"]
                ["Filename"] = Global.GetDatabase().Globals.Weapons[weaponTypeEnum.ToString()].Resource; //create a multitool resource item link

            SetInternationalizationProperties();

            ModelsBase.OnSetSaveProperty(value);

            RaisePropertyChanged();
            // TypeRaw and IsTypeSelected derive from the same filename and type.
            RaisePropertyChanged(nameof(TypeRaw));
            RaisePropertyChanged(nameof(IsTypeSelected));
        }
    }

    public string TypeRaw
    {
        // Raw resource filename; writing it leaves _type alone, so a cached type still takes
        // precedence in Type.
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Multitools[{_index}].Resource.Filename")?.Value<string>()
            ?? string.Empty;

        set
        {
            var token = JObject[Global.SaveContainerContext]
                ["PlayerStateData"]
                ["Multitools"]
                [_index]
                ["Resource"]
                ["Filename"] = value;

            SetInternationalizationProperties();

            ModelsBase.OnSetSaveProperty(token);

            RaisePropertyChanged();
            RaisePropertyChanged(nameof(Type));
            RaisePropertyChanged(nameof(IsTypeSelected));
        }
    }

    public bool IsPrimary
    {
        get => Global.SaveContainer.IsVersion220Synthesis
            ? _index == JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ActiveMultioolIndex")?.Value<int>()
            : true;
    }

    public bool IsTypeSelected
    {
        // Type returns -1 when nothing could be resolved.
        get => Type >= 0;
    }

    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    public string DisplayName
    {
        get => _displayName;
        set => SetProperty(ref _displayName, value);
    }

    public int Index => _index;

    #region Technology

    public BitmapSource? IconScanner => Global.GetItem(ITEM_SCANNER)?.Icon;

    public BitmapSource? IconAnalysisVisor => Global.GetItem(ITEM_ANALYSIS_VISOR)?.Icon;

    public BitmapSource? IconSurveyDevice => Global.GetItem(ITEM_SURVEY_DEVICE)?.Icon;

    public BitmapSource? IconAdvancedMiningLaser => Global.GetItem(ITEM_ADVANCED_MINING_LASER)?.Icon;

    public BitmapSource? IconTerrainManipulator => Global.GetItem(ITEM_TERRAINEDITOR)?.Icon;

    public bool IsTechInstalledScanner => GetIsTechInstalled(ITEM_SCANNER);

    public bool IsTechInstalledAnalysisVisor => GetIsTechInstalled(ITEM_ANALYSIS_VISOR);

    public bool IsTechInstalledSurveyDevice => GetIsTechInstalled(ITEM_SURVEY_DEVICE);

    /// <summary>
    /// Counts as installed when either the mining beam or the advanced mining laser id is present.
    /// </summary>
    public bool IsTechInstalledAdvancedMiningLaser => GetIsTechInstalled(ITEM_MINING_BEAM, ITEM_ADVANCED_MINING_LASER);

    public bool IsTechInstalledTerrainManipulator => GetIsTechInstalled(ITEM_TERRAINEDITOR);

    #endregion

    #endregion

    #region Constructors

    public WeaponWrapper(int index)
    {
        _index = index;

        // Inventories come first because Class and the stat getters used by Type read them.
        FillInventories();

        // Collection items are only created in the main context; elsewhere CollectionData stays
        // null and Type skips that step.
        if (Global.SaveContainer.ActiveContext == libNOM.io.Enums.SaveContextQueryEnum.Main)
        {
            CollectionData = Global.WeaponCollection.GetOrAdd(JObject, index);

            // Copies the resolved type into the collection item; if the item already had a type,
            // Type returned it, so the same value is written back.
            if (Type >= 0) (CollectionData as libNOM.collect.Weapon)!.Type = Type.DenumerateTo<WeaponTypeEnum>();
        }

        SetInternationalizationProperties();
    }

    #endregion

    #region Overrides

    public override string ToString()
    {
        return $"Weapon [{_index}]";
    }

    public override void SetInternationalizationProperties()
    {
        // Known types use the key WEAPON_ plus the enum name; otherwise the generic weapon
        // category text is used.
        var weaponTypeString = IsTypeSelected
            ? StaticI18N.GetTranslation($"WEAPON_{Type.DenumerateTo<WeaponStatClassEnum>()}")
            : StaticI18N.GetTranslation(I18N_WEAPON);

        if (string.IsNullOrWhiteSpace(Name))
        {
            DisplayName = $"[{_index}] {weaponTypeString}";
        }
        else
        {
            DisplayName = $"[{_index}] {weaponTypeString} \"{Name}\"";
        }
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        CollectionData?.Export(json, format, path);

        SetInternationalizationProperties();
    }

    protected override void FillInventories()
    {
        // A weapon has a single container named after its index.
        var inventories = new List<(string container, int index)>()
        {
            ($"Weapon{_index}", _index),
        };

        AddToInventories<InventoryWeapon>(inventories);

        // The installed-technology flags follow every technology change in the inventories.
        foreach (var inventory in Inventories)
        {
            inventory.TechnologySlotsChanged += NotifyTechnologyProperty;
        }
    }

    #endregion

    #region My Methods
    private WeaponStatClassEnum? GetWeaponClassEnumFromResource()
    {
        // Older saves carry no resource link, so resolution falls through to the stats.
        if (!Global.SaveContainer.IsVersion381SentinelWithWeaponResource)
        {
            return null;
        }

        var resource = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Multitools[{_index}].Resource.Filename")?.Value<string>();

        // A Pistol match returns null, so Type goes on to the stat heuristic, which can still
        // return Pistol.
        var resolvedWeaponEnum = GetWeaponClassEnumFromResource(resource);

        return resolvedWeaponEnum == WeaponStatClassEnum.Pistol //pistol is treated as not resolved
            ? null
            : resolvedWeaponEnum;
    }

    private static WeaponStatClassEnum? GetWeaponClassEnumFromResource(string? resource)
    {
        if (string.IsNullOrWhiteSpace(resource))
        {
            return null;
        }

        foreach (var (weaponResolvedEnumString, weaponJsonNode) in Global.GetDatabase().Globals.Weapons)
        {
            // Substring match: the first database entry in enumeration order whose resource
            // contains the save's filename wins.
            if (weaponJsonNode.Resource?.Contains(resource) == true)
            {
                return weaponResolvedEnumString.DehumanizeToString<WeaponStatClassEnum>();
            }
        }

        return null;
    }

    private WeaponStatClassEnum? GetWeaponClassEnumByStats()
    {
        // Stats are compared with the database's class C limits, and with the class A limit for
        // pristine scan. Example: damage equal to the pistol C minimum on a class C tool gives
        // Rifle if mining equals the rifle C minimum, Pristine if scan exceeds the pistol C
        // maximum, and Pistol otherwise.
        var inventoryClass = (InventoryClassEnum)Class;

        var baseStatDamage = BaseStatDamage;
        var baseStatMining = BaseStatMining;
        var baseStatScan = BaseStatScan;

        var pistolStatDamage = Global.GetDatabase().Globals.Weapons[WeaponStatClassEnum.Pistol.ToString()].BaseStats[InventoryClassEnum.C.ToString()][BASE_STAT_DAMAGE[1..]];
        var rifleStatMining = Global.GetDatabase().Globals.Weapons[WeaponStatClassEnum.Rifle.ToString()].BaseStats[InventoryClassEnum.C.ToString()][BASE_STAT_MINING[1..]];
        var pistolStatScan = Global.GetDatabase().Globals.Weapons[WeaponStatClassEnum.Pistol.ToString()].BaseStats[InventoryClassEnum.C.ToString()][BASE_STAT_SCAN[1..]];
        var pristineStatScanC = Global.GetDatabase().Globals.Weapons[WeaponStatClassEnum.Pristine.ToString()].BaseStats[InventoryClassEnum.C.ToString()][BASE_STAT_SCAN[1..]];
        var pristineStatScanA = Global.GetDatabase().Globals.Weapons[WeaponStatClassEnum.Pristine.ToString()].BaseStats[InventoryClassEnum.A.ToString()][BASE_STAT_SCAN[1..]];
        var rifleStatScanC = Global.GetDatabase().Globals.Weapons[WeaponStatClassEnum.Rifle.ToString()].BaseStats[InventoryClassEnum.C.ToString()][BASE_STAT_SCAN[1..]];

        if (baseStatDamage == pistolStatDamage.MinValue)
        {
            if (inventoryClass == InventoryClassEnum.C)
            {
                if (baseStatMining == rifleStatMining.MinValue)
                {
                    return WeaponStatClassEnum.Rifle;
                }
                else if (baseStatScan > pistolStatScan.MaxValue)
                {
                    return WeaponStatClassEnum.Pristine;
                }
            }

            return WeaponStatClassEnum.Pistol;
        }
        else if (baseStatMining == rifleStatMining.MinValue)
        {
            if (inventoryClass == InventoryClassEnum.C && baseStatScan > rifleStatScanC.MaxValue)
            {
                return WeaponStatClassEnum.Alien;
            }

            return WeaponStatClassEnum.Rifle;
        }
        else if (inventoryClass == InventoryClassEnum.C || inventoryClass == InventoryClassEnum.B)
        {
            if (baseStatScan < pristineStatScanC.MinValue)
            {
                return WeaponStatClassEnum.Alien;
            }

            return WeaponStatClassEnum.Pristine;
        }
        else if (inventoryClass == InventoryClassEnum.A || inventoryClass == InventoryClassEnum.S)
        {
            if (baseStatScan < pristineStatScanA.MinValue)
            {
                return WeaponStatClassEnum.Alien;
            }

            return WeaponStatClassEnum.Pristine;
        }

        // Reached only for a class outside C, B, A and S.
        return null;
    }

    public void SetAsPrimary()
    {
        // Older saves have no active index, so nothing is written.
        if (!Global.SaveContainer.IsVersion220Synthesis)
        {
            return;
        }

        ModelsBase.OnSetSaveProperty(JObject[Global.SaveContainerContext]["PlayerStateData"]["ActiveMultioolIndex"] = _index);

        RaisePropertyChanged(nameof(IsPrimary));
    }

    protected override void SetBaseStat(string id, double value)
    {
        if (Global.SaveContainer.IsVersion220Synthesis)
        {
            base.SetBaseStat(id, value);

            // After the stat is written, the primary multitool's Store token replaces
            // WeaponInventory so that the equipped inventory carries the change.
            if (IsPrimary == true)
            {
                JObject[Global.SaveContainerContext]
                    ["PlayerStateData"]
                    ["WeaponInventory"] = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Multitools[{_index}].Store");
            }
        }
        else
        {
            base.SetBaseStat(id, value);
        }
    }

    /// <summary>
    /// Removes this entry and appends a default multitool, so the array length stays the same. The
    /// wrapper then points at the new last slot. Other wrappers must get
    /// RebuildIndex(removedIndex), e.g. with 6 entries and index 2 removed, 3..5 become 2..4 and
    /// this one becomes 5. An active index above the removed one moves down with its multitool.
    /// </summary>
    public void Invalidate(out int removedIndex)
    {
        removedIndex = _index;

        (JObject[Global.SaveContainerContext]["PlayerStateData"]["Multitools"] as JArray)!
            .RemoveAt(_index);

        (JObject[Global.SaveContainerContext]["PlayerStateData"]["Multitools"] as JArray)!
            .Add(JsonConvert.DeserializeObject<JObject>(Resources.DefaultMultitool)!);

        // Counted after the append, so this is the slot of the new default entry.
        _index = JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.Multitools[*]").Count() - 1;
        // The type and the collection item of the removed multitool no longer apply.
        _type = null;
        // Refetched only when an item existed, so wrappers outside the main context stay without
        // one.
        if (CollectionData is not null) CollectionData = Global.WeaponCollection.GetOrAdd(JObject, _index);

        // Null when the token is missing; the comparison then fails and nothing is shifted.
        var activeIndex = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ActiveMultioolIndex")?.Value<int>();
        if (activeIndex > removedIndex)
        {
            JObject[Global.SaveContainerContext]["PlayerStateData"]["ActiveMultioolIndex"] = activeIndex - 1;
        }

        ModelsBase.OnSetSaveProperty(removedIndex);
    }

    /// <summary>
    /// Subscribed to each inventory's TechnologySlotsChanged; the five flags are recomputed when
    /// read after the notification.
    /// </summary>
    public void NotifyTechnologyProperty()
    {
        RaisePropertyChanged(nameof(IsTechInstalledScanner));
        RaisePropertyChanged(nameof(IsTechInstalledAnalysisVisor));
        RaisePropertyChanged(nameof(IsTechInstalledSurveyDevice));
        RaisePropertyChanged(nameof(IsTechInstalledAdvancedMiningLaser));
        RaisePropertyChanged(nameof(IsTechInstalledTerrainManipulator));
    }

    /// <summary>
    /// Only wrappers after the removed slot move down by one; with removedIndex 2, index 4 becomes
    /// 3 while 0 and 1 stay.
    /// </summary>
    public void RebuildIndex(int removedIndex)
    {
        if (_index > removedIndex)
        {
            _index--;

            // The inventories, the collection item and the display name name the position too.
            Inventories.Clear();
            // Refilled after the clear so that the container name Weapon{index} matches the new
            // index.
            FillInventories();
            if (CollectionData is not null) CollectionData = Global.WeaponCollection.GetOrAdd(JObject, _index);
            SetInternationalizationProperties();
        }
    }
    #endregion
}
