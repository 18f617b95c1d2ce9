/*
 * Wraps one entry of either PlayerStateData.TeleportEndpoints or
 * PlayerStateData.BaseBuildingObjects, the array being chosen once at construction. It exposes the
 * entry's location as voxel coordinates and as universe address, portal code and signal booster
 * strings built by ConvertAddress. Base building coordinates are decoded once in the constructor
 * from GalacticAddress and cached in fields. Teleport endpoint coordinates are read from the save
 * by index on every get. Because the object is tied to an array position, after Invalidate removes
 * an entry the caller passes the removed index to RebuildIndex on the remaining objects of that
 * array. Type and DisplayName are derived text, recomputed after renames and index shifts.
 */
using Newtonsoft.Json.Linq;
using NomNom.Interfaces;

namespace NomNom.Models
{
    public class TeleportEndpoint : ModelsBase, IRenamable
    {
        /// <summary>
        /// Fixed at construction; it decides which array every path reads from and which getters
        /// use the cached fields.
        /// </summary>
        private readonly bool _isBaseBuilding;
        private string _displayName = string.Empty;
        /// <summary>
        /// Not readonly because RebuildIndex decrements it.
        /// </summary>
        private int _index;
        private int _realityIndex;

        private string _type = string.Empty;
        private int _voxelX;
        private int _voxelY;
        private int _voxelZ;
        private int _solarSystemIndex;
        private int _planetIndex;

        /// <summary>
        /// The index is the position in whichever array isBaseBuilding selects; it is shifted by
        /// RebuildIndex when earlier entries are removed.
        /// </summary>
        public TeleportEndpoint(int index, bool isBaseBuilding)
        {
            _index = index;
            _isBaseBuilding = isBaseBuilding;

            if (isBaseBuilding)
            {
                // format of PlayerStateData.BaseBuildingObjects[x].GalacticAddress
                // is in a form of
                //   0x001DBD80242019
                // unlike those within PlayerStateData.TeleportEndpoints[x].UniverseAddress.GalacticAddress
                //

                var value    = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.BaseBuildingObjects[{_index}].GalacticAddress");
                // An integer token is formatted as 0x plus 14 uppercase hex digits, so 255 becomes
                // "0x000000000000FF"; a string token is used as it stands.
                var universe = value!.Type == JTokenType.Integer ? $"0x{value.Value<long>():X14}" : value.Value<string>();
                var address  = ConvertAddress.UniverseAddressToVoxel(universe);

                // Nullable<T>.Value throws if the decoded address lacks any of these parts.
                _realityIndex     = address.RealityIndex!.Value;
                _voxelX           = address.VoxelX!.Value;
                _voxelY           = address.VoxelY!.Value;
                _voxelZ           = address.VoxelZ!.Value;
                _solarSystemIndex = address.SolarSystemIndex!.Value;
                _planetIndex      = address.PlanetIndex!.Value;
            }

            // Runs last so that DisplayName is built from the final index and type.
            SetInternationalizationProperties();
        }

        private static JObject JObject => Global.SaveContainer.GetJsonObject();

        public int RealityIndex {
            get => _isBaseBuilding ? _realityIndex : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].UniverseAddress.RealityIndex")!.Value<int>();
        }

