using Humanizer;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;
using NomNom.Models;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NomNom.ViewModels
{
    /// <summary>
    /// View model for the discovery page. Position properties read and write the loaded save JSON
    /// on every access and cache nothing. After any write, the affected properties must be raised
    /// by hand, as TravelToSystem and TriggerSpaceBattle do. The destination fields are the only
    /// local state, and they are kept in step across five address formats.
    /// </summary>
    public class EditorSaveDiscoveryViewModel : ModelsBase
    {
        #region Private Fields
        // I18N
        private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_PLACE_CONFIRM_CAPTION";
        private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_PLACE_CONFIRM_MESSAGE";

        // Boxed values
        private double _distanceJump = GetDefaultHyperdriveRange();

        // Command private fields
        DelegateCommand _commandAddImage;
        DelegateCommand _commandDeletePlace;
        DelegateCommand _commandExportCollection;
        DelegateCommand _commandOpenCollection;
        DelegateCommand _commandOpenDiscord;
        DelegateCommand _commandOpenJson;
        DelegateCommand _commandDeleteTeleportEndpoint;
        DelegateCommand<string> _commandTravelToSystem;
        DelegateCommand<string> _commandAddGlyphToDestination;
        DelegateCommand _commandTriggerSpaceBattle;

        // Dialog private fields
        private readonly IDialogService _dialogService;

        // Data binding private fields
        private libNOM.collect.Place _selectedPlace;
        private int _selectedPlaceIndex;
        private TeleportEndpoint _selectedTeleportEndpoint;
        private int _destinationRealityIndex;
        private int _destinationVoxelX;
        private int _destinationVoxelY;
        private int _destinationVoxelZ;
        private int _destinationSolarSystemIndex;
        private string _destinationUniverseAddress;
        private string _destinationGalacticAddress;
        private string _destinationPortalCode;
        private string _destinationSignalBooster;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the time remaining until the next space battle stage.
        /// </summary>
        public TimeSpan TimeToNextSpaceBattle
        {
            get
            {
                int current = JObject.SelectToken("CommonStateData.TotalPlayTime").Value<int>();
                int last = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.TimeLastSpaceBattle").Value<int>();
                int total = Global.GetDatabase().Globals.Universe.BetweenBattles.Seconds;

                // Remaining seconds are the full interval minus the play time elapsed since the
                // last battle, limited to 0..total. Example: total 3600, play time 10000 and last
                // battle at 9000 give 1000 elapsed and 2600 remaining. With 5000 elapsed the
                // result is -1400, which is shown as zero.
                int value = total - (current - last);

                return TimeSpan.FromSeconds(Math.Max(0, Math.Min(value, Global.GetDatabase().Globals.Universe.BetweenBattles.Seconds)));
            }
            set
            {
                int current = JObject.SelectToken("CommonStateData.TotalPlayTime").Value<int>();
                int total = Global.GetDatabase().Globals.Universe.BetweenBattles.Seconds;

                // Inverts the getter's formula. The last-battle time is chosen so that the elapsed
                // play time equals the interval minus the requested remainder. The result is then
                // held within 0 and the play time before it is written.
                double last = current - (total - value.TotalSeconds);
                double clamped = Math.Max(0, Math.Min(last, current));

                JObject[Global.SaveContainerContext]["PlayerStateData"]["TimeLastSpaceBattle"] = clamped;
                OnSetSaveProperty(clamped);
            }
        }

        /// <summary>
        /// Gets the number of warps remaining until the next space battle stage.
        /// </summary>
        public int WarpsToNextSpaceBattle
        {
            get
            {
                // The warp stat may be absent from the save. A missing stat counts as zero warps,
                // and negative values are floored to zero, as is the stored last-battle count on
                // the next line.
                int current = Math.Max(0, (int?)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Stats[?(@.GroupId == '^GLOBAL_STATS')].Stats[?(@.Id == '^DIST_WARP')].Value.IntValue") ?? 0);
                int last = Math.Max(0, JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.WarpsLastSpaceBattle").Value<int>());
                int total = Global.GetDatabase().Globals.Universe.BetweenBattles.Warps;

                // Same shape as the timer: remaining warps are the interval minus the warps made
                // since the last battle, held within 0..total. Example: interval 5, 12 warps so
                // far and 10 at the last battle leave 3.
                int value = total - (current - last);

                return Math.Max(0, Math.Min(value, Global.GetDatabase().Globals.Universe.BetweenBattles.Warps));
            }
            set
            {
                int current = (int?)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Stats[?(@.GroupId == '^GLOBAL_STATS')].Stats[?(@.Id == '^DIST_WARP')].Value.IntValue") ?? 0;
                int total = Global.GetDatabase().Globals.Universe.BetweenBattles.Warps;

                // Inverts the getter, so a requested remainder of 0 puts the last-battle count a
                // full interval behind the current warp count. Example: 12 warps, interval 5 and a
                // request of 0 store 7.
                int last = current - (total - value);
                int clamped = Math.Max(0, Math.Min(last, current));

                JObject[Global.SaveContainerContext]["PlayerStateData"]["WarpsLastSpaceBattle"] = clamped;
                OnSetSaveProperty(clamped);
            }
        }

        /// <summary>
        /// Gets the selected place.
        /// </summary>
        public libNOM.collect.Place SelectedPlace
        {
            get
            {
                return _selectedPlace;
            }
            set
            {
                SetProperty(ref _selectedPlace, value);
                // The index is raised with the place so that bindings on either stay in step.
                RaisePropertyChanged(nameof(SelectedPlaceIndex));
                RaisePropertyChanged(nameof(PlaceType));
            }
        }

        /// <summary>
        /// Gets or sets the selected place index.
        /// </summary>
        public int SelectedPlaceIndex
        {
            get
            {
                return _selectedPlaceIndex;
            }
            set
            {
                SetProperty(ref _selectedPlaceIndex, value);
            }
        }

        /// <summary>
        /// Gets the place collection.
        /// </summary>
        public ObservableCollection<libNOM.collect.Place> PlaceCollection { get; } = new ObservableCollection<libNOM.collect.Place>();

        /// <summary>
        /// Gets or sets the selected place export type.
        /// </summary>
        public string SelectedExportType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the potential place export types.
        /// </summary>
        public ObservableCollection<string> ExportTypes { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Gets or sets the selected teleport endpoint.
        /// </summary>
        public TeleportEndpoint SelectedTeleportEndpoint
        {
            get
            {
                return _selectedTeleportEndpoint;
            }
            set
            {
                // The glyphs, the distance, the jump count and the rename flag all derive from the
                // selected endpoint. They are raised with it because none of them store their own
                // state.
                SetProperty(ref _selectedTeleportEndpoint, value);
                RaisePropertyChanged(nameof(SelectedPortalGlyph00));
                RaisePropertyChanged(nameof(SelectedPortalGlyph01));
                RaisePropertyChanged(nameof(SelectedPortalGlyph02));
                RaisePropertyChanged(nameof(SelectedPortalGlyph03));
                RaisePropertyChanged(nameof(SelectedPortalGlyph04));
                RaisePropertyChanged(nameof(SelectedPortalGlyph05));
                RaisePropertyChanged(nameof(SelectedPortalGlyph06));
                RaisePropertyChanged(nameof(SelectedPortalGlyph07));
                RaisePropertyChanged(nameof(SelectedPortalGlyph08));
                RaisePropertyChanged(nameof(SelectedPortalGlyph09));
                RaisePropertyChanged(nameof(SelectedPortalGlyph10));
                RaisePropertyChanged(nameof(SelectedPortalGlyph11));
                RaisePropertyChanged(nameof(SelectedJumpsToCenter));
                RaisePropertyChanged(nameof(SelectedDistanceToCenter));
                RaisePropertyChanged(nameof(IsTeleportEndpointRenameable));
                RaisePropertyChanged(nameof(IsPlayerInSelectedSystem));
                RaisePropertyChanged(nameof(IsFreighterInSelectedSystem));
                RaisePropertyChanged(nameof(IsNexusInSelectedSystem));
                RaisePropertyChanged(nameof(IsTeleportEndpointSelected));
            }
        }

        /// <summary>
        /// Gets a value indicating whether an endpoint is selected, which Travel and Delete need.
        /// </summary>
        public bool IsTeleportEndpointSelected => SelectedTeleportEndpoint != null;

        /// <summary>
        /// Gets or sets the selected teleport endpoint index.
        /// </summary>
        public int SelectedTeleportEndpointIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the teleport endpoint collection.
        /// </summary>
        public ObservableCollection<TeleportEndpoint> TeleportEndpoints { get; } = new ObservableCollection<TeleportEndpoint>();

        /// <summary>
        /// Gets or sets the player's current reality index.
        /// </summary>
        public int CurrentRealityIndex
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.UniverseAddress.RealityIndex").Value<int>();
            }
            private set
            {
                // Values outside 0..255 are dropped with no error and no notification, leaving the
                // stored reality unchanged.
                if (value < 0 || value > 255)
                {
                    return;
                }

                JObject[Global.SaveContainerContext]["PlayerStateData"]["UniverseAddress"]["RealityIndex"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the player's current voxel X position.
        /// </summary>
        public int CurrentVoxelX
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.UniverseAddress.GalacticAddress.VoxelX").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["UniverseAddress"]["GalacticAddress"]["VoxelX"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the player's current voxel Y position.
        /// </summary>
        public int CurrentVoxelY
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.UniverseAddress.GalacticAddress.VoxelY").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["UniverseAddress"]["GalacticAddress"]["VoxelY"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the player's current voxel Z position.
        /// </summary>
        public int CurrentVoxelZ
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.UniverseAddress.GalacticAddress.VoxelZ").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["UniverseAddress"]["GalacticAddress"]["VoxelZ"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the player's current solar system index.
        /// </summary>
        public int CurrentSolarSystemIndex
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.UniverseAddress.GalacticAddress.SolarSystemIndex").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["UniverseAddress"]["GalacticAddress"]["SolarSystemIndex"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the player's current planet index.
        /// </summary>
        public int CurrentPlanetIndex
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.UniverseAddress.GalacticAddress.PlanetIndex").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["UniverseAddress"]["GalacticAddress"]["PlanetIndex"] = value;
            }
        }

        /// <summary>
        /// Gets the player's current universe address.
        /// </summary>
        public string CurrentUniverseAddress
        {
            get
            {
                return ConvertAddress.VoxelToUniverseAddress(
                    realityIndex: CurrentRealityIndex,
                    voxelX: CurrentVoxelX,
                    voxelY: CurrentVoxelY,
                    voxelZ: CurrentVoxelZ,
                    solarSystemIndex: CurrentSolarSystemIndex,
                    planetIndex: CurrentPlanetIndex);
            }
        }

        /// <summary>
        /// The current and the selected system's universe addresses without a planet index, as the destination,
        /// freighter and Nexus addresses are built, so that the "in system" checks compare systems, not planets.
        /// </summary>
        private string CurrentSystemAddress => ConvertAddress.VoxelToUniverseAddress(CurrentRealityIndex, CurrentVoxelX, CurrentVoxelY, CurrentVoxelZ, CurrentSolarSystemIndex);

        private string SelectedSystemAddress => SelectedTeleportEndpoint is { } endpoint ? ConvertAddress.VoxelToUniverseAddress(endpoint.RealityIndex, endpoint.VoxelX, endpoint.VoxelY, endpoint.VoxelZ, endpoint.SolarSystemIndex) : null;

        /// <summary>
        /// Gets the player's current galactic address.
        /// </summary>
        public string CurrentGalacticAddress
        {
            get
            {
                return ConvertAddress.VoxelToGalacticAddress(
                    voxelX: CurrentVoxelX,
                    voxelY: CurrentVoxelY,
                    voxelZ: CurrentVoxelZ,
                    solarSystemIndex: CurrentSolarSystemIndex,
                    planetIndex: CurrentPlanetIndex);
            }
        }

        /// <summary>
        /// Gets the player's current portal code.
        /// </summary>
        public string CurrentPortalCode
        {
            get
            {
                return ConvertAddress.VoxelToPortalCode(
                    voxelX: CurrentVoxelX,
                    voxelY: CurrentVoxelY,
                    voxelZ: CurrentVoxelZ,
                    solarSystemIndex: CurrentSolarSystemIndex,
                    planetIndex: CurrentPlanetIndex);
            }
        }

        /// <summary>
        /// Gets the player's current signal booster.
        /// </summary>
        public string CurrentSignalBooster
        {
            get
            {
                return ConvertAddress.VoxelToSignalBooster(
                    voxelX: CurrentVoxelX,
                    voxelY: CurrentVoxelY,
                    voxelZ: CurrentVoxelZ,
                    solarSystemIndex: CurrentSolarSystemIndex);
            }
        }

        public ImageSource CurrentPortalGlyph00
        {
            get
            {
                // Indexes the code with no length check, unlike the destination and selected
                // glyphs. The current portal code must be at least 12 characters long.
                return GetPortalGlyph(CurrentPortalCode[0]);
            }
        }

        public ImageSource CurrentPortalGlyph01
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[1]);
            }
        }

        public ImageSource CurrentPortalGlyph02
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[2]);
            }
        }

        public ImageSource CurrentPortalGlyph03
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[3]);
            }
        }

        public ImageSource CurrentPortalGlyph04
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[4]);
            }
        }

        public ImageSource CurrentPortalGlyph05
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[5]);
            }
        }

        public ImageSource CurrentPortalGlyph06
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[6]);
            }
        }

        public ImageSource CurrentPortalGlyph07
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[7]);
            }
        }

        public ImageSource CurrentPortalGlyph08
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[8]);
            }
        }

        public ImageSource CurrentPortalGlyph09
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[9]);
            }
        }

        public ImageSource CurrentPortalGlyph10
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[10]);
            }
        }

        public ImageSource CurrentPortalGlyph11
        {
            get
            {
                return GetPortalGlyph(CurrentPortalCode[11]);
            }
        }

        /// <summary>
        /// Gets the player's current distance to the center of the galaxy (light-years).
        /// </summary>
        public double CurrentDistanceToCenter
        {
            get
            {
                return GetDistanceToCenter(CurrentVoxelX, CurrentVoxelY, CurrentVoxelZ);
            }
        }

        /// <summary>
        /// Gets the player's current jumps to the center of the galaxy.
        /// </summary>
        public long CurrentJumpsToCenter
        {
            get
            {
                return GetJumpsToCenter(CurrentDistanceToCenter, DistancePerJump);
            }
        }

        /// <summary>
        /// Gets the freighter's reality index.
        /// </summary>
        public int FreighterRealityIndex
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FreighterUniverseAddress.RealityIndex").Value<int>();
            }
            private set
            {
                // Values outside 0..255 are dropped with no error, leaving the stored reality
                // unchanged.
                if (value < 0 || value > 255)
                {
                    return;
                }

                JObject[Global.SaveContainerContext]["PlayerStateData"]["FreighterUniverseAddress"]["RealityIndex"] = value;
            }
        }

        /// <summary>
        /// Gets the freighter's voxel X position.
        /// </summary>
        public int FreighterVoxelX
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FreighterUniverseAddress.GalacticAddress.VoxelX").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["FreighterUniverseAddress"]["GalacticAddress"]["VoxelX"] = value;
            }
        }

        /// <summary>
        /// Gets the freighter's voxel Y position.
        /// </summary>
        public int FreighterVoxelY
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FreighterUniverseAddress.GalacticAddress.VoxelY").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["FreighterUniverseAddress"]["GalacticAddress"]["VoxelY"] = value;
            }
        }

        /// <summary>
        /// Gets the freighter's voxel Z position.
        /// </summary>
        public int FreighterVoxelZ
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FreighterUniverseAddress.GalacticAddress.VoxelZ").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["FreighterUniverseAddress"]["GalacticAddress"]["VoxelZ"] = value;
            }
        }

        /// <summary>
        /// Gets the freighters's solar system index.
        /// </summary>
        public int FreighterSolarSystemIndex
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FreighterUniverseAddress.GalacticAddress.SolarSystemIndex").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["FreighterUniverseAddress"]["GalacticAddress"]["SolarSystemIndex"] = value;
            }
        }

        /// <summary>
        /// Fetched from the save container on every access instead of being stored. Every getter in
        /// this class therefore sees the save as it is right now, including changes made elsewhere.
        /// </summary>
        private static JObject JObject
        {
            get
            {
                return Global.SaveContainer.GetJsonObject();
            }
        }

        /// <summary>
        /// Gets the Nexus's reality index.
        /// </summary>
        public int NexusRealityIndex
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.NexusUniverseAddress.RealityIndex").Value<int>();
            }
            private set
            {
                // Values outside 0..255 are dropped with no error, leaving the stored reality
                // unchanged.
                if (value < 0 || value > 255)
                {
                    return;
                }

                JObject[Global.SaveContainerContext]["PlayerStateData"]["NexusUniverseAddress"]["RealityIndex"] = value;
            }
        }

        /// <summary>
        /// Gets the Nexus's voxel X position.
        /// </summary>
        public int NexusVoxelX
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.NexusUniverseAddress.GalacticAddress.VoxelX").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["NexusUniverseAddress"]["GalacticAddress"]["VoxelX"] = value;
            }
        }

        /// <summary>
        /// Gets the Nexus's voxel Y position.
        /// </summary>
        public int NexusVoxelY
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.NexusUniverseAddress.GalacticAddress.VoxelY").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["NexusUniverseAddress"]["GalacticAddress"]["VoxelY"] = value;
            }
        }

        /// <summary>
        /// Gets the Nexus's voxel Z position.
        /// </summary>
        public int NexusVoxelZ
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.NexusUniverseAddress.GalacticAddress.VoxelZ").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["NexusUniverseAddress"]["GalacticAddress"]["VoxelZ"] = value;
            }
        }

        /// <summary>
        /// Gets the Nexus's solar system index.
        /// </summary>
        public int NexusSolarSystemIndex
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.NexusUniverseAddress.GalacticAddress.SolarSystemIndex").Value<int>();
            }
            private set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["NexusUniverseAddress"]["GalacticAddress"]["SolarSystemIndex"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the distance per jump.
        /// </summary>
        public double DistancePerJump
        {
            get
            {
                return _distanceJump;
            }
            set
            {
                // All three jump counts divide their distance by this value, so each is raised
                // whenever it changes.
                SetProperty(ref _distanceJump, value);
                RaisePropertyChanged(nameof(CurrentJumpsToCenter));
                RaisePropertyChanged(nameof(SelectedJumpsToCenter));
                RaisePropertyChanged(nameof(DestinationJumpsToCenter));
            }
        }

        /// <summary>
        /// Base hyperdrive range from the game database plus the primary ship's hyperdrive stat,
        /// rounded to one decimal. A ship without that stat adds nothing. Example: a base of 100
        /// and a stat of 37.46 give 137.5.
        /// </summary>
        private static double GetDefaultHyperdriveRange()
        {
            /**
             * Get player's primary ship.
             */
            int? primaryShip = (int?)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.PrimaryShip");

            /**
             * Get the player's ship's hyperdrive addition.
             */
            double addition = (double?)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[{primaryShip}].Inventory.BaseStatValues[?(@.BaseStatID == '^SHIP_HYPERDRIVE')].Value") ?? 0.0D;

            /**
             * Get the default hyperdrive range as calculated from all preceding additions.
             */
            return Math.Round(Global.GetDatabase().Globals.Universe.DefaultHyperdriveRange + addition, 1);
        }

        /// <summary>
        /// Gets a value indicating whether the player is within a fleet.
        /// </summary>
        public bool IsPlayerAboardFleet
        {
            get
            {
                return LastKnownPlayerState == LastKnownPlayerStateEnum.AboardFleet;
            }
        }

        private static LastKnownPlayerStateEnum? LastKnownPlayerState
        {
            get
            {
                // A missing token yields null here, which PlayerState then reports as -1.
                string state = (string?)JObject.SelectToken($"{Global.SaveContainerContext}.SpawnStateData.LastKnownPlayerState");
                return state?.DehumanizeToString<LastKnownPlayerStateEnum>();
            }
            set
            {
                // Null is ignored, so an unknown state is never written back. Otherwise the enum
                // name is stored as text, the same form the getter parses.
                if (value == null)
                {
                    return;
                }

                JObject[Global.SaveContainerContext]["SpawnStateData"]["LastKnownPlayerState"] = value.ToString();
                OnSetSaveProperty(value);
            }
        }

        /// <summary>
        /// Gets or sets the player's ship state.
        /// </summary>
        public int PlayerState
        {
            get
            {
                // -1 marks an absent state. Any other value is the enum's numeric value, which the
                // view uses as a position in PlayerStates.
                return LastKnownPlayerState != null ? (int)LastKnownPlayerState : -1;
            }
            set
            {
                LastKnownPlayerState = (LastKnownPlayerStateEnum)value;
            }
        }

        /// <summary>
        /// Gets a list of player states.
        /// </summary>
        public List<string> PlayerStates { get; } = new List<string>();

        /// <summary>
        /// Gets or sets a boolean value indicating whether the fleet should travel with the player.
        /// </summary>
        public bool TravelWithFleet { get; set; }

        /// <summary>
        /// Gets a boolean value indicating if the current save is of an Origins save.
        /// </summary>
        public bool IsOrigins
        {
            get
            {
                return Global.SaveContainer.IsVersion300Origins;
            }
        }

        /// <summary>
        /// Gets the currently selected place type.
        /// </summary>
        public int PlaceType
        {
            get
            {
                // -1 when no place is selected.
                return SelectedPlace?.Type.Numerate() ?? -1;
            }
            set
            {
                // Dereferences SelectedPlace, so this must only be set while a place is selected.
                SelectedPlace.Type = value.DenumerateTo<libNOM.collect.Enums.PlaceTypeEnum>();
            }
        }

        /// <summary>
        /// Gets a value indicating if the teleport endpoint is renameable.
        /// </summary>
        public bool IsTeleportEndpointRenameable
        {
            get
            {
                // Base building objects are listed alongside the teleport endpoints but cannot be
                // renamed here.
                return SelectedTeleportEndpoint != null && !SelectedTeleportEndpoint.IsBaseBuildingObject;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating does the player is on the other side of the portal.
        /// </summary>
        public bool PortalInterference
        {
            get
            {
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.OnOtherSideOfPortal").Value<bool>();
            }
            set
            {
                JObject[Global.SaveContainerContext]["PlayerStateData"]["OnOtherSideOfPortal"] = value;
                OnSetSaveProperty(value);
            }
        }

        /// <summary>
        /// Gets the teleport endpoint types.
        /// </summary>
        public List<string> TeleportEndpointTypes { get; } = new List<string>();

        /// <summary>
        /// Gets the teleport endpoints view source.
        /// </summary>
        public ICollectionView TeleportEndpointsViewSource { get; private set; }

        /// <summary>
        /// Gets the galaxy names with types.
        /// </summary>
        public List<GalaxyComboBoxMapper> Galaxies { get; } = new List<GalaxyComboBoxMapper>();

        /// <summary>
        /// Gets the galaxy types.
        /// </summary>
        public List<string> GalaxyTypes { get; } = new List<string>();

        /// <summary>
        /// Gets a value indicating whether the current save has a place.
        /// </summary>
        public bool HasPlace
        {
            get
            {
                return PlaceCollection.Any();
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 0.
        /// </summary>
        public ImageSource PortalGlyph00
        {
            get
            {
                return GetPortalGlyph('0');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 1.
        /// </summary>
        public ImageSource PortalGlyph01
        {
            get
            {
                return GetPortalGlyph('1');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 2.
        /// </summary>
        public ImageSource PortalGlyph02
        {
            get
            {
                return GetPortalGlyph('2');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 3.
        /// </summary>
        public ImageSource PortalGlyph03
        {
            get
            {
                return GetPortalGlyph('3');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 4.
        /// </summary>
        public ImageSource PortalGlyph04
        {
            get
            {
                return GetPortalGlyph('4');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 5.
        /// </summary>
        public ImageSource PortalGlyph05
        {
            get
            {
                return GetPortalGlyph('5');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 6.
        /// </summary>
        public ImageSource PortalGlyph06
        {
            get
            {
                return GetPortalGlyph('6');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 7.
        /// </summary>
        public ImageSource PortalGlyph07
        {
            get
            {
                return GetPortalGlyph('7');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 8.
        /// </summary>
        public ImageSource PortalGlyph08
        {
            get
            {
                return GetPortalGlyph('8');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit 9.
        /// </summary>
        public ImageSource PortalGlyph09
        {
            get
            {
                return GetPortalGlyph('9');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit A.
        /// </summary>
        public ImageSource PortalGlyph10
        {
            get
            {
                return GetPortalGlyph('A');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit B.
        /// </summary>
        public ImageSource PortalGlyph11
        {
            get
            {
                return GetPortalGlyph('B');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit C.
        /// </summary>
        public ImageSource PortalGlyph12
        {
            get
            {
                return GetPortalGlyph('C');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit D.
        /// </summary>
        public ImageSource PortalGlyph13
        {
            get
            {
                return GetPortalGlyph('D');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit E.
        /// </summary>
        public ImageSource PortalGlyph14
        {
            get
            {
                return GetPortalGlyph('E');
            }
        }

        /// <summary>
        /// Gets the portal glyph for hex digit F.
        /// </summary>
        public ImageSource PortalGlyph15
        {
            get
            {
                return GetPortalGlyph('F');
            }
        }

        /// <summary>
        /// Gets the place types.
        /// </summary>
        public List<string> PlaceTypes { get; } = new List<string>();

        /// <summary>
        /// Gets or sets the destination's reality index.
        /// </summary>
        public int DestinationRealityIndex
        {
            get
            {
                return _destinationRealityIndex;
            }
            set
            {
                SetProperty(ref _destinationRealityIndex, value);
                RaisePropertyChanged(nameof(IsVoxelDestinationValid));

                // While the coordinates are invalid nothing is recomputed. The text formats keep
                // their last valid values until the voxel fields form a valid position again.
                if (IsVoxelDestinationValid)
                {
                    // The reality index is not part of the galactic address, portal code or signal
                    // booster. Only the universe address needs rebuilding when it changes.
                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: value,
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's voxel X position.
        /// </summary>
        public int DestinationVoxelX
        {
            get
            {
                return _destinationVoxelX;
            }
            set
            {
                SetProperty(ref _destinationVoxelX, value);
                RaisePropertyChanged(nameof(IsVoxelDestinationValid));

                if (IsVoxelDestinationValid)
                {
                    // Backing fields are written directly instead of through the sibling setters.
                    // Going through those setters would re-run their parsing and cascade into
                    // further recomputation. One RaiseDestinationPropertyChanged call then
                    // notifies every field at once.
                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: DestinationRealityIndex,
                        voxelX: value,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationGalacticAddress = ConvertAddress.VoxelToGalacticAddress(
                        voxelX: value,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationPortalCode = ConvertAddress.VoxelToPortalCode(
                        voxelX: value,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationSignalBooster = ConvertAddress.VoxelToSignalBooster(
                        voxelX: value,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's voxel Y position.
        /// </summary>
        public int DestinationVoxelY
        {
            get
            {
                return _destinationVoxelY;
            }
            set
            {
                SetProperty(ref _destinationVoxelY, value);
                RaisePropertyChanged(nameof(IsVoxelDestinationValid));

                if (IsVoxelDestinationValid)
                {
                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: DestinationRealityIndex,
                        voxelX: DestinationVoxelX,
                        voxelY: value,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationGalacticAddress = ConvertAddress.VoxelToGalacticAddress(
                        voxelX: DestinationVoxelX,
                        voxelY: value,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationPortalCode = ConvertAddress.VoxelToPortalCode(
                        voxelX: DestinationVoxelX,
                        voxelY: value,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationSignalBooster = ConvertAddress.VoxelToSignalBooster(
                        voxelX: DestinationVoxelX,
                        voxelY: value,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's voxel Z position.
        /// </summary>
        public int DestinationVoxelZ
        {
            get
            {
                return _destinationVoxelZ;
            }
            set
            {
                SetProperty(ref _destinationVoxelZ, value);
                RaisePropertyChanged(nameof(IsVoxelDestinationValid));

                if (IsVoxelDestinationValid)
                {
                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: DestinationRealityIndex,
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: value,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationGalacticAddress = ConvertAddress.VoxelToGalacticAddress(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: value,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationPortalCode = ConvertAddress.VoxelToPortalCode(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: value,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationSignalBooster = ConvertAddress.VoxelToSignalBooster(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: value,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's solar system index.
        /// </summary>
        public int DestinationSolarSystemIndex
        {
            get
            {
                return _destinationSolarSystemIndex;
            }
            set
            {
                SetProperty(ref _destinationSolarSystemIndex, value);
                RaisePropertyChanged(nameof(IsVoxelDestinationValid));

                if (IsVoxelDestinationValid)
                {
                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: DestinationRealityIndex,
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: value);

                    _destinationGalacticAddress = ConvertAddress.VoxelToGalacticAddress(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: value);

                    _destinationPortalCode = ConvertAddress.VoxelToPortalCode(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: value);

                    _destinationSignalBooster = ConvertAddress.VoxelToSignalBooster(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: value);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's universe address.
        /// </summary>
        public string DestinationUniverseAddress
        {
            get
            {
                return _destinationUniverseAddress;
            }
            set
            {
                // Input is upper-cased but the hex prefix is kept lower-case. Example: "0x1a2b"
                // becomes "0X1A2B" and then "0x1A2B". A null value throws here.
                value = value.ToUpperInvariant().Replace("0X", "0x");
                SetProperty(ref _destinationUniverseAddress, value);
                RaisePropertyChanged(nameof(IsUniverseAddressDestinationValid));

                if (IsUniverseAddressDestinationValid)
                {
                    // Nullable .Value throws if the converter leaves any part empty, so every part
                    // is read only after the validity check passes.
                    UniverseAddress address = ConvertAddress.UniverseAddressToVoxel(value);
                    // The universe address is the only text format carrying a reality index, so
                    // this is the only setter that changes DestinationRealityIndex from text.
                    _destinationRealityIndex = address.RealityIndex.Value;
                    _destinationVoxelX = address.VoxelX.Value;
                    _destinationVoxelY = address.VoxelY.Value;
                    _destinationVoxelZ = address.VoxelZ.Value;
                    _destinationSolarSystemIndex = address.SolarSystemIndex.Value;

                    _destinationGalacticAddress = ConvertAddress.VoxelToGalacticAddress(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationPortalCode = ConvertAddress.VoxelToPortalCode(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationSignalBooster = ConvertAddress.VoxelToSignalBooster(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's galactic address.
        /// </summary>
        public string DestinationGalacticAddress
        {
            get
            {
                return _destinationGalacticAddress;
            }
            set
            {
                value = value.ToUpperInvariant().Replace("0X", "0x");
                SetProperty(ref _destinationGalacticAddress, value);
                RaisePropertyChanged(nameof(IsGalacticAddressDestinationValid));

                if (IsGalacticAddressDestinationValid)
                {
                    // A galactic address carries no reality index. The existing
                    // DestinationRealityIndex is kept and folded into the rebuilt universe
                    // address.
                    UniverseAddress address = ConvertAddress.GalacticAddressToVoxel(value);
                    _destinationVoxelX = address.VoxelX.Value;
                    _destinationVoxelY = address.VoxelY.Value;
                    _destinationVoxelZ = address.VoxelZ.Value;
                    _destinationSolarSystemIndex = address.SolarSystemIndex.Value;

                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: DestinationRealityIndex,
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationPortalCode = ConvertAddress.VoxelToPortalCode(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationSignalBooster = ConvertAddress.VoxelToSignalBooster(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's portal code.
        /// </summary>
        public string DestinationPortalCode
        {
            get
            {
                return _destinationPortalCode;
            }
            set
            {
                // Upper-casing also matters for glyphs. Portal glyph resources are looked up by
                // the character itself, so lower-case hex digits would name a different resource.
                value = value.ToUpperInvariant().Replace("0X", "0x");
                SetProperty(ref _destinationPortalCode, value);
                RaisePropertyChanged(nameof(IsPortalCodeDestinationValid));
                RaisePropertyChanged(nameof(IsDestinationPortalCodeLengthReached));

                // The glyph row also shows a code that is still being entered.
                for (int i = 0; i < 12; i++)
                {
                    RaisePropertyChanged($"DestinationPortalGlyph{i:00}");
                }

                if (IsPortalCodeDestinationValid)
                {
                    // A portal code carries no reality index either, so the current destination
                    // reality is reused for the universe address.
                    UniverseAddress address = ConvertAddress.PortalCodeToVoxel(value);
                    _destinationVoxelX = address.VoxelX.Value;
                    _destinationVoxelY = address.VoxelY.Value;
                    _destinationVoxelZ = address.VoxelZ.Value;
                    _destinationSolarSystemIndex = address.SolarSystemIndex.Value;

                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: DestinationRealityIndex,
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationGalacticAddress = ConvertAddress.VoxelToGalacticAddress(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationSignalBooster = ConvertAddress.VoxelToSignalBooster(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination's signal booster.
        /// </summary>
        public string DestinationSignalBooster
        {
            get
            {
                return _destinationSignalBooster;
            }
            set
            {
                value = value.ToUpperInvariant().Replace("0X", "0x");
                SetProperty(ref _destinationSignalBooster, value);
                RaisePropertyChanged(nameof(IsSignalBoosterDestinationValid));

                if (IsSignalBoosterDestinationValid)
                {
                    // A signal booster has no reality index, so the current destination reality is
                    // reused for the universe address.
                    UniverseAddress address = ConvertAddress.SignalBoosterToVoxel(value);
                    _destinationVoxelX = address.VoxelX.Value;
                    _destinationVoxelY = address.VoxelY.Value;
                    _destinationVoxelZ = address.VoxelZ.Value;
                    _destinationSolarSystemIndex = address.SolarSystemIndex.Value;

                    _destinationUniverseAddress = ConvertAddress.VoxelToUniverseAddress(
                        realityIndex: DestinationRealityIndex,
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationGalacticAddress = ConvertAddress.VoxelToGalacticAddress(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    _destinationPortalCode = ConvertAddress.VoxelToPortalCode(
                        voxelX: DestinationVoxelX,
                        voxelY: DestinationVoxelY,
                        voxelZ: DestinationVoxelZ,
                        solarSystemIndex: DestinationSolarSystemIndex);

                    RaiseDestinationPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 0.
        /// </summary>
        public ImageSource DestinationPortalGlyph00
        {
            get
            {
                // Returns null for positions not yet typed, so a partial code shows only its
                // leading glyphs.
                return GetPortalGlyph(DestinationPortalCode, 00);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 1.
        /// </summary>
        public ImageSource DestinationPortalGlyph01
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 01);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 2.
        /// </summary>
        public ImageSource DestinationPortalGlyph02
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 02);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 3.
        /// </summary>
        public ImageSource DestinationPortalGlyph03
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 03);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 4.
        /// </summary>
        public ImageSource DestinationPortalGlyph04
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 04);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 5.
        /// </summary>
        public ImageSource DestinationPortalGlyph05
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 05);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 6.
        /// </summary>
        public ImageSource DestinationPortalGlyph06
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 06);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 7.
        /// </summary>
        public ImageSource DestinationPortalGlyph07
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 07);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 8.
        /// </summary>
        public ImageSource DestinationPortalGlyph08
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 08);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 9.
        /// </summary>
        public ImageSource DestinationPortalGlyph09
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 09);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 10.
        /// </summary>
        public ImageSource DestinationPortalGlyph10
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 10);
            }
        }

        /// <summary>
        /// Gets the destination's portal code glyph at index 11.
        /// </summary>
        public ImageSource DestinationPortalGlyph11
        {
            get
            {
                return GetPortalGlyph(DestinationPortalCode, 11);
            }
        }

        /// <summary>
        /// Gets the destination's distance to the center of the galaxy (light-years).
        /// </summary>
        public double DestinationDistanceToCenter
        {
            get
            {
                return GetDistanceToCenter(DestinationVoxelX, DestinationVoxelY, DestinationVoxelZ);
            }
        }

        /// <summary>
        /// Gets the destination's jumps to the center of the galaxy.
        /// </summary>
        public long DestinationJumpsToCenter
        {
            get
            {
                return GetJumpsToCenter(DestinationDistanceToCenter, DistancePerJump);
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 0.
        /// </summary>
        public ImageSource SelectedPortalGlyph00
        {
            get
            {
                // With no endpoint selected no glyph is shown.
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 00) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 1.
        /// </summary>
        public ImageSource SelectedPortalGlyph01
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 01) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 2.
        /// </summary>
        public ImageSource SelectedPortalGlyph02
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 02) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 3.
        /// </summary>
        public ImageSource SelectedPortalGlyph03
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 03) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 4.
        /// </summary>
        public ImageSource SelectedPortalGlyph04
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 04) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 5.
        /// </summary>
        public ImageSource SelectedPortalGlyph05
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 05) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 6.
        /// </summary>
        public ImageSource SelectedPortalGlyph06
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 06) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 7.
        /// </summary>
        public ImageSource SelectedPortalGlyph07
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 07) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 8.
        /// </summary>
        public ImageSource SelectedPortalGlyph08
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 08) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 9.
        /// </summary>
        public ImageSource SelectedPortalGlyph09
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 09) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 10.
        /// </summary>
        public ImageSource SelectedPortalGlyph10
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 10) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's portal code glyph at index 11.
        /// </summary>
        public ImageSource SelectedPortalGlyph11
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetPortalGlyph(SelectedTeleportEndpoint.PortalCode, 11) : null;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's distance to the center of the galaxy (light-years).
        /// </summary>
        public double SelectedDistanceToCenter
        {
            get
            {
                // 0 when no endpoint is selected, so the jump count below is also 0.
                return SelectedTeleportEndpoint != null ? GetDistanceToCenter(SelectedTeleportEndpoint.VoxelX, SelectedTeleportEndpoint.VoxelY, SelectedTeleportEndpoint.VoxelZ) : 0.0D;
            }
        }

        /// <summary>
        /// Gets the selected teleport endpoint's jumps to the center of the galaxy.
        /// </summary>
        public int SelectedJumpsToCenter
        {
            get
            {
                return SelectedTeleportEndpoint != null ? GetJumpsToCenter(SelectedDistanceToCenter, DistancePerJump) : 0;
            }
        }

        /// <summary>
        /// Gets a value indicating if the freighter is within the destination system.
        /// </summary>
        public bool IsFreighterInDestinationSystem
        {
            get
            {
                // Equality is a plain comparison of universe address strings. Any difference in
                // formatting counts as a different system.
                return DestinationUniverseAddress == ConvertAddress.VoxelToUniverseAddress(
                    realityIndex: FreighterRealityIndex,
                    voxelX: FreighterVoxelX,
                    voxelY: FreighterVoxelY,
                    voxelZ: FreighterVoxelZ,
                    solarSystemIndex: FreighterSolarSystemIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating if the freighter is within the selected system.
        /// </summary>
        public bool IsFreighterInSelectedSystem
        {
            get
            {
                return SelectedSystemAddress == ConvertAddress.VoxelToUniverseAddress(
                    realityIndex: FreighterRealityIndex,
                    voxelX: FreighterVoxelX,
                    voxelY: FreighterVoxelY,
                    voxelZ: FreighterVoxelZ,
                    solarSystemIndex: FreighterSolarSystemIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating if the player is within the selected system.
        /// </summary>
        public bool IsPlayerInSelectedSystem
        {
            get
            {
                return SelectedSystemAddress == CurrentSystemAddress;
            }
        }

        /// <summary>
        /// Gets a value indicating if the freighter is within the current system.
        /// </summary>
        public bool IsFreighterInCurrentSystem
        {
            get
            {
                return CurrentSystemAddress == ConvertAddress.VoxelToUniverseAddress(
                    realityIndex: FreighterRealityIndex,
                    voxelX: FreighterVoxelX,
                    voxelY: FreighterVoxelY,
                    voxelZ: FreighterVoxelZ,
                    solarSystemIndex: FreighterSolarSystemIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating if the Nexus is within the destination system.
        /// </summary>
        public bool IsNexusInDestinationSystem
        {
            get
            {
                return DestinationUniverseAddress == ConvertAddress.VoxelToUniverseAddress(
                    realityIndex: NexusRealityIndex,
                    voxelX: NexusVoxelX,
                    voxelY: NexusVoxelY,
                    voxelZ: NexusVoxelZ,
                    solarSystemIndex: NexusSolarSystemIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating if the Nexus is within the selected system.
        /// </summary>
        public bool IsNexusInSelectedSystem
        {
            get
            {
                return SelectedSystemAddress == ConvertAddress.VoxelToUniverseAddress(
                    realityIndex: NexusRealityIndex,
                    voxelX: NexusVoxelX,
                    voxelY: NexusVoxelY,
                    voxelZ: NexusVoxelZ,
                    solarSystemIndex: NexusSolarSystemIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating if the Nexus is within the current system.
        /// </summary>
        public bool IsNexusInCurrentSystem
        {
            get
            {
                return CurrentSystemAddress == ConvertAddress.VoxelToUniverseAddress(
                    realityIndex: NexusRealityIndex,
                    voxelX: NexusVoxelX,
                    voxelY: NexusVoxelY,
                    voxelZ: NexusVoxelZ,
                    solarSystemIndex: NexusSolarSystemIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating if the player is within the destination's system.
        /// </summary>
        public bool IsPlayerInDestinationSystem
        {
            get
            {
                return DestinationUniverseAddress == CurrentSystemAddress;
            }
        }

        /// <summary>
        /// Gets the total number of planets for the current system.
        /// </summary>
        public int PlanetCount
        {
            get
            {
                // Counts PlanetSeeds entries whose second element is not '0x0'. Entries with that
                // value are not counted.
                return JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.PlanetSeeds[?(@[1] != '0x0')]").Count();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the destination has a valid universe address.
        /// </summary>
        public bool IsUniverseAddressDestinationValid
        {
            get
            {
                return ConvertAddress.IsUniverseAddressValid(DestinationUniverseAddress);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the destination has a valid galactic address.
        /// </summary>
        public bool IsGalacticAddressDestinationValid
        {
            get
            {
                return ConvertAddress.IsGalacticAddressValid(DestinationGalacticAddress);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the destination has valid voxel coordinates.
        /// </summary>
        public bool IsVoxelDestinationValid
        {
            get
            {
                return ConvertAddress.IsVoxelValid(DestinationVoxelX, DestinationVoxelY, DestinationVoxelZ, DestinationSolarSystemIndex);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the destination has a valid signal booster.
        /// </summary>
        public bool IsSignalBoosterDestinationValid
        {
            get
            {
                return ConvertAddress.IsSignalBoosterValid(DestinationSignalBooster);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the destination has a valid portal code.
        /// </summary>
        public bool IsPortalCodeDestinationValid
        {
            get
            {
                return ConvertAddress.IsPortalCodeValid(DestinationPortalCode);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the destination's portal code has reached the max length.
        /// </summary>
        public bool IsDestinationPortalCodeLengthReached
        {
            get
            {
                // 12 is the same cap that AddGlyphToDestinationPortalCode applies.
                return DestinationPortalCode?.Length == 12;
            }
        }
        #endregion

        #region Delegate Commands
        /// <summary>
        /// Gets the delete place command.
        /// </summary>
        public DelegateCommand DeletePlaceCommand
        {
            get
            {
                // Created lazily on first access and reused afterwards, as are the other commands
                // below.
                return _commandDeletePlace ?? (_commandDeletePlace = new DelegateCommand(DeletePlace));
            }
        }

        /// <summary>
        /// Gets the delete teleport endpoint command.
        /// </summary>
        public DelegateCommand DeleteTeleportEndpointCommand
        {
            get
            {
                return _commandDeleteTeleportEndpoint ?? (_commandDeleteTeleportEndpoint = new DelegateCommand(DeleteTeleportEndpoint));
            }
        }

        /// <summary>
        /// Gets the travel to system command.
        /// </summary>
        public DelegateCommand<string> TravelToSystemCommand
        {
            get
            {
                return _commandTravelToSystem ?? (_commandTravelToSystem = new DelegateCommand<string>(TravelToSystem));
            }
        }

        /// <summary>
        /// Gets the trigger space battle command.
        /// </summary>
        public DelegateCommand TriggerSpaceBattleCommand
        {
            get
            {
                return _commandTriggerSpaceBattle ?? (_commandTriggerSpaceBattle = new DelegateCommand(TriggerSpaceBattle));
            }
        }

        /// <summary>
        /// Gets the add glyph to destination command.
        /// </summary>
        public DelegateCommand<string> AddGlyphToDestinationCommand
        {
            get
            {
                return _commandAddGlyphToDestination ?? (_commandAddGlyphToDestination = new DelegateCommand<string>(AddGlyphToDestinationPortalCode));
            }
        }

        /// <summary>
        /// Gets the add image command.
        /// </summary>
        public DelegateCommand CommandAddImage
        {
            get
            {
                return _commandAddImage ?? (_commandAddImage = new DelegateCommand(AddImage));
            }
        }

        /// <summary>
        /// Gets the export collection command.
        /// </summary>
        public DelegateCommand CommandExportCollection
        {
            get
            {
                return _commandExportCollection ?? (_commandExportCollection = new DelegateCommand(ExportCollection));
            }
        }

        /// <summary>
        /// Gets the open collection command.
        /// </summary>
        public DelegateCommand CommandOpenCollection
        {
            get
            {
                return _commandOpenCollection ?? (_commandOpenCollection = new DelegateCommand(OpenCollection));
            }
        }

        /// <summary>
        /// Gets the open Discord command.
        /// </summary>
        public DelegateCommand CommandOpenDiscord
        {
            get
            {
                return _commandOpenDiscord ?? (_commandOpenDiscord = new DelegateCommand(OpenDiscord));
            }
        }

        /// <summary>
        /// Gets the open JSON command.
        /// </summary>
        public DelegateCommand OpenJsonCommand
        {
            get
            {
                // CanOpenJson is re-queried only when OnSettingsChangedEvent raises
                // CanExecuteChanged. DelegateCommand does not poll it on its own.
                return _commandOpenJson ?? (_commandOpenJson = new DelegateCommand(OpenJson, CanOpenJson));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the EditorSaveDiscoveryViewModel class.
        /// </summary>
        /// <param name="dialogService">Service to show dialogs.</param>
        public EditorSaveDiscoveryViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;

            /**
             * Build the teleport endpoint and place collections.
             */
            BuildCollection();

            /**
             * Build the list of potential export types, based on what libNOM.collect supports.
             */
            foreach (libNOM.collect.Enums.FormatEnum type in libNOM.collect.StarshipCollection.SUPPORTED_FORMATS)
            {
                // Export types are stored as enum names, which ExportCollection turns back into
                // the enum with DehumanizeTo.
                ExportTypes.Add(type.ToString());
            }
            // Defaults to the last supported format. Last throws if the library lists no formats.
            SelectedExportType = ExportTypes.Last();

            // UIThread delivery lets the handler raise CanExecuteChanged on the dispatcher thread.
            Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, Prism.Events.ThreadOption.UIThread);
            // On this first call the method also fills the galaxy, player state, teleporter type
            // and place type lists.
            SetInternationalizationProperties();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Rebuilds the shared endpoint list from two arrays in the save. Each entry stores its
        /// position within its own array plus a flag for which array it came from. Indexes from the
        /// two sources overlap and are unique only together with the flag.
        /// </summary>
        private void BuildCollection()
        {
            /**
             * Clean up any previous teleport endpoint collection.
             */
            TeleportEndpoints.Clear();

            /**
             * Build teleport endpoint collection.
             */
            foreach ((int i, var _) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[*]").Index())
            {
                TeleportEndpoints.Add(new TeleportEndpoint(i, false));
            }

            /**
             * Build base building object collection.
             */
            foreach ((int i, var _) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.BaseBuildingObjects[*]").Index())
            {
                // Indexes restart at zero here. The true flag separates them from the teleport
                // endpoint indexes added above.
                TeleportEndpoints.Add(new TeleportEndpoint(i, true));
            }

            BuildPlaceCollection();

            /**
             * Set the collection view and sort by type ascending.
             */
            TeleportEndpointsViewSource = CollectionViewSource.GetDefaultView(TeleportEndpoints);

            // The view is refreshed to apply the sort. On later calls GetDefaultView hands back
            // the same view for this collection.
            TeleportEndpointsViewSource.SortDescriptions.Add(new SortDescription("Type", ListSortDirection.Ascending));
            TeleportEndpointsViewSource.Refresh();
            SelectedTeleportEndpoint = TeleportEndpoints.FirstOrDefault();
        }

        /// <summary>
        /// One place per teleport endpoint, the item the place collection holds for that object of
        /// the save.
        /// </summary>
        private void BuildPlaceCollection()
        {
            PlaceCollection.Clear();

            foreach ((int i, var _) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.TeleportEndpoints[*]").Index())
            {
                PlaceCollection.Add(Global.PlaceCollection.GetOrAdd(JObject, i));
            }

            SelectedPlace = PlaceCollection.FirstOrDefault();
            RaisePropertyChanged(nameof(HasPlace));
        }

        /// <summary>
        /// Requires a selected place. The picker starts in the Steam userdata folder under Program
        /// Files (x86) for Steam saves and in the user's Pictures folder otherwise.
        /// </summary>
        private void AddImage()
        {
            /**
             * Get the default discoveries directory.
             */
            var directory = Global.Platform.PlatformEnum == libNOM.io.Enums.PlatformEnum.Steam ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata") : Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            /**
             * Open native dialog to select an image.
             */
            var dialog = new VistaOpenFileDialog()
            {
                InitialDirectory = directory
            };

            bool? response = dialog.ShowDialog();
            if (response != true)
            {
                // Cancelling leaves the place untouched.
                return;
            }

            /**
             * Crop the loaded image to a square and update the place.
             */
            var image = Global.GetExternalImage(dialog.FileName);

            // Centered square crop using integer halves. Example: 1920x1080 gives left 420, top 0
            // and size 1080, and 1080x1920 gives left 0, top 420. With an odd excess the extra
            // pixel is trimmed from the far edge.
            var cropLeft = Math.Max(0, (image.PixelWidth - image.PixelHeight) / 2);
            var cropTop = Math.Max(0, (image.PixelHeight - image.PixelWidth) / 2);
            var cropSize = Math.Min(image.PixelWidth, image.PixelHeight);

            // Preview holds encoded bytes, not the bitmap.
            SelectedPlace.Preview = new CroppedBitmap(image, new Int32Rect(cropLeft, cropTop, cropSize, cropSize)).ToByteArray();
            // Preview is changed on the same place object, so SetProperty would see no change.
            // Raising directly refreshes bindings on the place.
            RaisePropertyChanged(nameof(SelectedPlace));
        }

        private void DeletePlace()
        {
            string _i18nCaption = StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_CAPTION);

            if (MessageBox.Show(StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_MESSAGE), _i18nCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
            {
                return;
            }

            /**
             * Store deleted place index, reset selected place index, remove place from collection.
             * For as long as the selected index is zero - UI auto-updates and displays the structures.
             */
            int deletedIndex = SelectedPlaceIndex;

            // The index is captured first because resetting the selection to 0 changes
            // SelectedPlaceIndex before the removal.
            SelectedPlaceIndex = 0;
            // When deletedIndex is 0, the selection ends on what was the second place. RemoveAt
            // throws on an empty collection.
            PlaceCollection.RemoveAt(deletedIndex);
            SelectedPlace = PlaceCollection.FirstOrDefault();
            RaisePropertyChanged(nameof(HasPlace));
        }

        private void ExportCollection()
        {
            // Requires a selected place. The place is written in the chosen format under the place
            // collection folder.
            SelectedPlace.Export(JObject, SelectedExportType.DehumanizeTo<libNOM.collect.Enums.FormatEnum>(), Global.PATH_COLLECTION_PLACE);
            RaisePropertyChanged(nameof(SelectedPlace));
        }

        private void OpenCollection()
        {
            string parameters = $"type=Place";

            IDialogParameters dialogParameters = new DialogParameters(parameters);
            // Prism's ShowDialog is modal, so the rebuild below runs only after the dialog closes.
            _dialogService.ShowDialog("CollectionDialog", dialogParameters, null);

            // Saved around BuildCollection and written back afterwards so that the place selection
            // is kept.
            int selectedIndex = SelectedPlaceIndex;

            BuildCollection();

            SelectedPlaceIndex = selectedIndex;
        }

        private void OpenDiscord()
        {
            Global.OpenInWebBrowser($"UriDiscordSharingPlace{SelectedPlace.Type}");
        }

        private void OpenJson()
        {
            // Requires a selected place. The dialog receives that place's JSON path within the
            // save.
            string parameters = $"type=Save&path={SelectedPlace.JsonPath}";

            IDialogParameters dialogParameters = new DialogParameters(parameters);
            _dialogService.ShowDialog("JsonDialog", dialogParameters, null);
        }

        private bool CanOpenJson()
        {
            return Settings.ModeAdvanced;
        }

        private void DeleteTeleportEndpoint()
        {
            // Read before the entry is invalidated and removed. The flag picks which array's
            // indexes are renumbered afterwards.
            bool isBaseBuilding = SelectedTeleportEndpoint.IsBaseBuildingObject;

            /**
             * Get the index of the deleted teleport endpoint.
             */
            SelectedTeleportEndpoint.Invalidate(out int removedIndex);
            // Invalidate runs first, while the entry is still selected and still reports its
            // index.
            TeleportEndpoints.Remove(SelectedTeleportEndpoint);

            /**
             * Tranverse the teleport endpoint or base building object collection.
             * Decrement the index of any endpoint greater than the deleted index.
             */
            foreach (TeleportEndpoint endpoint in TeleportEndpoints.Where(t => t.IsBaseBuildingObject == isBaseBuilding))
            {
                // Only entries from the same array are renumbered, because endpoint and base
                // building indexes are counted separately. Example: deleting index 2 moves 3 to 2
                // and 4 to 3.
                endpoint.RebuildIndex(removedIndex);
            }

            // The places stand for the teleport endpoints by index, so they are taken anew.
            if (!isBaseBuilding)
            {
                BuildPlaceCollection();
            }

            /**
             * Select the first endpoint if there is one.
             */
            if (TeleportEndpoints.Any())
            {
                SelectedTeleportEndpoint = TeleportEndpoints[0];
            }
        }

        /// <summary>
        /// Moves the player to a system, and the freighter too when TravelWithFleet is set. The
        /// Nexus address is never changed here. Writes go straight to the save, and the string
        /// overload raises the notifications.
        /// </summary>
        private void TravelToSystem(int realityIndex, int voxelX, int voxelY, int voxelZ, int solarSystemIndex)
        {
            /**
             * Change the player's galactic address and wipe their planet index.
             */
            CurrentRealityIndex = realityIndex;

            CurrentVoxelX = voxelX;
            CurrentVoxelY = voxelY;
            CurrentVoxelZ = voxelZ;

            CurrentSolarSystemIndex = solarSystemIndex;
            // A moved player always lands at planet index 0.
            CurrentPlanetIndex = 0;

            /**
             * Change the freighter's galactic address and wipe their planet index, if applicable.
             */
            if (TravelWithFleet)
            {
                FreighterRealityIndex = realityIndex;

                FreighterVoxelX = voxelX;
                FreighterVoxelY = voxelY;
                FreighterVoxelZ = voxelZ;

                FreighterSolarSystemIndex = solarSystemIndex;
                // Written directly because this class has no freighter planet index property.
                JObject[Global.SaveContainerContext]["PlayerStateData"]["FreighterUniverseAddress"]["GalacticAddress"]["PlanetIndex"] = 0;

                // State 1 is forced unless the player is already aboard the fleet. An aboard-fleet
                // state therefore survives only when the fleet moves too, since the else branch
                // always overwrites it.
                if (LastKnownPlayerState != LastKnownPlayerStateEnum.AboardFleet)
                {
                    PlayerState = (int)LastKnownPlayerStateEnum.InShip;
                }
            }
            else
            {
                /**
                 * Change the player's ship's state.
                 */
                PlayerState = (int)LastKnownPlayerStateEnum.InShip;
            }
        }

        private void TravelToSystem(string source)
        {
            // An unknown source changes nothing, but every current-position notification below is
            // still raised.
            switch (source)
            {
                case "Custom":
                    // Custom takes the destination fields as they are.
                    TravelToSystem(DestinationRealityIndex, DestinationVoxelX, DestinationVoxelY, DestinationVoxelZ, DestinationSolarSystemIndex);
                    break;
                case "TeleportEndpoint":
                    // Requires a selected endpoint.
                    TravelToSystem(SelectedTeleportEndpoint.RealityIndex, SelectedTeleportEndpoint.VoxelX, SelectedTeleportEndpoint.VoxelY, SelectedTeleportEndpoint.VoxelZ, SelectedTeleportEndpoint.SolarSystemIndex);

                    /**
                     * Change the player's position to match that of the teleport endpoint.
                     */
                    JObject[Global.SaveContainerContext]["SpawnStateData"]["PlayerPositionInSystem"] = SelectedTeleportEndpoint.Position;
                    // Position and facing are copied after the move. The Add calls below extend
                    // these arrays in the save, so they must follow the assignments.
                    JObject[Global.SaveContainerContext]["SpawnStateData"]["PlayerTransformAt"] = SelectedTeleportEndpoint.FacingAt;

                    /**
                     * Add a fourth entry to the arrays.
                     */
                    ((JArray)JObject[Global.SaveContainerContext]["SpawnStateData"]["PlayerPositionInSystem"]).Add(1.0D);
                    ((JArray)JObject[Global.SaveContainerContext]["SpawnStateData"]["PlayerTransformAt"]).Add(1.0D);
                    break;
            }

            OnSetSaveProperty(source);

            /**
             * Notify player dat with UI.
             */
            RaisePropertyChanged(nameof(CurrentRealityIndex));
            // Current properties read the save live and raise nothing on write. Each one is raised
            // by name here, including every glyph and the freighter and Nexus checks.
            RaisePropertyChanged(nameof(CurrentVoxelX));
            RaisePropertyChanged(nameof(CurrentVoxelY));
            RaisePropertyChanged(nameof(CurrentVoxelZ));
            RaisePropertyChanged(nameof(CurrentSolarSystemIndex));
            RaisePropertyChanged(nameof(CurrentPlanetIndex));
            RaisePropertyChanged(nameof(CurrentUniverseAddress));
            RaisePropertyChanged(nameof(CurrentGalacticAddress));
            RaisePropertyChanged(nameof(CurrentPortalCode));
            RaisePropertyChanged(nameof(CurrentSignalBooster));

            RaisePropertyChanged(nameof(CurrentPortalGlyph00));
            RaisePropertyChanged(nameof(CurrentPortalGlyph01));
            RaisePropertyChanged(nameof(CurrentPortalGlyph02));
            RaisePropertyChanged(nameof(CurrentPortalGlyph03));
            RaisePropertyChanged(nameof(CurrentPortalGlyph04));
            RaisePropertyChanged(nameof(CurrentPortalGlyph05));
            RaisePropertyChanged(nameof(CurrentPortalGlyph06));
            RaisePropertyChanged(nameof(CurrentPortalGlyph07));
            RaisePropertyChanged(nameof(CurrentPortalGlyph08));
            RaisePropertyChanged(nameof(CurrentPortalGlyph09));
            RaisePropertyChanged(nameof(CurrentPortalGlyph10));
            RaisePropertyChanged(nameof(CurrentPortalGlyph11));

            RaisePropertyChanged(nameof(CurrentDistanceToCenter));
            RaisePropertyChanged(nameof(CurrentJumpsToCenter));

            RaisePropertyChanged(nameof(IsFreighterInCurrentSystem));
            RaisePropertyChanged(nameof(IsNexusInCurrentSystem));

            // The player's state and the freighter may have changed too, and with them the system checks.
            RaisePropertyChanged(nameof(PlayerState));
            RaisePropertyChanged(nameof(IsPlayerAboardFleet));
            RaisePropertyChanged(nameof(FreighterRealityIndex));
            RaisePropertyChanged(nameof(FreighterVoxelX));
            RaisePropertyChanged(nameof(FreighterVoxelY));
            RaisePropertyChanged(nameof(FreighterVoxelZ));
            RaisePropertyChanged(nameof(FreighterSolarSystemIndex));
            RaisePropertyChanged(nameof(IsPlayerInDestinationSystem));
            RaisePropertyChanged(nameof(IsPlayerInSelectedSystem));
            RaisePropertyChanged(nameof(IsFreighterInDestinationSystem));
            RaisePropertyChanged(nameof(IsFreighterInSelectedSystem));
        }

        private void TriggerSpaceBattle()
        {
            // Both counters are zeroed so that either condition is due. The setters write the save
            // but raise nothing, hence the explicit notifications.
            TimeToNextSpaceBattle = TimeSpan.FromSeconds(0);
            WarpsToNextSpaceBattle = 0;
            RaisePropertyChanged(nameof(TimeToNextSpaceBattle));
            RaisePropertyChanged(nameof(WarpsToNextSpaceBattle));
        }

        /// <summary>
        /// Appends one glyph through the DestinationPortalCode setter. Upper-casing, validation and
        /// conversion to the other formats run on every press.
        /// </summary>
        private void AddGlyphToDestinationPortalCode(string value)
        {
            if (DestinationPortalCode == null)
            {
                DestinationPortalCode = value;
            }
            else if (DestinationPortalCode.Length < 12)
            {
                // Presses beyond 12 characters are ignored.
                DestinationPortalCode += value;
            }

            // Raised even when the setter saw no change, so the view always refreshes after a
            // press.
            RaisePropertyChanged(nameof(DestinationPortalCode));
        }
        #endregion

        #region Settings Event
        /// <summary>
        /// Handles settings changed event.
        /// </summary>
        /// <param name="propertyName">Setting property name.</param>
        private void OnSettingsChangedEvent(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Settings.ModeAdvanced):
                    // Advanced mode controls whether the JSON command can run.
                    OpenJsonCommand.RaiseCanExecuteChanged();
                    break;
            }
        }
        #endregion

        #region Internationalization
        /// <summary>
        /// Sets any stored internationalization property to its translation.
        /// </summary>
        public override void SetInternationalizationProperties()
        {
            /**
             * Galaxy selections.
             */
            IEnumerable<(int, Models.Database.Galaxy)> _i18nGalaxies = Global.GetDatabase().Galaxies.Index();
            // The first call appends. Later calls replace items by position, so each list keeps
            // its identity and length for existing bindings. Order must follow the source
            // enumeration, because bound selections use these positions as indexes.
            if (Galaxies.Any())
            {
                foreach ((int i, Models.Database.Galaxy galaxy) in _i18nGalaxies)
                {
                    // The color follows the galaxy type. Any type other than the three listed is
                    // shown in black.
                    Galaxies[i] = new GalaxyComboBoxMapper()
                    {
                        DisplayColor = galaxy.Type switch
                        {
                            "Empty" => System.Drawing.Color.Blue.Name,
                            "Harsh" => System.Drawing.Color.Red.Name,
                            "Lush" => System.Drawing.Color.MediumSeaGreen.Name,
                            _ => System.Drawing.Color.Black.Name
                        },

                        DisplayName = StaticI18N.GetTranslation(galaxy.Name)
                    };
                }
            }
            else
            {
                foreach ((_, Models.Database.Galaxy galaxy) in _i18nGalaxies)
                {
                    Galaxies.Add(new GalaxyComboBoxMapper()
                    {
                        DisplayColor = galaxy.Type switch
                        {
                            "Empty" => System.Drawing.Color.Blue.Name,
                            "Harsh" => System.Drawing.Color.Red.Name,
                            "Lush" => System.Drawing.Color.MediumSeaGreen.Name,
                            _ => System.Drawing.Color.Black.Name
                        },

                        DisplayName = StaticI18N.GetTranslation(galaxy.Name)
                    });
                }
            }

            /**
             * Galaxy types.
             */
            IEnumerable<(int, string)> _i18nGalaxyTypes = Enum.GetNames<Enums.GalaxyTypeEnum>().Index();
            if (GalaxyTypes.Any())
            {
                foreach ((int i, string type) in _i18nGalaxyTypes)
                {
                    GalaxyTypes[i] = StaticI18N.GetTranslation(type);
                }
            }
            else
            {
                foreach ((_, string type) in _i18nGalaxyTypes)
                {
                    GalaxyTypes.Add(StaticI18N.GetTranslation(type));
                }
            }

            /**
             * Player states.
             */
            IEnumerable<(int, string)> _i18nPlayerState = Enum.GetNames<Enums.LastKnownPlayerStateEnum>().Index();
            // PlayerState uses the enum's numeric value as a position here. That lines up only
            // while the enum values run 0, 1, 2… in declaration order, since GetNames lists names
            // by value.
            if (PlayerStates.Any())
            {
                foreach ((int i, string type) in _i18nPlayerState)
                {
                    PlayerStates[i] = StaticI18N.GetTranslation(type);
                }
            }
            else
            {
                foreach ((_, string type) in _i18nPlayerState)
                {
                    PlayerStates.Add(StaticI18N.GetTranslation(type));
                }
            }

            /**
             * Teleporter types.
             */
            IEnumerable<(int, string)> _i18nTeleportEndpointTypes = Enum.GetNames<Enums.TeleporterTypeEnum>().Index();
            if (TeleportEndpointTypes.Any())
            {
                foreach ((int i, string type) in _i18nTeleportEndpointTypes)
                {
                    TeleportEndpointTypes[i] = StaticI18N.GetTranslation(type);
                }
            }
            else
            {
                foreach ((_, string type) in _i18nTeleportEndpointTypes)
                {
                    TeleportEndpointTypes.Add(StaticI18N.GetTranslation(type));
                }
            }

            /**
             * Place types.
             */
            IEnumerable<(int, string)> _i18nPlaceTypes = Enum.GetNames<libNOM.collect.Enums.PlaceTypeEnum>().Index();
            // PlaceType indexes into this list with the numerated place type, so the order must
            // match the enum.
            if (PlaceTypes.Any())
            {
                foreach ((int i, string type) in _i18nPlaceTypes)
                {
                    PlaceTypes[i] = StaticI18N.GetTranslation(type);
                }
            }
            else
            {
                foreach ((_, string type) in _i18nPlaceTypes)
                {
                    PlaceTypes.Add(StaticI18N.GetTranslation(type));
                }
            }
        }
        #endregion

        #region Helper Methods
        private static ImageSource GetPortalGlyph(char hex)
        {
            // The hex character is part of the resource name. It must be 0–9 or upper-case A–F for
            // a glyph to be found.
            return Global.GetResourceImage($"TEXTURES.UI.FRONTEND.ICONS.UPDATE3.PORTALSYMBOL.{hex}.DDS");
        }

        private static ImageSource GetPortalGlyph(string portalCode, int index)
        {
            // Returns null for a missing code or an index past its end.
            if (portalCode == null || index >= portalCode.Length)
            {
                return null;
            }

            return GetPortalGlyph(portalCode[index]);
        }

        /// <summary>
        /// Gets the distance of a voxel position to the center of the galaxy (light-years).
        /// </summary>
        public static double GetDistanceToCenter(int x, int y, int z)
        {
            // Euclidean length of the voxel offset, scaled by 400. Example: voxel (3, 4, 0) is 5
            // voxels out, which gives 2000.
            return Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2) + Math.Pow(z, 2)) * 100 * 4;
        }

        /// <summary>
        /// Gets the number of jumps from a voxel position to the center of the galaxy.
        /// </summary>
        public static int GetJumpsToCenter(int x, int y, int z, double distancePerJump)
        {
            return GetJumpsToCenter(GetDistanceToCenter(x, y, z), distancePerJump);
        }

        /// <summary>
        /// Gets the number of jumps needed to cover a distance to the center of the galaxy.
        /// </summary>
        public static int GetJumpsToCenter(double distanceToCenter, double distancePerJump)
        {
            // Rounded up, because a partial jump still counts as a jump. Example: 2000 / 137.5 =
            // 14.55, which gives 15. Expects a positive distancePerJump.
            return (int)Math.Ceiling(distanceToCenter / distancePerJump);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Needed because the destination setters write sibling backing fields directly. This
        /// raises every derived destination property once per change.
        /// </summary>
        private void RaiseDestinationPropertyChanged()
        {
            RaisePropertyChanged(nameof(DestinationRealityIndex));
            RaisePropertyChanged(nameof(DestinationVoxelX));
            RaisePropertyChanged(nameof(DestinationVoxelY));
            RaisePropertyChanged(nameof(DestinationVoxelZ));
            RaisePropertyChanged(nameof(DestinationSolarSystemIndex));
            RaisePropertyChanged(nameof(DestinationUniverseAddress));
            RaisePropertyChanged(nameof(DestinationGalacticAddress));
            RaisePropertyChanged(nameof(DestinationPortalCode));
            RaisePropertyChanged(nameof(DestinationSignalBooster));

            RaisePropertyChanged(nameof(DestinationPortalGlyph00));
            RaisePropertyChanged(nameof(DestinationPortalGlyph01));
            RaisePropertyChanged(nameof(DestinationPortalGlyph02));
            RaisePropertyChanged(nameof(DestinationPortalGlyph03));
            RaisePropertyChanged(nameof(DestinationPortalGlyph04));
            RaisePropertyChanged(nameof(DestinationPortalGlyph05));
            RaisePropertyChanged(nameof(DestinationPortalGlyph06));
            RaisePropertyChanged(nameof(DestinationPortalGlyph07));
            RaisePropertyChanged(nameof(DestinationPortalGlyph08));
            RaisePropertyChanged(nameof(DestinationPortalGlyph09));
            RaisePropertyChanged(nameof(DestinationPortalGlyph10));
            RaisePropertyChanged(nameof(DestinationPortalGlyph11));

            RaisePropertyChanged(nameof(DestinationDistanceToCenter));
            RaisePropertyChanged(nameof(DestinationJumpsToCenter));

            RaisePropertyChanged(nameof(IsUniverseAddressDestinationValid));
            RaisePropertyChanged(nameof(IsGalacticAddressDestinationValid));
            RaisePropertyChanged(nameof(IsVoxelDestinationValid));
            RaisePropertyChanged(nameof(IsSignalBoosterDestinationValid));
            RaisePropertyChanged(nameof(IsPortalCodeDestinationValid));

            RaisePropertyChanged(nameof(IsPlayerInDestinationSystem));
            RaisePropertyChanged(nameof(IsFreighterInDestinationSystem));
            RaisePropertyChanged(nameof(IsNexusInDestinationSystem));
        }
        #endregion
    }
}
