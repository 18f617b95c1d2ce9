/*
 * Wraps one entry of the save's vehicle ownership list, addressed by its position, and reads and
 * writes its name, primary flag and deployment location directly in the JSON the save container
 * returns. The position also serves as the vehicle type: it picks the inventory subclass in
 * FillInventories and the translation key for the display name. Each setter writes the token,
 * reports it through ModelsBase.OnSetSaveProperty and raises a change notification, and a name
 * change also rebuilds DisplayName.
 */
namespace NomNom.Models;

#region Using Directives

using Newtonsoft.Json.Linq;

using libNOM.collect.Enums;

using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;

#endregion

public class VehicleWrapper : InventoryModelsBase, IRenamable
{
    #region Fields

    /// <summary>
    /// Position in VehicleOwnership, fixed for the wrapper's lifetime and used both as the array
    /// index and as the type.
    /// </summary>
    private readonly int _index;

    private string _displayName = string.Empty;

    #endregion

    #region Properties

    public libNOM.collect.CollectionItem? CollectionData { get; set; }

    public string? Name
    {
        get => JObject
            .SelectToken($"{Global.SaveContainerContext}.PlayerStateData.VehicleOwnership[{_index}].Name")
            .Value<string>();

        set
        {
            var token = JObject[Global.SaveContainerContext]
                ["PlayerStateData"]
                ["VehicleOwnership"]
                [_index]
                ["Name"] = ((IRenamable)this).AdjustName(value);

            // The adjusted name is written first so that rebuilding DisplayName reads the new
            // value.
            SetInternationalizationProperties();

            ModelsBase.OnSetSaveProperty(token);

            RaisePropertyChanged();
        }
    }

    public int Type => _index;

    public bool IsKnownType => Type != -1;

    public bool IsPrimary
    {
        // PrimaryVehicle is read as a long; if the token is missing the comparison with null is
        // false.
        get => _index == JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.PrimaryVehicle")?.Value<long>();
    }

    public bool IsDeployed
    {
        get
        {
            var locationToken = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.VehicleOwnership[{_index}].Location");

            // Location may be stored as a string or as an integer; a non-empty string or a
            // non-zero number counts as deployed, so the 0 written by Invalidate clears it.
            var isStringTypeAndFilled = locationToken.Type == JTokenType.String
                && !string.IsNullOrEmpty(locationToken.Value<string>());

            var isNumericTypeAndNot0 = locationToken.Type == JTokenType.Integer
                && locationToken.Value<long>() != 0;

            return isStringTypeAndFilled || isNumericTypeAndNot0;
        }
    }

    /// <summary>
    /// Fetched again on every access, so every read and write goes to the save container's current
    /// JSON object.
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

    public VehicleWrapper(int index)
    {
        _index = index;

        // The collection item is looked up or created in the shared vehicle collection before the
        // inventories are filled.
        CollectionData = Global.VehicleCollection.GetOrAdd(JObject, index);

        FillInventories();

        SetInternationalizationProperties();
    }
    #endregion

    #region Overrides

    public override string ToString()
    {
        return $"Vehicle [{_index}]";
    }

    public override void SetInternationalizationProperties()
    {
        // The key is VEHICLE_ plus the enum member whose number equals the index; for example, the
        // index of Submarine's value gives VEHICLE_Submarine.
        var vehicleTypeString = StaticI18N.GetTranslation($"VEHICLE_{GetVehicleTypeEnumFromIndex()}");

        if (string.IsNullOrWhiteSpace(Name))
        {
            DisplayName = $"[{_index}] {vehicleTypeString}";
        }
        else
        {
            DisplayName = $"[{_index}] {vehicleTypeString} \"{Name}\"";
        }
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        CollectionData?.Export(json, format, path);

        SetInternationalizationProperties();
    }

    protected override void FillInventories()
    {
        var inventories = new List<(string container, string property, int index)>()
        {
            ($"Vehicle{_index}", "Inventory", _index),
        };

        // Waypoint-era saves hold a second, technology-only inventory per vehicle, added as a
        // second entry with the same index.
        if (Global.SaveContainer.IsVersion400Waypoint)
        {
            inventories.Add(($"Vehicle{_index}TechOnly", "Inventory_TechOnly", _index));
        }


        // Type equals the index, so the index decides which inventory subclass wraps the
        // containers; values matching no listed case fall back to InventoryVehicle.
        switch (Type)
        {
            case (int)VehicleTypeEnum.Truck:
                AddToInventories<InventoryVehicleTruck>(inventories);
                break;
            case (int)VehicleTypeEnum.Submarine:
                AddToInventories<InventoryVehicleSubmarine>(inventories);
                break;
            case (int)VehicleTypeEnum.Mech:
                AddToInventories<InventoryVehicleMech>(inventories);
                break;
            default:
                AddToInventories<InventoryVehicle>(inventories);
                break;
        }


    }

    #endregion
    public void Invalidate()
    {
        // Zeroing Location makes IsDeployed false; Position and Direction are both reset to the
        // default four-element array.
        JObject[Global.SaveContainerContext]["PlayerStateData"]["VehicleOwnership"][_index]["Location"] = 0;

        var defaultTransformNode = JObject[Global.SaveContainerContext]["PlayerStateData"]["VehicleOwnership"][_index];
        defaultTransformNode["Position"] = JObject[Global.SaveContainerContext]["PlayerStateData"]["VehicleOwnership"][_index]["Direction"] = new JArray(0d, 0d, 0d, -1d);
        ModelsBase.OnSetSaveProperty(_index);
        RaisePropertyChanged(nameof(IsDeployed));
    }

    #region My Methods
    public void SetAsPrimary()
    {
        // Writes the index into PrimaryVehicle and passes the written value on; only this wrapper
        // raises IsPrimary.
        ModelsBase.OnSetSaveProperty(JObject[Global.SaveContainerContext]["PlayerStateData"]["PrimaryVehicle"] = _index);

        RaisePropertyChanged(nameof(IsPrimary));
    }
    private VehicleTypeEnum? GetVehicleTypeEnumFromIndex()
    {
        // Linear search over the enum values; null when no member's number matches the index.
        foreach (var item in Enum.GetValues<VehicleTypeEnum>())
        {
            if ((int)item == _index)
            {
                return item;
            }
        }

        return null;
    }

    public void NotifyTechnologyProperty()
    {
    }

    #endregion
}
