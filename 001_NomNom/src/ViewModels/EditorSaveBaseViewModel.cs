/*
 * Edits the freighter and home-planet bases of the loaded save, and the five alien workers that
 * serve them, by reading and writing the save's JSON tree in place. The constructor wraps each
 * matching entry of PersistentPlayerBases in a BaseWrapper, fills the base chest inventories and
 * the export formats, and subscribes to settings changes. The worker properties read and write
 * paths under NPCWorkers, indexed by the habitation type. The commands act on SelectedBase.
 * Commands that change which bases exist, or that open the collection dialog, call BuildCollection
 * again so that every wrapper's array index stays current.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using libNOM.collect;
using libNOM.collect.Enums;
using NomNom.Extensions;
using NomNom.Models;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.IO;

namespace NomNom.ViewModels
{
    public class EditorSaveBaseViewModel : InventoryModelsBase
    {
        #region Internationalization

        private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_BASE_CONFIRM_CAPTION";
        private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_BASE_CONFIRM_MESSAGE";

        #endregion

        #region Commands

        private DelegateCommand _commandAddImage;
        private DelegateCommand _commandExportCollection;
        private DelegateCommand<string> _commandGenerateSeed;
        private DelegateCommand _commandOpenCollection;
        private DelegateCommand _commandOpenDiscord;
        private DelegateCommand _commandOpenJson;
        private DelegateCommand<string> _commandSummonAlienWorkerToBase;
        private DelegateCommand _commandClearTerrainEdit;
        private DelegateCommand _commandClearExternalPlanetBases;

        #endregion

        /// <summary>
        /// Opens the modal CollectionDialog and JsonDialog for the selected base.
        /// </summary>
        private readonly IDialogService _dialogService;

        private BaseWrapper _selectedBase;
        /// <summary>
        /// Kept apart from SelectedBase, so setting one does not update the other; OpenCollection
        /// writes it back after a rebuild.
        /// </summary>
        private int _selectedBaseIndex;

        #region Properties

        /// <summary>
        /// True only with two or more wrapped bases; external planet bases never count because
        /// BuildCollection leaves them out.
        /// </summary>
        public bool HasMultipleInCollection => BaseCollection.Count > 1;

        // False outside the Main context, where the wrappers get no collection data.
        public bool HasCollectionData => SelectedBase?.CollectionData is not null;

        public BaseWrapper SelectedBase
        {
            get => _selectedBase;
            set
            {
                // The three names raised after this are re-read by bindings; SelectedTypeIndex and
                // HasCollectionData are computed from the new base.
                SetProperty(ref _selectedBase, value);
                RaisePropertyChanged(nameof(SelectedBaseIndex));
                RaisePropertyChanged(nameof(SelectedTypeIndex));
                RaisePropertyChanged(nameof(HasCollectionData));
            }
        }

        public int SelectedBaseIndex
        {
            get => _selectedBaseIndex;
            set => SetProperty(ref _selectedBaseIndex, value);
        }

        public string SelectedExportType { get; set; }

        public string ArmorerSeed
        {
            get => GetAlienWorkerSeed(NPCHabitationTypeEnum.WeaponsExpert);
            set
            {
                // Normalises before validating: " 0xab12 " becomes "0XAB12" and then "0xAB12", so
                // only the prefix stays lower case.
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                // Input that fails the hex check is dropped, with no write, no save notice and no
                // change notification.
                if (value.IsValidHexSeed())
                {
                    SetAlienWorkerSeed(NPCHabitationTypeEnum.WeaponsExpert, value);
                    // Notifies the save layer of the edit before the UI is told to re-read the
                    // property.
                    OnSetSaveProperty(value, nameof(ArmorerSeed));
                    RaisePropertyChanged(nameof(ArmorerSeed));
                }
            }
        }

        public bool IsArmorerHired
        {
            get => GetAlienWorkerIsHired(NPCHabitationTypeEnum.WeaponsExpert);
            set
            {
                // No validation here, so any bool is written straight into HiredWorker of this
                // worker's slot.
                SetAlienWorkerIsHired(NPCHabitationTypeEnum.WeaponsExpert, value);
                OnSetSaveProperty(value, nameof(IsArmorerHired));
                RaisePropertyChanged(nameof(IsArmorerHired));
            }
        }

        public string FarmerSeed
        {
            get => GetAlienWorkerSeed(NPCHabitationTypeEnum.Farmer);
            set
            {
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                if (value.IsValidHexSeed())
                {
                    SetAlienWorkerSeed(NPCHabitationTypeEnum.Farmer, value);
                    OnSetSaveProperty(value, nameof(FarmerSeed));
                    RaisePropertyChanged(nameof(FarmerSeed));
                }
            }
        }

        public bool IsFarmerHired
        {
            get => GetAlienWorkerIsHired(NPCHabitationTypeEnum.Farmer);
            set
            {
                SetAlienWorkerIsHired(NPCHabitationTypeEnum.Farmer, value);
                OnSetSaveProperty(value, nameof(IsFarmerHired));
                RaisePropertyChanged(nameof(IsFarmerHired));
            }
        }

        public string OverseerSeed
        {
            get => GetAlienWorkerSeed(NPCHabitationTypeEnum.Builder);
            set
            {
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                if (value.IsValidHexSeed())
                {
                    SetAlienWorkerSeed(NPCHabitationTypeEnum.Builder, value);
                    OnSetSaveProperty(value, nameof(OverseerSeed));
                    RaisePropertyChanged(nameof(OverseerSeed));
                }
            }
        }

        public bool IsOverseerHired
        {
            get => GetAlienWorkerIsHired(NPCHabitationTypeEnum.Builder);
            set
            {
                SetAlienWorkerIsHired(NPCHabitationTypeEnum.Builder, value);
                OnSetSaveProperty(value, nameof(IsOverseerHired));
                RaisePropertyChanged(nameof(IsOverseerHired));
            }
        }

        public string TechnicianSeed
        {
            get => GetAlienWorkerSeed(NPCHabitationTypeEnum.Vehicles);
            set
            {
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                if (value.IsValidHexSeed())
                {
                    SetAlienWorkerSeed(NPCHabitationTypeEnum.Vehicles, value);
                    OnSetSaveProperty(value, nameof(TechnicianSeed));
                    RaisePropertyChanged(nameof(TechnicianSeed));
                }
            }
        }

        public bool IsTechnicianHired
        {
            get => GetAlienWorkerIsHired(NPCHabitationTypeEnum.Vehicles);
            set
            {
                SetAlienWorkerIsHired(NPCHabitationTypeEnum.Vehicles, value);
                OnSetSaveProperty(value, nameof(IsTechnicianHired));
                RaisePropertyChanged(nameof(IsTechnicianHired));
            }
        }

        public string ScientistSeed
        {
            get => GetAlienWorkerSeed(NPCHabitationTypeEnum.Scientist);
            set
            {
                value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
                if (value.IsValidHexSeed())
                {
                    SetAlienWorkerSeed(NPCHabitationTypeEnum.Scientist, value);
                    OnSetSaveProperty(value, nameof(ScientistSeed));
                    RaisePropertyChanged(nameof(ScientistSeed));
                }
            }
        }

        public bool IsScientistHired
        {
            get => GetAlienWorkerIsHired(NPCHabitationTypeEnum.Scientist);
            set
            {
                SetAlienWorkerIsHired(NPCHabitationTypeEnum.Scientist, value);
                OnSetSaveProperty(value, nameof(IsScientistHired));
                RaisePropertyChanged(nameof(IsScientistHired));
            }
        }

        /// <summary>
        /// Returns -1 when no base is selected, for example when the save has no freighter or home
        /// planet base.
        /// </summary>
        public int SelectedTypeIndex => SelectedBase?.Type ?? -1;

        #endregion

        #region Command Properties

        /// <summary>
        /// Each command is made on its first read and then reused, so RaiseCanExecuteChanged
        /// reaches the same instance the view is bound to.
        /// </summary>
        public DelegateCommand<string> GenerateSeedCommand => _commandGenerateSeed ?? (_commandGenerateSeed = new DelegateCommand<string>(GenerateSeed));
        public DelegateCommand CommandAddImage => _commandAddImage ?? (_commandAddImage = new DelegateCommand(AddImage));
        public DelegateCommand CommandExportCollection => _commandExportCollection ?? (_commandExportCollection = new DelegateCommand(ExportCollection));
        public DelegateCommand CommandOpenCollection => _commandOpenCollection ?? (_commandOpenCollection = new DelegateCommand(OpenCollection));
        public DelegateCommand CommandOpenDiscord => _commandOpenDiscord ?? (_commandOpenDiscord = new DelegateCommand(OpenDiscord));
        /// <summary>
        /// Only enabled while advanced mode is on; OnSettingsChangedEvent asks the view to check
        /// this again.
        /// </summary>
        public DelegateCommand OpenJsonCommand => _commandOpenJson ?? (_commandOpenJson = new DelegateCommand(OpenJson, CanOpenJson));
        public DelegateCommand<string> SummonAlienWorkerToBaseCommand => _commandSummonAlienWorkerToBase ?? (_commandSummonAlienWorkerToBase = new DelegateCommand<string>(SummonAlienWorkerToBase));
        public DelegateCommand ClearTerrainEditCommand => _commandClearTerrainEdit ?? (_commandClearTerrainEdit = new DelegateCommand(ClearTerrainEdit));
        public DelegateCommand ClearExternalPlanetBasesCommand => _commandClearExternalPlanetBases ?? (_commandClearExternalPlanetBases = new DelegateCommand(ClearExternalPlanetBases));

        #endregion

        #region File Parameters

        /// <summary>
        /// Calls GetJsonObject on every access, so each read and write goes to the container's
        /// current JSON tree.
        /// </summary>
        private static JObject JObject => Global.SaveContainer.GetJsonObject();

        #endregion

        #region Data Collections

        public ObservableCollection<BaseWrapper> BaseCollection { get; } = [ ];
        public ObservableCollection<string> ExportTypes { get; } = [ ];
        public List<string> Types { get; } = [ ];

        #endregion

        /// <summary>
        /// Sums ObjectCount over the wrapped bases, giving 0 when the collection is empty;
        /// BuildCollection raises it after each rebuild.
        /// </summary>
        public int TotalObjectCount => BaseCollection.Sum(b => b.ObjectCount);

        /// <summary>
        /// The enum value is the array index into NPCWorkers, so each habitation type maps to one
        /// fixed worker slot.
        /// </summary>
        private bool GetAlienWorkerIsHired(NPCHabitationTypeEnum habitationType) => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.NPCWorkers[{(int)habitationType}].HiredWorker").Value<bool>();
        /// <summary>
        /// Reads only the second element of the Seed array; the setter below writes the same
        /// element.
        /// </summary>
        private string GetAlienWorkerSeed(NPCHabitationTypeEnum habitationType) => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.NPCWorkers[{(int)habitationType}].ResourceElement.Seed[1]").Value<string>();
        private void SetAlienWorkerIsHired(NPCHabitationTypeEnum habitationType, bool value) => JObject[Global.SaveContainerContext]["PlayerStateData"]["NPCWorkers"][(int)habitationType]["HiredWorker"] = value;
        private void SetAlienWorkerSeed(NPCHabitationTypeEnum habitationType, string value) => JObject[Global.SaveContainerContext]["PlayerStateData"]["NPCWorkers"][(int)habitationType]["ResourceElement"]["Seed"][1] = value;

        public EditorSaveBaseViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;

            // Bases are wrapped before the inventories are filled.
            BuildCollection();
            FillInventories();

            foreach (var format in libNOM.collect.BaseCollection.SUPPORTED_FORMATS) ExportTypes.Add(format.ToString());
            // Defaults to the last supported format; the names are the enum's ToString values, so
            // ExportCollection can parse them back.
            SelectedExportType = ExportTypes.Last();

            Global.EventAggregator
                .GetEvent<SettingsChangedEvent>()
                .Subscribe(OnSettingsChangedEvent, threadOption: ThreadOption.UIThread);

            SetInternationalizationProperties();
        }

        private void BuildCollection()
        {
            BaseCollection.Clear();

            // The index comes from the full array, external planet bases included, so wrappers
            // carry save positions: with [External, Home, Freighter] the wrappers get 1 and 2, not
            // 0 and 1.
            var tokens = JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.PersistentPlayerBases[*]").Select((t, i) => (Index: i, Token: t));
            foreach (var (Index, Token) in tokens)
            {
                var b = new BaseWrapper(Index);
                // Only freighter and home planet bases are listed; the type is read from the
                // wrapper, not from the token.
                if (b.Type is (int)PersistentBaseTypesEnum.FreighterBase or (int)PersistentBaseTypesEnum.HomePlanetBase)
                {
                    BaseCollection.Add(b);
                }
            }

            // Selects the first base, or null when none qualify, which turns HasCollectionData off
            // and SelectedTypeIndex to -1.
            SelectedBase = BaseCollection.FirstOrDefault();
            RaisePropertyChanged(nameof(TotalObjectCount));
        }

        protected override void FillInventories()
        {
            // Each entry holds a name, an inventory key and a chest index; the salvage capsule and
            // cooking entries both use index 0.
            var queue = new List<(string, string, int)>
            {
                ("BaseSalvageCapsule", "ChestMagicInventory", 0),
                ("BaseCookingIngredients", "CookingIngredientsInventory", 0),
            };
            // With MaxChestOwnership 10 this adds BaseContainer0 to BaseContainer9, mapped to
            // Chest1Inventory through Chest10Inventory.
            for (var i = 0; i < Global.GetDatabase().Globals.Inventories.MaxChestOwnership; i++)
            {
                queue.Add(($"BaseContainer{i}", $"Chest{i + 1}Inventory", i));
            }

            // Move is called with count 2, start 0 and target Count - 2, so with 10 chests (12
            // entries) the target is 10.
            AddToInventories<InventoryChest>(queue.Move(2, fromIndex: 0, toIndex: queue.Count - 2));
        }

        private void AddImage()
        {
            var start = Global.Platform.PlatformEnum == libNOM.io.Enums.PlatformEnum.Steam
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata")
                : Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            var dialog = new VistaOpenFileDialog
            {
                InitialDirectory = start
            };
            // ShowDialog returns a nullable bool, so both false and null count as cancelled.
            if (dialog.ShowDialog() != true) return;

            var image = Global.GetExternalImage(dialog.FileName);

            // Crops the centred square: 1920x1080 gives x 420, y 0 and edge 1080, keeping the
            // middle 1080x1080.
            var x = Math.Max(0, (image.PixelWidth - image.PixelHeight) / 2);
            var y = Math.Max(0, (image.PixelHeight - image.PixelWidth) / 2);
            var edge = Math.Min(image.PixelWidth, image.PixelHeight);
            var cropped = new CroppedBitmap(image, new(x, y, edge, edge));

            // Needs a selected base with collection data, which exists only where
            // HasCollectionData is true.
            SelectedBase.CollectionData.Preview = cropped.ToByteArray();
            // Raising SelectedBase makes bindings re-read the base, so the new preview is shown.
            RaisePropertyChanged(nameof(SelectedBase));
        }

        private void ExportCollection()
        {
            // Enum.Parse throws if the text matches no FormatEnum name; ExportTypes holds only
            // names made from SUPPORTED_FORMATS.
            var format = (FormatEnum)Enum.Parse(typeof(FormatEnum), SelectedExportType);
            SelectedBase.Export(JObject, format, Global.PATH_COLLECTION_BASE);
            RaisePropertyChanged(nameof(SelectedBase));
        }

        /// <summary>
        /// The command parameter is a property name; assigning through the setter runs the same
        /// normalising, validation and save notice as typed input. An unknown name does nothing.
        /// </summary>
        private void GenerateSeed(string variant)
        {
            var input = Global.GetHexSeed();

            switch (variant)
            {
                case nameof(ArmorerSeed): ArmorerSeed = input; break;
                case nameof(TechnicianSeed): TechnicianSeed = input; break;
                case nameof(ScientistSeed): ScientistSeed = input; break;
                case nameof(OverseerSeed): OverseerSeed = input; break;
                case nameof(FarmerSeed): FarmerSeed = input; break;
            }
        }

        private void OpenCollection()
        {
            var typeParameter = "type=Base";
            // Passes the wrapper's array index in the save, not its position in BaseCollection.
            var indexParameter = $"index={SelectedBase.Index}";
            _dialogService.ShowDialog("CollectionDialog", new DialogParameters($"{typeParameter}&{indexParameter}"), null);

            // Rebuild the collections
            var index = SelectedBaseIndex;
            // BuildCollection sets SelectedBase to the first entry, so the index read before it is
            // written back afterwards.
            BuildCollection();
            SelectedBaseIndex = index;
        }

        private void OpenDiscord()
        {
            // Turns the numeric type into its enum name, giving keys such as
            // UriDiscordSharingBaseHomePlanetBase or UriDiscordSharingBaseFreighterBase.
            var enumType = SelectedBase.Type.DenumerateTo<PersistentBaseTypesEnum>();
            Global.OpenInWebBrowser($"UriDiscordSharingBase{enumType}");
        }

        private void OpenJson()
        {
            // Opens the JSON dialog at the selected base's path in the save.
            var query = $"type=Save&path=" + SelectedBase.CollectionData.JsonPath;
            _dialogService.ShowDialog("JsonDialog", new DialogParameters(query), null);
        }

        private bool CanOpenJson() => Settings.ModeAdvanced;

        private void ClearTerrainEdit()
        {
            SelectedBase.ClearTerrainEdit();
        }

        private void ClearExternalPlanetBases()
        {
            // ToList fixes the matches before any removal, so the array is not changed while the
            // query still enumerates it; the filter compares against the enum name as text.
            var tokens = JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.PersistentPlayerBases[?(@.BaseType.PersistentBaseTypes=='{PersistentBaseTypesEnum.ExternalPlanetBase}')]").ToList();
            foreach (var item in tokens)
            {
                var token = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.PersistentPlayerBases");
                // A missing bases array is skipped for that item, not treated as an error.
                if (token == null) continue;

                var bases = token.Value<JArray>();
                bases?.Remove(item);
            }

            // The listed bases may have moved down in the array, so their wrappers are made again.
            OnSetSaveProperty(tokens.Count, nameof(ClearExternalPlanetBases));
            BuildCollection();
        }

        private void SummonAlienWorkerToBase(string name)
        {
            SelectedBase.SummonAlienWorker(name);
        }

        private void OnSettingsChangedEvent(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Settings.ModeAdvanced):
                    OpenJsonCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        #region Internationalization Methods

        /// <summary>
        /// The names come in enum order, so each Types slot lines up with its type value.
        /// </summary>
        public override void SetInternationalizationProperties()
        {
            var types = Enum.GetNames<PersistentBaseTypesEnum>().Index();
            // Later calls, for example after a language change, overwrite the entries in place so
            // the list keeps its length and positions; only the first call adds them.
            if (Types.Any())
            {
                foreach (var (Index, Name) in types)
                {
                    Types[Index] = StaticI18N.GetTranslation(Name);
                }
            }
            else
            {
                foreach (var (_, Name) in types)
                {
                    Types.Add(StaticI18N.GetTranslation(Name));
                }
            }
        }

        #endregion
    }
}