        public int VoxelX {
            get => _isBaseBuilding ? _voxelX : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].UniverseAddress.GalacticAddress.VoxelX")!.Value<int>();
        }

        public int VoxelY {
            get => _isBaseBuilding ? _voxelY : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].UniverseAddress.GalacticAddress.VoxelY")!.Value<int>();
        }

        public int VoxelZ {
            get => _isBaseBuilding ? _voxelZ : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].UniverseAddress.GalacticAddress.VoxelZ")!.Value<int>();
        }

        public int SolarSystemIndex {
            get => _isBaseBuilding ? _solarSystemIndex : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].UniverseAddress.GalacticAddress.SolarSystemIndex")!.Value<int>();
        }

        public int PlanetIndex {
            get => _isBaseBuilding ? _planetIndex : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].UniverseAddress.GalacticAddress.PlanetIndex")!.Value<int>();
        }

        /// <summary>
        /// Uses all six parts; PortalCode omits RealityIndex, and SignalBooster further omits
        /// PlanetIndex.
        /// </summary>
        public string UniverseAddress => ConvertAddress.VoxelToUniverseAddress(RealityIndex, VoxelX, VoxelY, VoxelZ, SolarSystemIndex, PlanetIndex);

        public string PortalCode => ConvertAddress.VoxelToPortalCode(VoxelX, VoxelY, VoxelZ, SolarSystemIndex, PlanetIndex);

        public string SignalBooster => ConvertAddress.VoxelToSignalBooster(VoxelX, VoxelY, VoxelZ, SolarSystemIndex);

        public string Name {
            // A base building object reports its Type as its name; a teleport endpoint without a
            // Name token yields an empty string.
            get => _isBaseBuilding ? Type : JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].Name")?.Value<string>() ?? string.Empty;
            set {
                // Base building objects have no name to write; their index counts BaseBuildingObjects.
                if (_isBaseBuilding)
                    return;

                // The name is passed through IRenamable.AdjustName before it is stored, and the
                // stored token is what OnSetSaveProperty receives.
                var token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["TeleportEndpoints"]![_index]!["Name"] = ((IRenamable)this).AdjustName(value);

                // DisplayName embeds Name, so it is rebuilt before notification.
                SetInternationalizationProperties();
                OnSetSaveProperty(token);
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string Type {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public string DisplayName {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public int Index => _index;

        public bool IsBaseBuildingObject => _isBaseBuilding;

        /// <summary>
        /// SelectToken returns null when the path does not exist.
        /// </summary>
        public JToken Position {
            get {
                return _isBaseBuilding ?
                    JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.BaseBuildingObjects[{_index}].Position") :
                    JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].Position");
            }
        }

        public JToken FacingAt {
            get {
                // Base building objects store the facing under "At", while teleport endpoints use
                // "Facing".
                return _isBaseBuilding ?
                    JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.BaseBuildingObjects[{_index}].At") :
                    JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].Facing");
            }
        }

        public override string ToString()
        {
            return $"TeleportEndpoint [{_index}]";
        }

        public override void SetInternationalizationProperties()
        {
            if (_isBaseBuilding)
            {
                // The ObjectID is resolved through Global.GetItem; an unknown id leaves Type empty
                // and produces the generic display name.
                var id = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.BaseBuildingObjects[{_index}].ObjectID")?.Value<string>();

                Type = Global.GetItem(id)?.Name ?? string.Empty;
                // For index 3 and an item named "Pad", the result is [3] Base Building Object
                // "Pad".
                DisplayName = string.IsNullOrWhiteSpace(Type)
                    ? $"[{_index}] Base Building Object"
                    : $"[{_index}] Base Building Object \"{Type}\"";
            }
            else
            {
                const string prefix = "TEP_";
                var          id     = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[{_index}].TeleporterType")?.Value<string>();

                // The teleporter type is turned into a translation key by prefixing TEP_, so a
                // type of X looks up TEP_X.
                Type = StaticI18N.GetTranslation($"{prefix}{id}");
                DisplayName = $"[{_index}] {Type} \"{Name}\"";
            }
        }

        /// <summary>
        /// Removes the entry from its array in the save; later entries of the same array then need RebuildIndex.
        /// </summary>
        public void Invalidate(out int removedIndex)
        {
            // The index is captured before removal because RemoveAt shifts later elements down.
            removedIndex = _index;

            ((JArray)JObject[Global.SaveContainerContext]!["PlayerStateData"]![_isBaseBuilding ? "BaseBuildingObjects" : "TeleportEndpoints"]!).RemoveAt(_index);
            // The removed index, not a token, is reported as the changed value.
            OnSetSaveProperty(removedIndex);
        }

        public void RebuildIndex(int removedIndex)
        {
            // Only later entries shift: after removing 2, an entry at 5 becomes 4, while entries
            // at 1 or 2 stay as they are.
            if (_index > removedIndex)
            {
                _index--;
                // Both the display text and the data read for the type come from the index, so
                // they are refreshed after the shift.
                SetInternationalizationProperties();
            }
        }
    }
}
