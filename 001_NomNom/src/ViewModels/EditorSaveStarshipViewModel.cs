/*
 * Drives the starship page of the save editor. BuildCollection reads the ship entries from the
 * live save JSON into StarshipCollection as wrappers, keeping only active ones, and selects the
 * primary ship. Changing the selected ship, its class or its type re-raises the stat bounds: these
 * are looked up from the game database each time they are read, using the ship type and class as
 * keys. Commands add a cropped preview image, export the ship, or open the collection, customizer
 * and JSON dialogs; the collection dialog rebuilds the list when it closes. A settings event
 * refreshes what depends on advanced and restriction mode.
 */
using libNOM.collect;
using libNOM.collect.Enums;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Models;
using NomNom.Models.Database;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NomNom.ViewModels
{
    public class EditorSaveStarshipViewModel : ModelsBase
    {
        #region FIELDS
        /// <summary>
        /// Stat ids used as the innermost key of a ship's base-stat table in GetBaseStatsLimits.
        /// </summary>
        private const string BASE_STAT_DAMAGE = "SHIP_DAMAGE";
        private const string BASE_STAT_HYPERDRIVE = "SHIP_HYPERDRIVE";
        private const string BASE_STAT_SHIELD = "SHIP_SHIELD";
        private const string BASE_STAT_AGILE = "SHIP_AGILE";

        /// <summary>
        /// Translation keys passed to StaticI18N to build the delete confirmation box.
        /// </summary>
        private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_STARSHIP_CONFIRM_CAPTION";
        private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_STARSHIP_CONFIRM_MESSAGE";

        private DelegateCommand? _commandAddImage;
        private DelegateCommand? _commandDeleteStarship;
        private DelegateCommand? _commandExportCollection;
        private DelegateCommand<string>? _commandGenerateSeed;
        private DelegateCommand? _commandOpenCollection;
        private DelegateCommand? _commandOpenCustomizer;
        private DelegateCommand? _commandOpenDiscord;
        private DelegateCommand? _commandOpenJson;
        private DelegateCommand? _commandSetAsPrimary;
        private readonly IDialogService? _dialogService;
        private StarshipWrapper? _selectedStarship;
        private int _selectedStarshipIndex;
        private static readonly ShipClassEnum[] NO_MANEUVERABILITY =
        [
            ShipClassEnum.Freighter,
            ShipClassEnum.FighterClassicGold,
            ShipClassEnum.FighterSpecialSwitch,
            ShipClassEnum.Unknown
        ];
        #endregion

        #region PROPERTIES
        public long BASE_STAT_DAMAGE_MAX { get; } = 671088479;
        /// <summary>
        /// Values pass straight through to the selected wrapper; reads give 0 when nothing is
        /// selected, so sliders stay at a defined value.
        /// </summary>
        public double BaseStatDamage
        {
            get => SelectedStarship?.BaseStatDamage ?? 0;
            set => SelectedStarship.BaseStatDamage = value;
        }
        public double BaseStatShield
        {
            get => SelectedStarship?.BaseStatShield ?? 0;
            set => SelectedStarship.BaseStatShield = value;
        }
        public double BaseStatHyperdrive
        {
            get => SelectedStarship?.BaseStatHyperdrive ?? 0;
            set => SelectedStarship.BaseStatHyperdrive = value;
        }
        public double BaseStatAgile
        {
            get => SelectedStarship?.BaseStatAgile ?? 0;
            set => SelectedStarship.BaseStatAgile = value;
        }
        public double Maneuverability { get; set; }
        /// <summary>
        /// Every read repeats the database lookup rather than caching, so a bound slider gets new
        /// bounds from the current Type and Class as soon as the name is raised.
        /// </summary>
        public double BaseStatDamageMax => GetBaseStatsLimits(BASE_STAT_DAMAGE).MaxValue;
        public double BaseStatDamageMin => GetBaseStatsLimits(BASE_STAT_DAMAGE).MinValue;
        public double BaseStatHyperdriveMax => GetBaseStatsLimits(BASE_STAT_HYPERDRIVE).MaxValue;
        public double BaseStatHyperdriveMin => GetBaseStatsLimits(BASE_STAT_HYPERDRIVE).MinValue;
        public double BaseStatShieldMax => GetBaseStatsLimits(BASE_STAT_SHIELD).MaxValue;
        public double BaseStatShieldMin => GetBaseStatsLimits(BASE_STAT_SHIELD).MinValue;
        public double BaseStatAgileMax => GetBaseStatsLimits(BASE_STAT_AGILE).MaxValue;
        public double BaseStatAgileMin => GetBaseStatsLimits(BASE_STAT_AGILE).MinValue;
        /// <summary>
        /// Guards DeleteStarship, which leaves at least one ship in the list.
        /// </summary>
        public bool HasMultipleInCollection => StarshipCollection.Count > 1;
        public ObservableCollection<StarshipWrapper> StarshipCollection { get; } = [];
        public string? SelectedExportType { get; set; }
        /// <summary>
        /// One selection change moves every dependent binding: index, class, type, colour
        /// visibility and all four stats with their bounds.
        /// </summary>
        public StarshipWrapper? SelectedStarship
        {
            get => _selectedStarship;
            set
            {
                SetProperty(ref _selectedStarship, value);
                // The index field is written directly and then raised by name; IndexOf gives -1
                // for null or for a wrapper not in the list.
                _selectedStarshipIndex = StarshipCollection.IndexOf(value!);
                RaisePropertyChanged("SelectedStarshipIndex");
                RaisePropertyChanged("SelectedClassIndex");
                RaisePropertyChanged("SelectedTypeIndex");
                RaisePropertyChanged("ShowLegacyColor");
                RaisePropertyChanged("BaseStatDamageMax");
                RaisePropertyChanged("BaseStatDamage");
                RaisePropertyChanged("BaseStatDamageMin");
                RaisePropertyChanged("BaseStatHyperdriveMax");
                RaisePropertyChanged("BaseStatHyperdrive");
                RaisePropertyChanged("BaseStatHyperdriveMin");
                RaisePropertyChanged("BaseStatShieldMax");
                RaisePropertyChanged("BaseStatShield");
                RaisePropertyChanged("BaseStatShieldMin");
                RaisePropertyChanged("BaseStatAgileMax");
                RaisePropertyChanged("BaseStatAgile");
                RaisePropertyChanged("BaseStatAgileMin");
                SetManeuverability();
            }
        }
        public int SelectedStarshipIndex
        {
            get => _selectedStarshipIndex;
            set => SetProperty(ref _selectedStarshipIndex, value);
        }
        public int SelectedClassIndex
        {
            // The class is stored as a plain int that indexes the Classes list; -1 means no
            // selection.
            get => SelectedStarship?.Class ?? -1;
            set
            {
                // Class feeds the base-stat lookup, so the damage, hyperdrive, shield and agile
                // limits are re-raised.
                SelectedStarship!.Class = value;
                RaisePropertyChanged("SelectedClassIndex");
                RaisePropertyChanged("BaseStatDamageMax");
                RaisePropertyChanged("BaseStatDamageMin");
                RaisePropertyChanged("BaseStatHyperdriveMax");
                RaisePropertyChanged("BaseStatHyperdriveMin");
                RaisePropertyChanged("BaseStatShieldMax");
                RaisePropertyChanged("BaseStatShieldMin");
                RaisePropertyChanged("BaseStatAgileMax");
                RaisePropertyChanged("BaseStatAgileMin");
                SetManeuverability();
            }
        }
        public bool ShowLegacyColor
        {
            get
            {
                // A missing selection counts as not alien, so the legacy colour is shown by
                // default.
                var isNotAlien = SelectedStarship?.IsAlien != true;
                // Restriction mode above None also shows it for alien ships, e.g. alien with None
                // hides it, alien with any stricter mode shows it.
                var isRestrictedAlien = SelectedStarship?.IsAlien == true && Settings.ModeRestriction.CompareTo(RestrictionModeEnum.None) > 0;
                return isNotAlien || isRestrictedAlien;
            }
        }
        public int SelectedTypeIndex
        {
            // Type is offset by one against the list index, matching Types, which skips the first
            // enum name: Type 1 shows as entry 0, and Type 0 shows as -1 (no entry).
            get => SelectedStarship != null ? SelectedStarship.Type - 1 : -1;
            set
            {
                SelectedStarship!.Type = value + 1;
                RaisePropertyChanged("SelectedTypeIndex");
                RaisePropertyChanged("TypeResource");
                RaisePropertyChanged("BaseStatDamageMax");
                RaisePropertyChanged("BaseStatDamageMin");
                RaisePropertyChanged("BaseStatHyperdriveMax");
                RaisePropertyChanged("BaseStatHyperdriveMin");
                RaisePropertyChanged("BaseStatShieldMax");
                RaisePropertyChanged("BaseStatShieldMin");
                RaisePropertyChanged("BaseStatAgileMax");
                RaisePropertyChanged("BaseStatAgileMin");
                RaisePropertyChanged("ShowLegacyColor");
                SetManeuverability();
            }
        }
        public string TypeResource
        {
            // Raw type string of the wrapper; the derived index and the stat bounds read the same
            // wrapper, so all of them are re-raised on a set.
            get => SelectedStarship!.TypeRaw;
            set
            {
                SelectedStarship!.TypeRaw = value;
                RaisePropertyChanged("TypeResource");
                RaisePropertyChanged("SelectedTypeIndex");
                RaisePropertyChanged("BaseStatDamageMax");
                RaisePropertyChanged("BaseStatDamageMin");
                RaisePropertyChanged("BaseStatHyperdriveMax");
                RaisePropertyChanged("BaseStatHyperdriveMin");
                RaisePropertyChanged("BaseStatShieldMax");
                RaisePropertyChanged("BaseStatShieldMin");
                RaisePropertyChanged("BaseStatAgileMax");
                RaisePropertyChanged("BaseStatAgileMin");
                RaisePropertyChanged("ShowLegacyColor");
                SetManeuverability();
            }
        }
        public ObservableCollection<string> ExportTypes { get; } = [];
        public List<string> Classes { get; } = [];
        public List<string> Types { get; } = [];
        /// <summary>
        /// Commands are created lazily on first read and then reused, so bindings and
        /// RaiseCanExecuteChanged act on the same instance.
        /// </summary>
        public DelegateCommand DeleteStarshipCommand
        {
            get => _commandDeleteStarship ?? (_commandDeleteStarship = new DelegateCommand(DeleteStarship));
        }
        public DelegateCommand<string> GenerateSeedCommand
        {
            get => _commandGenerateSeed ?? (_commandGenerateSeed = new DelegateCommand<string>(GenerateSeed));
        }
        public DelegateCommand SetAsPrimaryCommand
        {
            get => _commandSetAsPrimary ?? (_commandSetAsPrimary = new DelegateCommand(SetPrimaryStarship));
        }
        public DelegateCommand CommandAddImage
        {
            get => _commandAddImage ?? (_commandAddImage = new DelegateCommand(AddImage));
        }
        public DelegateCommand CommandExportCollection
        {
            get => _commandExportCollection ?? (_commandExportCollection = new DelegateCommand(ExportCollection));
        }
        public DelegateCommand CommandOpenCollection
        {
            get => _commandOpenCollection ?? (_commandOpenCollection = new DelegateCommand(OpenCollection));
        }
        public DelegateCommand CommandOpenCustomizer
        {
            get => _commandOpenCustomizer ?? (_commandOpenCustomizer = new DelegateCommand(OpenCustomizer));
        }
        public DelegateCommand CommandOpenDiscord
        {
            get => _commandOpenDiscord ?? (_commandOpenDiscord = new DelegateCommand(OpenDiscord));
        }
        public DelegateCommand OpenJsonCommand
        {
            // Enabled only in advanced mode; OnSettingsChangedEvent re-evaluates this when that
            // setting flips.
            get => _commandOpenJson ?? (_commandOpenJson = new DelegateCommand(OpenJson, CanOpenJson));
        }
        /// <summary>
        /// Fetched from the global save container on each access, so all reads and writes below act
        /// on the currently loaded save document.
        /// </summary>
        private static JObject JObject => Global.SaveContainer!.GetJsonObject();
        public bool ShowManeuverability => Global.SaveContainer!.IsVersion404WaypointWithAgileStat;
        public bool ShowRaw => Settings.ModeAdvanced;
        public bool UsesThirdPersonShip
        {
            // Read from CommonStateData directly, without the context prefix that BuildCollection
            // uses for the ship list.
            get => JObject.SelectToken("CommonStateData.UsesThirdPersonShipCam")!.Value<bool>();
            set
            {
                // The flag is written into the JSON inline, and the written value and property
                // name are handed to OnSetSaveProperty.
                OnSetSaveProperty(JObject["CommonStateData"]!["UsesThirdPersonShipCam"] = value, "UsesThirdPersonShip");
                RaisePropertyChanged("UsesThirdPersonShip");
            }
        }
        #endregion

        #region CTOR
        public EditorSaveStarshipViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
            // The list and selection must exist before the export types and translated lists are
            // filled.
            this.BuildCollection();

            foreach (FormatEnum value in libNOM.collect.StarshipCollection.SUPPORTED_FORMATS)
                ExportTypes.Add(value.ToString());
            // Defaults to the last supported format.
            SelectedExportType = ExportTypes.Last();

            // Handled on the UI thread; passing false keeps only a weak reference, so the
            // subscription does not keep this view model alive.
            Global.EventAggregator!.GetEvent<SettingsChangedEvent>()
                                  .Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread, false);

            this.SetInternationalizationProperties();
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Looks up the table by the ship type's enum name, then the class's enum name, then the
        /// stat id. Any missing key, and any Type below 1, falls back to a 0..0 range, so the UI
        /// never throws on unknown data.
        /// </summary>
        private BaseStat GetBaseStatsLimits(string id)
        {
            try
            {
                // With no selection the lifted comparison is null, which counts as false.
                if (SelectedStarship?.Type - 1 >= 0)
                {
                    Dictionary<string, Dictionary<string, BaseStat>> baseStats = Global.GetDatabase()!.Globals.Ships[SelectedStarship.Type.DenumerateTo<ShipClassEnum>().ToString()].BaseStats;
                    return baseStats[SelectedStarship.Class.DenumerateTo<InventoryClassEnum>().ToString()][id];
                }
            }
            catch (KeyNotFoundException) { }
            return new() { Id = id, MaxValue = 0, MinValue = 0 };
        }
        private void SetManeuverability()
        {
        }
        private void BuildCollection()
        {
            this.StarshipCollection.Clear();
            // Ship entries are read under the active context; the index is the position in the
            // ShipOwnership array, and the wrapper keeps it even when inactive entries are
            // skipped.
            foreach ((int index, JToken token) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[*]").Index())
            {
                var starship = new StarshipWrapper(index);
                // Inactive entries are skipped, so list positions can differ from save array
                // positions.
                if (starship.IsActive) this.StarshipCollection.Add(starship);
            }
            // Falls back to the first active ship; with no active ship at all, First throws.
            this.SelectedStarship = this.StarshipCollection.FirstOrDefault(s => s.IsPrimary) ?? this.StarshipCollection.First();
        }
        private void AddImage()
        {
            string initialDirectory;
            // On Steam the picker opens in the Steam userdata folder under Program Files (x86),
            // otherwise in the user's Pictures folder.
            if (Global.Platform!.PlatformEnum == libNOM.io.Enums.PlatformEnum.Steam)
                initialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata");
            else
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            VistaOpenFileDialog dlg = new() { InitialDirectory = initialDirectory };
            if (dlg.ShowDialog() == true)
            {
                var image = Global.GetExternalImage(dlg.FileName);
                // Takes a centred square: for 1920x1080, x = 420, y = 0 and size = 1080; for a
                // portrait image the offset moves to y instead.
                var x = Math.Max(0, (image!.PixelWidth - image.PixelHeight) / 2);
                var y = Math.Max(0, (image.PixelHeight - image.PixelWidth) / 2);
                var size = Math.Min(image.PixelWidth, image.PixelHeight);
                CroppedBitmap cropped = new(image, new Int32Rect(x, y, size, size));
                this.SelectedStarship!.CollectionData.Preview = cropped.ToByteArray();
                // The preview lives inside the wrapper, so the whole selection is re-raised to
                // refresh the bound image.
                RaisePropertyChanged("SelectedStarship");
            }
        }
        private void DeleteStarship()
        {
            // With a single ship the command does nothing, not even a prompt.
            if (this.HasMultipleInCollection)
            {
                string caption = StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_CAPTION);
                if (MessageBox.Show(StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_MESSAGE), caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) is MessageBoxResult.OK)
                {
                    // The position is captured before the selection moves, because it is needed
                    // afterwards for RemoveAt.
                    var index = this.SelectedStarshipIndex;
                    var starship = this.SelectedStarship!;
                    // The wrapper is invalidated before the selection moves away from it.
                    starship.Invalidate();
                    // The first other ship is selected; a deleted primary ship hands the primary
                    // role to it.
                    this.SelectedStarship = this.StarshipCollection.First(s => s != starship);
                    if (starship.IsPrimary) this.SetPrimaryStarship();
                    this.StarshipCollection.RemoveAt(index);
                }
                // Raised whether the user confirmed or cancelled.
                RaisePropertyChanged("HasMultipleInCollection");
            }
        }
        private void ExportCollection()
        {
            // Export type strings came from FormatEnum.ToString in the constructor, so parsing by
            // name gives back the same value.
            FormatEnum format = (FormatEnum)Enum.Parse(typeof(FormatEnum), this.SelectedExportType!);
            // Exports into the starship collection folder; the selection is re-raised because the
            // wrapper state shown in the view can change.
            this.SelectedStarship!.Export(JObject, format, Global.PATH_COLLECTION_STARSHIP!);
            RaisePropertyChanged("SelectedStarship");
        }
        private void GenerateSeed(string? variant)
        {
            // The "Name" variant also copies the new hex seed into the ship name; any other
            // parameter changes only the seed.
            SelectedStarship!.Seed = Global.GetHexSeed();
            if (variant == "Name") SelectedStarship.Name = SelectedStarship.Seed;
        }
        private void OpenCollection()
        {
            // Passes the wrapper's save array index, not its list position, because the two differ
            // when inactive ships are skipped.
            string parameters = $"type=Starship&index={this.SelectedStarship!.Index}";
            this._dialogService!.ShowDialog("CollectionDialog", new DialogParameters(parameters), null!);
            // The dialog is modal, so this runs after it closes. The list is rebuilt from the save
            // and the previous list position is written back, so the bound list returns to the
            // same row rather than the primary ship.
            var starshipIndex = this.SelectedStarshipIndex;
            this.BuildCollection();
            this.SelectedStarshipIndex = starshipIndex;
        }
        private void OpenCustomizer()
        {
            // The customizer receives the ship type's enum name and the current seed.
            var type = SelectedStarship!.Type.DenumerateTo<ShipClassEnum>();
            string parameters = $"type={type}&seed={SelectedStarship.Seed}";
            this._dialogService!.ShowDialog("CustomizerDialog", new DialogParameters(parameters), null!);
        }
        private void OpenDiscord()
        {
            var type = SelectedStarship!.Type.DenumerateTo<ShipClassEnum>();
            // The ship type's enum name is appended to a key passed to OpenInWebBrowser, giving
            // one key per ship type.
            Global.OpenInWebBrowser($"UriDiscordSharingShip{type}");
        }
        private void OpenJson()
        {
            // Opens the JSON dialog at the path of the selected ship's collection data.
            string parameters = "type=Save&path=" + SelectedStarship!.CollectionData.JsonPath;
            this._dialogService!.ShowDialog("JsonDialog", new DialogParameters(parameters), null!);
        }
        private bool CanOpenJson()
        {
            return Settings.ModeAdvanced;
        }
        private void SetPrimaryStarship()
        {
            // Does nothing without a selection; DeleteStarship calls it after moving the
            // selection, so the newly selected ship becomes primary.
            this.SelectedStarship?.SetAsPrimary();
        }
        private void OnSettingsChangedEvent(string propertyName)
        {
            // Only advanced and restriction mode affect this page; other setting names are
            // ignored.
            switch (propertyName)
            {
                case "ModeAdvanced":
                    OpenJsonCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged("ShowRaw");
                    break;

                case "ModeRestriction":
                    RaisePropertyChanged("ShowLegacyColor");
                    RaisePropertyChanged("SelectedStarship");
                    RaisePropertyChanged("IsClassUnlocked");
                    break;
            }
        }
        public override void SetInternationalizationProperties()
        {
            // The first call fills the lists; later calls overwrite entries in place, so the bound
            // lists keep their identity and count when the language changes.
            var inventory = Enum.GetNames<InventoryClassEnum>().Index();
            if (this.Classes.Any())
            {
                foreach ((var index, var name) in inventory)
                    Classes[index] = StaticI18N.GetTranslation($"CLASS_{name}");
            }
            else
            {
                foreach ((var index, var name) in inventory)
                    Classes.Add(StaticI18N.GetTranslation($"CLASS_{name}"));
            }
            // The first and last ship enum names are dropped, e.g. six names give four entries;
            // this is why SelectedTypeIndex offsets Type by one.
            var ships = Enum.GetNames<ShipClassEnum>()[1..^1].Index();
            if (this.Types.Any())
            {
                foreach ((var index, var name) in ships)
                    Types[index] = StaticI18N.GetTranslation($"SHIP_{name}");
            }
            else
            {
                foreach ((var index, var name) in ships)
                    Types.Add(StaticI18N.GetTranslation($"SHIP_{name}"));
            }
        }
        #endregion
    }
}
