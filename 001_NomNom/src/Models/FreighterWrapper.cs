using libNOM.collect;
using libNOM.collect.Interfaces;
using libNOM.io.Enums;

using Newtonsoft.Json.Linq;

using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace NomNom.Models
{
    /// <summary>
    /// Provide a wrapper to access save, settings, and collection.
    /// </summary>
    /// <remarks>
    /// As is with game mechanic.
    /// <br/>
    /// Empty string or zero means absent.
    /// <br/>
    /// Non-empty string or non-zero number means present.
    /// </remarks>
    public class FreighterWrapper : InventoryModelsBase, IRenamable
    {
        // Base stat
        private const string BASE_STAT_HYPERDRIVE = "^FREI_HYPERDRIVE";
        /// <summary>
        /// Identifiers as stored in the save. They are matched by exact string comparison.
        /// </summary>
        private const string BASE_STAT_FLEET      = "^FREI_FLEET";

        // Technology
        private const string ITEM_HYPERDRIVE            = "^F_HYPERDRIVE";
        private const string ITEM_HYPERDRIVE_RED        = "^F_HACCESS1";
        private const string ITEM_HYPERDRIVE_GREEN      = "^F_HACCESS2";
        private const string ITEM_HYPERDRIVE_BLUE       = "^F_HACCESS3";
        private const string ITEM_SCANNER               = "^F_SCANNER";
        private const string ITEM_TELEPORTER            = "^F_TELEPORT";
        private const string ITEM_ROOM_SCAN             = "^FRE_ROOM_SCAN";
        private const string ITEM_ROOM_VEHICLE          = "^FRE_ROOM_VEHICL";

        #region Property

        /// <summary>
        /// Gets or sets the type of freighter class.
        /// </summary>
        /// <value>
        /// Valid values are <see cref="int"/> that can be casted to <see cref="InventoryClassEnum"/>.
        /// </value>
        public int Class
        {
            // Read from the first inventory only. The setter keeps every inventory on the same
            // class so this stays representative, and FillInventories must have run first.
            get => (int)Inventories[0].Class;
            set
            {
                // An unchanged value returns early, so no save-change notification is raised.
                if (value.Equals(Class))
                {
                    return;
                }

                InventoryClassEnum @class = (InventoryClassEnum)value;

                foreach (Inventory inventory in Inventories)
                {
                    inventory.Class = @class;
                }

                OnSetSaveProperty(@class);
                RaisePropertyChanged();
            }
        }

        public CollectionItem? CollectionData { get; set; }

        /// <summary>
        /// Gets or sets the system seed of a freighter's current home system.
        /// </summary>
        public string HomeSeed
        {
            // Seed fields are arrays whose element 1 holds the hex string. A missing path reads as
            // empty.
            get => JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.CurrentFreighterHomeSystemSeed[1]")?.Value<string>() ?? string.Empty;
            set
            {
                // Normalizes before validation, e.g. " 0xab12 " becomes "0xAB12". Input that fails
                // IsValidHexSeed is dropped silently and raises no notification.
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                if (value.IsValidHexSeed())
                {
                    // The assignment expression yields the written token, which is passed on to
                    // OnSetSaveProperty.
                    OnSetSaveProperty(JObject[Global.SaveContainerContext]!["PlayerStateData"]!["CurrentFreighterHomeSystemSeed"]![1] = value);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the seed of a freighter model on a solar system map.
        /// </summary>
        public string ModelSeed
        {
            get => JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.CurrentFreighter.Seed[1]")?.Value<string>() ?? string.Empty;
            set
            {
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                if (value.IsValidHexSeed())
                {
                    OnSetSaveProperty(JObject[Global.SaveContainerContext]!["PlayerStateData"]!["CurrentFreighter"]!["Seed"]![1] = value);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the freighter.
        /// </summary>
        /// <remarks>
        /// The player can modify the name from the pause menu in-game.
        /// </remarks>
        public string Name
        {
            get => JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.PlayerFreighterName")?.Value<string>() ?? string.Empty;
            set
            {
                // The adjusted name is stored once and reused below, so the freighter teleport
                // endpoint shows the same name.
                JToken token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["PlayerFreighterName"] = ((IRenamable)this).AdjustName(value);
                // Matches on the enum name as text. SelectToken throws if more than one endpoint
                // matches, and returns null if none does, in which case only the player field is
                // written.
                JToken? endpoint = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[?(@.TeleporterType == '{TeleporterTypeEnum.Freighter}')]");
                if (endpoint is not null)
                {
                    endpoint["Name"] = token;
                }

                SetInternationalizationProperties();
                OnSetSaveProperty(token);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the species of crew on the freighter upon boarding.
        /// </summary>
        /// <value>
        /// Valid values are <see cref="int"/> that can be casted to <see cref="AlienRaceEnum"/>.
        /// </value>
        public int Race
        {
            // Returns -1 when the filename is blank or not found among the database races.
            get => GetCrewRaceEnumFromResource() is AlienRaceEnum race ? (int)race : -1;
            set
            {
                // Negative values are ignored, so the -1 from the getter never writes anything.
                if (value < 0)
                {
                    return;
                }

                AlienRaceEnum race = value.DenumerateTo<AlienRaceEnum>();
                // The database maps race names to resource filenames. The JSON stores the
                // filename, not the enum.
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["CurrentFreighterNPC"]!["Filename"] = Global.GetDatabase().Globals.Races[race.ToString()];

                SetInternationalizationProperties();
                OnSetSaveProperty(race);
                RaisePropertyChanged();
                // Race and RaceRaw share one JSON field, so both must be notified.
                RaisePropertyChanged(nameof(RaceRaw));
            }
        }

        /// <summary>
        /// Gets or sets the species of crew on the freighter upon boarding in raw format.
        /// </summary>
        public string RaceRaw
        {
            get => JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.CurrentFreighterNPC.Filename")?.Value<string>() ?? string.Empty;
            set
            {
                JToken token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["CurrentFreighterNPC"]!["Filename"] = value;

                SetInternationalizationProperties();
                OnSetSaveProperty(token);
                // Same shared field as Race, so the enum view is refreshed too.
                RaisePropertyChanged(nameof(Race));
                RaisePropertyChanged(nameof(RaceRaw));
            }
        }

        /// <summary>
        /// Gets or sets the seed of a freighter crew NPC on their home solar system.
        /// </summary>
        public string RaceSeed
        {
            get => JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.CurrentFreighterNPC.Seed[1]")?.Value<string>() ?? string.Empty;
            set
            {
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                if (value.IsValidHexSeed())
                {
                    OnSetSaveProperty(JObject[Global.SaveContainerContext]!["PlayerStateData"]!["CurrentFreighterNPC"]!["Seed"]![1] = value);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of freighter model.
        /// </summary>
        /// <value>
        /// Valid values are <see cref="int"/> that can be casted to <see cref="FreighterSizeEnum"/>.
        /// </value>
        public int Type
        {
            // Returns -1 when the filename is blank or not in the freighter resource list.
            get => GetFreighterSizeEnumFromResource() is FreighterSizeEnum freighter ? (int)freighter : -1;
            set
            {
                if (value < 0)
                {
                    return;
                }

                FreighterSizeEnum size = value.DenumerateTo<FreighterSizeEnum>();
                // The int is used as a list index, so the list order must match FreighterSizeEnum.
                // An index past the end throws ArgumentOutOfRangeException.
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["CurrentFreighter"]!["Filename"] = Global.GetDatabase().Globals.Ships["Freighter"].Resources[value];

                SetInternationalizationProperties();
                OnSetSaveProperty(size);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TypeRaw));
            }
        }

        /// <summary>
        /// Gets or sets the type of freighter model in raw format.
        /// </summary>
        public string TypeRaw
        {
            get => JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.CurrentFreighter.Filename")?.Value<string>() ?? string.Empty;
            set
            {
                JToken token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["CurrentFreighter"]!["Filename"] = value;

                SetInternationalizationProperties();
                OnSetSaveProperty(token);
                // Type and TypeRaw share one JSON field.
                RaisePropertyChanged(nameof(Type));
                RaisePropertyChanged(nameof(TypeRaw));
            }
        }

        /// <summary>
        /// Gets Save Container JSON Object.
        /// </summary>
        private static JObject JObject => Global.SaveContainer.GetJsonObject();

        // Technology
        public BitmapSource? IconHyperdrive => Global.GetItem(ITEM_HYPERDRIVE)?.Icon;

        public BitmapSource? IconAmplifiedWarpShielding => Global.GetItem(ITEM_HYPERDRIVE_RED)?.Icon;

        public BitmapSource? IconChromaticWarpShielding => Global.GetItem(ITEM_HYPERDRIVE_GREEN)?.Icon;

        public BitmapSource? IconTemporalWarpComputer => Global.GetItem(ITEM_HYPERDRIVE_BLUE)?.Icon;

        public BitmapSource? IconScanner => Global.GetItem(ITEM_SCANNER)?.Icon;

        public BitmapSource? IconMatterBeam => Global.GetItem(ITEM_TELEPORTER)?.Icon;

        public BitmapSource? IconScannerRoom => Global.GetItem(ITEM_ROOM_SCAN)?.Icon;

        public BitmapSource? IconExocraftMaterializerRoom => Global.GetItem(ITEM_ROOM_VEHICLE)?.Icon;

        /// <summary>
        /// These properties have no setters. Bindings refresh only through NotifyTechnologyProperty
        /// and NotifyRoomTechnologyProperty.
        /// </summary>
        public bool IsTechInstalledHyperdrive => GetIsTechInstalled(ITEM_HYPERDRIVE);

        public bool IsTechInstalledAmplifiedWarpShielding => GetIsTechInstalled(ITEM_HYPERDRIVE_RED);

        public bool IsTechInstalledChromaticWarpShielding => GetIsTechInstalled(ITEM_HYPERDRIVE_GREEN);

        public bool IsTechInstalledTemporalWarpComputer => GetIsTechInstalled(ITEM_HYPERDRIVE_BLUE);

        public bool IsTechInstalledScanner => GetIsTechInstalled(ITEM_SCANNER);

        public bool IsTechInstalledMatterBeam => GetIsTechInstalled(ITEM_TELEPORTER);

        public bool IsRoomInstalledScanner => GetIsRoomInstalled(ITEM_ROOM_SCAN);

        public bool IsRoomInstalledExocraftMaterializer => GetIsRoomInstalled(ITEM_ROOM_VEHICLE);

        /// <summary>
        /// Always set to the translated freighter label by SetInternationalizationProperties.
        /// </summary>
        public string DisplayName { get => _displayName; set => SetProperty(ref _displayName, value); }

        #endregion Property

        #region BaseStat Property
        /// <summary>
        /// Gets or sets the base stat value for freighter fleet value.
        /// </summary>
        public double BaseStatFleet
        {
            get => GetBaseStat(BASE_STAT_FLEET);
            set
            {
                // Written through the base class, then reported as a save change.
                SetBaseStat(BASE_STAT_FLEET, value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
            }
        }

        #endregion Basestat Property

        /// <summary>
        /// Gets or sets the base stat value for freighter warp range.
        /// </summary>
        public double BaseStatHyperdrive
        {
            get => GetBaseStat(BASE_STAT_HYPERDRIVE);
            set
            {
                SetBaseStat(BASE_STAT_HYPERDRIVE, value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
            }
        }

        private AlienRaceEnum? GetCrewRaceEnumFromResource()
        {
            string? resource = JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.CurrentFreighterNPC.Filename")?.Value<string>();

            return GetCrewRaceEnumFromResource(resource);
        }

        /// <summary>
        /// Reverse lookup from filename to race. The first entry with an exactly equal value wins,
        /// and a blank or unmatched filename gives null.
        /// </summary>
        private static AlienRaceEnum? GetCrewRaceEnumFromResource(string? resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return null;
            }

            foreach ((string key, string value) in Global.GetDatabase().Globals.Races)
            {
                if (value.Equals(resource))
                {
                    return key.DehumanizeToString<AlienRaceEnum>();
                }
            }

            return null;
        }
        private FreighterSizeEnum? GetFreighterSizeEnumFromResource()
        {
            string? resource = JObject.SelectToken(Global.SaveContainerContext + ".PlayerStateData.CurrentFreighter.Filename")?.Value<string>();

            return GetFreighterSizeEnumFromResource(resource);
        }

        /// <summary>
        /// The position of the filename in the resource list is the enum value.
        /// </summary>
        private static FreighterSizeEnum? GetFreighterSizeEnumFromResource(string? resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return null;
            }

            List<string> resources = Global.GetDatabase().Globals.Ships["Freighter"].Resources;

            foreach ((int index, string value) in resources.Index())
            {
                if (value.Equals(resource))
                {
                    return index.DenumerateTo<FreighterSizeEnum>();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns if a room is installed on a freighter.
        /// </summary>
        /// <param name="id">
        /// The <see cref="string"/> that is an ID of room.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="id"/> is installed;
        /// otherwise <see langword="false"/>.
        /// </returns>
        protected static bool GetIsRoomInstalled(string id)
        {
            // True if any object in any base of type FreighterBase carries this exact ObjectID.
            // Without such a base the sequence is empty and the result is false.
            return JObject.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.PersistentPlayerBases[?(@.BaseType.PersistentBaseTypes == 'FreighterBase')].Objects[*].ObjectID")
                          .Select(t => t.Value<string>())
                          .Contains(id);
        }

        private string _displayName = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FreighterWrapper"/> class.
        /// </summary>
        public FreighterWrapper()
        {
            // A collection entry is only created for the main context. Otherwise CollectionData
            // stays null and Export writes nothing.
            if (Global.SaveContainer.ActiveContext == SaveContextQueryEnum.Main)
            {
                CollectionData = Global.FreighterCollection.GetOrAdd(JObject, -1);
            }

            // Inventories must exist before Class is read, since it indexes the first inventory.
            FillInventories();

            // The installed-technology flags follow every technology change in the inventories.
            foreach (Inventory inventory in Inventories)
            {
                inventory.TechnologySlotsChanged += NotifyTechnologyProperty;
            }

            SetInternationalizationProperties();
        }

        /// <inheritdoc/>
        public override void SetInternationalizationProperties() => DisplayName = StaticI18N.GetTranslation("FREIGHTER_LABEL");

        public void Export(JObject json, libNOM.collect.Enums.FormatEnum format, string path)
        {
            CollectionData?.Export(json, format, path);
            SetInternationalizationProperties();
        }

        /// <inheritdoc/>
        protected override void FillInventories()
        {
            // The first two inventories are always present.
            List<(string, string)> collection = new()
            {
                ("Freighter", "FreighterInventory"),
                ("FreighterTechOnly", "FreighterInventory_TechOnly"),
            };

            // The cargo inventory is added only when IsVersion394Endurance is true and
            // IsVersion400Waypoint is false.
            if (Global.SaveContainer.IsVersion394Endurance && !Global.SaveContainer.IsVersion400Waypoint)
            {
                collection.Add(("FreighterCargo", "FreighterInventory_Cargo"));
            }

            AddToInventories<InventoryFreighter>(collection);
        }

        /// <summary>
        /// Call after changing installed technology so the read-only bindings re-query the
        /// inventories.
        /// </summary>
        public void NotifyTechnologyProperty()
        {
            RaisePropertyChanged(nameof(IsTechInstalledHyperdrive));
            RaisePropertyChanged(nameof(IsTechInstalledAmplifiedWarpShielding));
            RaisePropertyChanged(nameof(IsTechInstalledChromaticWarpShielding));
            RaisePropertyChanged(nameof(IsTechInstalledTemporalWarpComputer));
            RaisePropertyChanged(nameof(IsTechInstalledScanner));
            RaisePropertyChanged(nameof(IsTechInstalledMatterBeam));
        }

        /// <summary>
        /// Gives every frigate the freighter's home system seed.
        /// </summary>
        public void SyncHomeSeedToFrigates()
        {
            // Only element 1 of each frigate's HomeSystemSeed is overwritten. With no frigates
            // nothing changes.
            foreach (var token in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[*]"))
                token["HomeSystemSeed"][1] = HomeSeed;
            OnSetSaveProperty(HomeSeed);
        }

        /// <summary>
        /// Call after changing freighter base objects so the room flags are re-queried.
        /// </summary>
        public void NotifyRoomTechnologyProperty()
        {
            RaisePropertyChanged(nameof(IsRoomInstalledScanner));
            RaisePropertyChanged(nameof(IsRoomInstalledExocraftMaterializer));
        }
    }
}
