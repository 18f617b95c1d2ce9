/*
 * Drives the suit page of the save editor: it exposes a Suit model, a third-person camera flag
 * stored in the live save JSON, and a list of outfit wrappers. Outfits are listed only when the
 * save's active context is Main, with an extra leading wrapper for index -1 followed by one
 * wrapper for each Outfits array entry. Commands crop and attach a preview image, export the
 * selected outfit, or open the collection and JSON dialogs, and a settings event refreshes whether
 * the JSON command is enabled.
 */
using Humanizer;
using libNOM.collect;
using libNOM.collect.Enums;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NomNom.Extensions;
using NomNom.Models;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NomNom.ViewModels
{
    public class EditorSaveSuitViewModel : ModelsBase
    {
        #region FIELDS
        private DelegateCommand? _commandAddImage;
        private DelegateCommand? _commandExportCollection;
        private DelegateCommand? _commandOpenCollection;
        private DelegateCommand? _commandOpenJson;
        private readonly IDialogService? _dialogService;
        private OutfitWrapper? _selectedOutfit;
        private int _selectedOutfitIndex;
        #endregion

        #region PROPERTIES
        public DelegateCommand CommandAddImage
        {
            // Commands are created once on first read and reused, so RaiseCanExecuteChanged
            // reaches the instance the view is bound to.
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
        public DelegateCommand OpenJsonCommand
        {
            get => _commandOpenJson ?? (_commandOpenJson = new DelegateCommand(OpenJson, CanOpenJson));
        }
        public OutfitWrapper? SelectedOutfit
        {
            get => _selectedOutfit;
            set
            {
                // HasOutfit depends on this value, so it is raised as well.
                SetProperty(ref _selectedOutfit, value);
                RaisePropertyChanged(nameof(HasOutfit));
            }
        }
        // False outside the Main context, where no outfits are listed.
        public bool HasOutfit => SelectedOutfit is not null;
        public int SelectedOutfitIndex
        {
            get => _selectedOutfitIndex;
            set => SetProperty(ref _selectedOutfitIndex, value);
        }
        public string? SelectedExportType { get; set; }
        public ObservableCollection<OutfitWrapper> OutfitCollection { get; } = [];
        public ObservableCollection<string> ExportTypes { get; } = [];
        /// <summary>
        /// Fetched from the global save container on each access, so reads and writes go to the
        /// currently loaded save.
        /// </summary>
        private static JObject JObject => Global.SaveContainer!.GetJsonObject();
        public Suit Suit { get; set; }
        public bool UsesThirdPersonCharacterCam
        {
            get => JObject.SelectToken("CommonStateData.UsesThirdPersonCharacterCam")!.Value<bool>();
            set
            {
                // The flag is written into CommonStateData inline, and the written value and
                // property name are passed to OnSetSaveProperty.
                OnSetSaveProperty(JObject["CommonStateData"]!["UsesThirdPersonCharacterCam"] = value, "UsesThirdPersonCharacterCam");
                RaisePropertyChanged("UsesThirdPersonCharacterCam");
            }
        }
        #endregion

        #region CTOR
        public EditorSaveSuitViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
            Suit = new();
            RaisePropertyChanged("Suit");

            // Filled before the export types; outside the Main context the list stays empty and
            // nothing is selected.
            BuildCollection();

            foreach (FormatEnum value in libNOM.collect.OutfitCollection.SUPPORTED_FORMATS)
                ExportTypes.Add(value.ToString());
            // The last supported format is preselected.
            SelectedExportType = ExportTypes.Last();

            Global.EventAggregator!.GetEvent<SettingsChangedEvent>()
                                  .Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread, false);
        }
        #endregion

        #region METHODS
        private void BuildCollection()
        {
            this.OutfitCollection.Clear();
            if (Global.SaveContainer!.ActiveContext is libNOM.io.Enums.SaveContextQueryEnum.Main)
            {
                // The index -1 wrapper always comes first, so list position n holds Outfits entry
                // n - 1, and the first entry is selected after each rebuild.
                this.OutfitCollection.Add(new OutfitWrapper(JObject, -1));
                foreach ((int index, JToken token) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.Outfits[*]").Index())
                {
                    // Every Outfits entry is wrapped; unlike the starship list, no entry is
                    // skipped.
                    this.OutfitCollection.Add(new OutfitWrapper(JObject, index));
                }
                this.SelectedOutfit = this.OutfitCollection.First();
            }
        }
        private void AddImage()
        {
            string initialDirectory;
            if (Global.Platform!.PlatformEnum == libNOM.io.Enums.PlatformEnum.Steam)
                initialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata");
            else
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            VistaOpenFileDialog dlg = new() { InitialDirectory = initialDirectory };
            if (dlg.ShowDialog() == true)
            {
                var image = Global.GetExternalImage(dlg.FileName);
                // Crops to a centred square, e.g. 1080x1920 gives x = 0, y = 420 and size = 1080.
                var x = Math.Max(0, (image!.PixelWidth - image.PixelHeight) / 2);
                var y = Math.Max(0, (image.PixelHeight - image.PixelWidth) / 2);
                var size = Math.Min(image.PixelWidth, image.PixelHeight);
                CroppedBitmap cropped = new(image, new Int32Rect(x, y, size, size));
                this.SelectedOutfit!.Data.Preview = cropped.ToByteArray();
                RaisePropertyChanged("SelectedOutfit");
            }
        }
        private void ExportCollection()
        {
            // Humanizer's DehumanizeTo turns the selected string back into the enum value that
            // ToString produced.
            var format = this.SelectedExportType!.DehumanizeTo<FormatEnum>();
            this.SelectedOutfit!.Export(JObject, format, Global.PATH_COLLECTION_OUTFIT!);
            RaisePropertyChanged("SelectedOutfit");
        }
        private void OpenCollection()
        {
            // Sends the wrapper's own index, so the index -1 entry is passed as -1.
            string parameters = $"type=Outfit&index={this.SelectedOutfit!.Index}";
            this._dialogService!.ShowDialog("CollectionDialog", new DialogParameters(parameters), null!);
            // Runs after the modal dialog closes; the rebuild resets the selection to the first
            // entry, then the old list position is written back for the bound list.
            var outfitIndex = this.SelectedOutfitIndex;
            this.BuildCollection();
            this.SelectedOutfitIndex = outfitIndex;
        }
        private void OpenJson()
        {
            string parameters = "type=Save&path=" + SelectedOutfit!.Data.JsonPath;
            this._dialogService!.ShowDialog("JsonDialog", new DialogParameters(parameters), null!);
        }
        private bool CanOpenJson()
        {
            return Settings.ModeAdvanced;
        }
        private void OnSettingsChangedEvent(string propertyName)
        {
            // Only advanced mode matters here, because it gates the JSON command.
            if (propertyName == "ModeAdvanced") OpenJsonCommand.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
