/*
 * Edits the current freighter through a FreighterWrapper and feeds a WPF view with its class, size
 * type, race, seeds, base-stat limits and collection preview. For type and race, an index property
 * and a raw-string property set the same wrapper value, so each setter raises the other; the class
 * and type setters also raise the four limit properties. Commands are created lazily and run seed
 * generation, image cropping, collection export and import, and the customizer, link and JSON
 * dialogs. A settings event keeps the JSON command and the raw fields in step with advanced mode.
 * SetInternationalizationProperties fills or relabels the class, race and type lists.
 */
using libNOM.collect;
using libNOM.collect.Enums;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Models;
using NomNom.Models.Database;
using NomNom.Views;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace NomNom.ViewModels
{
    public class EditorSaveFreighterViewModel : ModelsBase
    {
        private const string BASE_STAT_HYPERDRIVE = "FREI_HYPERDRIVE";
        private const string BASE_STAT_FLEET = "FREI_FLEET";
        /// <summary>
        /// Limits are looked up in the database on every read using Freighter.Class, so the view
        /// only shows new values when a setter raises these names.
        /// </summary>
        public double BaseStatFleetMax => GetBaseStatsLimits(BASE_STAT_FLEET).MaxValue;
        public double BaseStatFleetMin => GetBaseStatsLimits(BASE_STAT_FLEET).MinValue;
        public long BASE_STAT_DAMAGE_MAX { get; } = 671088479;
        public double BaseStatHyperdriveMax => GetBaseStatsLimits(BASE_STAT_HYPERDRIVE).MaxValue;
        public double BaseStatHyperdriveMin => GetBaseStatsLimits(BASE_STAT_HYPERDRIVE).MinValue;
        public string SelectedExportType { get; set; }
        /// <summary>
        /// Changing the class changes which BaseStats entry GetBaseStatsLimits reads, so the fleet
        /// and hyperdrive limits are raised along with the index.
        /// </summary>
        public int SelectedClassIndex
        {
            get => Freighter?.Class ?? -1;
            set
            {
                Freighter.Class = value;
                RaisePropertyChanged(nameof(SelectedClassIndex));
                RaisePropertyChanged(nameof(BaseStatFleetMax));
                RaisePropertyChanged(nameof(BaseStatFleetMin));
                RaisePropertyChanged(nameof(BaseStatHyperdriveMax));
                RaisePropertyChanged(nameof(BaseStatHyperdriveMin));
            }
        }
        /// <summary>
        /// The index and TypeResource are two views of the wrapper's type, so each setter raises
        /// both names as well as the limits.
        /// </summary>
        public int SelectedTypeIndex
        {
            get => Freighter?.Type ?? -1;
            set
            {
                Freighter.Type = value;
                RaisePropertyChanged(nameof(SelectedTypeIndex));
                RaisePropertyChanged(nameof(TypeResource));
                RaisePropertyChanged(nameof(BaseStatFleetMax));
                RaisePropertyChanged(nameof(BaseStatFleetMin));
                RaisePropertyChanged(nameof(BaseStatHyperdriveMax));
                RaisePropertyChanged(nameof(BaseStatHyperdriveMin));
            }
        }
        public string TypeResource
        {
            get => Freighter.TypeRaw;
            set
            {
                Freighter.TypeRaw = value;
                RaisePropertyChanged(nameof(TypeResource));
                RaisePropertyChanged(nameof(SelectedTypeIndex));
                RaisePropertyChanged(nameof(BaseStatFleetMax));
                RaisePropertyChanged(nameof(BaseStatFleetMin));
                RaisePropertyChanged(nameof(BaseStatHyperdriveMax));
                RaisePropertyChanged(nameof(BaseStatHyperdriveMin));
            }
        }
        /// <summary>
        /// Race works like type: the index and RaceResource share one wrapper value and raise each
        /// other.
        /// </summary>
        public int SelectedRaceIndex
        {
            get => Freighter?.Race ?? -1;
            set
            {
                Freighter.Race = value;
                RaisePropertyChanged(nameof(SelectedRaceIndex));
                RaisePropertyChanged(nameof(RaceResource));
            }
        }
        public string RaceResource
        {
            get => Freighter.RaceRaw;
            set
            {
                Freighter.RaceRaw = value;
                RaisePropertyChanged(nameof(RaceResource));
                RaisePropertyChanged(nameof(SelectedRaceIndex));
            }
        }
        /// <summary>
        /// Each command is built on first read and cached in its field, so the bindings and the
        /// RaiseCanExecuteChanged call in OnSettingsChangedEvent act on the same instance.
        /// </summary>
        public DelegateCommand<string> GenerateSeedCommand => _commandGenerateSeed ??= new DelegateCommand<string>(GenerateSeed);
        public DelegateCommand SyncHomeSeedCommand => _commandSyncSeed ??= new DelegateCommand(SyncHomeSeedToFrigates);
        public DelegateCommand CommandAddImage => _commandAddImage ??= new DelegateCommand(AddImage);
        public DelegateCommand CommandExportCollection => _commandExportCollection ??= new DelegateCommand(ExportCollection);
        public DelegateCommand CommandOpenCollection => _commandOpenCollection ??= new DelegateCommand(OpenCollection);
        public DelegateCommand CommandOpenCustomizer => _commandOpenCustomizer ??= new DelegateCommand(OpenCustomizer);
        public DelegateCommand CommandOpenDiscord => _commandOpenDiscord ??= new DelegateCommand(OpenDiscord);
        public DelegateCommand OpenJsonCommand => _commandOpenJson ??= new DelegateCommand(OpenJson, CanOpenJson);
        /// <summary>
        /// Fetched anew on each use, so an export works on the save's current JSON.
        /// </summary>
        private static JObject JObject => Global.SaveContainer.GetJsonObject();

        public FreighterWrapper Freighter { get; set; }
        // False outside the Main context, where the wrapper gets no collection data.
        public bool HasCollectionData => Freighter.CollectionData is not null;
        public ObservableCollection<string> ExportTypes { get; } = [];
        public ObservableCollection<string> Classes { get; } = [];
        public ObservableCollection<string> Types { get; } = [];
        public ObservableCollection<string> Races { get; } = [];

        private Prism.Commands.DelegateCommand _commandAddImage;
        private Prism.Commands.DelegateCommand _commandExportCollection;
        private Prism.Commands.DelegateCommand<string> _commandGenerateSeed;
        private Prism.Commands.DelegateCommand _commandOpenCollection;
        private Prism.Commands.DelegateCommand _commandOpenCustomizer;
        private Prism.Commands.DelegateCommand _commandOpenDiscord;
        private Prism.Commands.DelegateCommand _commandOpenJson;
        private Prism.Commands.DelegateCommand _commandSyncSeed;
        private readonly IDialogService _dialogService;

        public bool ShowFleetStat => Global.SaveContainer.IsVersion370Emergence;
        public bool ShowRaw => Settings.ModeAdvanced;

        public EditorSaveFreighterViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;

            Freighter = new();
            RaisePropertyChanged(nameof(Freighter));

            foreach (var format in FreighterCollection.SUPPORTED_FORMATS)
            {
                ExportTypes.Add(format.ToString());
            }
            // The default export type is the last format in the supported list.
            SelectedExportType = ExportTypes.Last();

            // Subscribing with ThreadOption.UIThread runs the handler on the UI thread, where it
            // can touch the command and the bindings.
            Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread);
            SetInternationalizationProperties();
        }

        /// <summary>
        /// Maps Class through InventoryClassEnum to a name, then indexes the freighter's BaseStats
        /// by that name and then by the stat id, such as FREI_FLEET, to get one BaseStat with its
        /// MinValue and MaxValue.
        /// </summary>
        private BaseStat GetBaseStatsLimits(string id) => Global.GetDatabase().Globals.Ships["Freighter"].BaseStats[Freighter.Class.DenumerateTo<InventoryClassEnum>().ToString()][id];

        private void GenerateSeed(string seedType)
        {
            // The seed is drawn before the switch, so an unknown seedType draws one and discards
            // it, and the freighter stays unchanged.
            var seed = Global.GetHexSeed();
            switch (seedType)
            {
                case "HomeSeed":
                    Freighter.HomeSeed = seed;
                    break;
                case "ModelSeed":
                    Freighter.ModelSeed = seed;
                    break;
                case "RaceSeed":
                    Freighter.RaceSeed = seed;
                    break;
            }
        }

        private void SyncHomeSeedToFrigates()
        {
            Freighter.SyncHomeSeedToFrigates();
        }

        private void AddImage()
        {
            // For Steam saves the file dialog starts in a userdata folder under Program Files
            // (x86); otherwise it starts in the user's Pictures folder.
            var initialDirectory = Global.Platform.PlatformEnum == libNOM.io.Enums.PlatformEnum.Steam
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata")
                    : Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            var dialog = new VistaOpenFileDialog()
            {
                InitialDirectory = initialDirectory
            };
            // Cancelling or closing the dialog leaves the preview as it was.
            if (dialog.ShowDialog() != true)
                return;

            var sourceImage = Global.GetExternalImage(dialog.FileName);

            // Crops the image to a centred square. For a 1920×1080 image, diff is 840 and posX is
            // 420; the second diff is 0, so posY is 0; size is 1080, so the crop keeps columns 420
            // to 1499 at full height. A square image keeps everything from 0,0.
            var diff = Math.Max(0, sourceImage.PixelWidth - sourceImage.PixelHeight);
            var posX = diff / 2;

            diff = Math.Max(0, sourceImage.PixelHeight - sourceImage.PixelWidth);
            var posY = diff / 2;

            var size = Math.Min(sourceImage.PixelWidth, sourceImage.PixelHeight);
            var croppedImage = new CroppedBitmap(sourceImage, new(posX, posY, size, size));

            // Needs collection data, which HasCollectionData reports; raising Freighter refreshes
            // the bound preview.
            Freighter.CollectionData.Preview = croppedImage.ToByteArray();
            RaisePropertyChanged(nameof(Freighter));
        }

        private void ExportCollection()
        {
            // SelectedExportType holds one of the names added from SUPPORTED_FORMATS, and
            // Enum.Parse turns it back into a FormatEnum.
            var format = (FormatEnum)Enum.Parse(typeof(FormatEnum), SelectedExportType);
            Freighter.Export(JObject, format, Global.PATH_COLLECTION_FREIGHTER);
            RaisePropertyChanged(nameof(Freighter));
        }

        private void OpenCollection()
        {
            var parameters = $"type={nameof(CollectionTypeEnum.Freighter)}&index={-1}";
            // ShowDialog is modal, so the rebuild below runs only after the dialog closes.
            _dialogService.ShowDialog(nameof(CollectionDialog), new DialogParameters(parameters));

            // An import replaces the freighter's data, so the wrapper is built anew and every
            // property is read again.
            Freighter = new();
            RaisePropertyChanged(string.Empty);
        }

        private void OpenCustomizer()
        {
            // The freighter's model seed is passed so that the customizer opens on that seed.
            var parameters = "type=Freighter&seed=" + Freighter.ModelSeed;
            _dialogService.ShowDialog(nameof(CustomizerDialog), new DialogParameters(parameters));
        }

        private void OpenDiscord()
        {
            // The link key is the fixed prefix plus the FreighterSizeEnum name of Type, so each
            // size opens its own link.
            var type = Freighter.Type.DenumerateTo<FreighterSizeEnum>();
            Global.OpenInWebBrowser($"UriDiscordSharingFreighter{type}");
        }

        private void OpenJson()
        {
            // Needs collection data for JsonPath; CanOpenJson enables the command only in advanced
            // mode.
            var parameters = "type=Save&path=" + Freighter.CollectionData.JsonPath;
            _dialogService.ShowDialog(nameof(JsonDialog), new DialogParameters(parameters));
        }

        private bool CanOpenJson() => Settings.ModeAdvanced;
        private void OnSettingsChangedEvent(string propertyName)
        {
            // Only advanced mode changes the JSON command's state and the visibility of the raw
            // fields, so other settings are ignored.
            if (propertyName == nameof(Settings.ModeAdvanced))
            {
                OpenJsonCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(ShowRaw));
            }
        }

        public override void SetInternationalizationProperties()
        {
            // Index pairs each enum name with its position, so later calls can overwrite items in
            // place.
            var classes = Enum.GetNames<InventoryClassEnum>().Index();

            // The first call fills each list. Later calls replace labels at the same positions,
            // which keeps the collection instance and its count.
            if (Classes.Any())
                foreach (var (index, name) in classes)
                    Classes[index] = StaticI18N.GetTranslation("CLASS_" + name);
            else
                foreach (var (_, name) in classes)
                    Classes.Add(StaticI18N.GetTranslation("CLASS_" + name));

            // Only the first three AlienRaceEnum names are offered as races.
            var races = Enum.GetNames<AlienRaceEnum>()[..3].Index();

            if (Races.Any())
                foreach (var (index, name) in races)
                    Races[index] = StaticI18N.GetTranslation("RACE_" + name);
            else
                foreach (var (_, name) in races)
                    Races.Add(StaticI18N.GetTranslation("RACE_" + name));

            // Size names serve as translation keys with no prefix.
            var types = Enum.GetNames<FreighterSizeEnum>().Index();

            if (Types.Any())
                foreach (var (index, name) in types)
                    Types[index] = StaticI18N.GetTranslation(name);
            else
                foreach (var (_, name) in types)
                    Types.Add(StaticI18N.GetTranslation(name));
        }
    }
}
