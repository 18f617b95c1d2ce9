/*
 * Lets the user edit the vehicles in the loaded save JSON, which it reads fresh from
 * Global.SaveContainer on each access. The constructor builds one VehicleWrapper per
 * VehicleOwnership entry and selects the primary one, which the commands for image, delete,
 * export, collection and JSON then act on. SelectedVehicle and SelectedVehicleIndex are kept in
 * step by the SelectedVehicle setter. The JSON command is enabled only in advanced mode,
 * re-checked through SettingsChangedEvent, and Types holds translated vehicle type names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using libNOM.collect.Enums;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Models;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

public class EditorSaveVehicleViewModel : ModelsBase
{
    /// <summary>
    /// Translation keys for the caption and text of the delete confirmation box.
    /// </summary>
    private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_VEHICLE_CONFIRM_CAPTION";

    private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_VEHICLE_CONFIRM_MESSAGE";
    private DelegateCommand _commandAddImage;
    private DelegateCommand _commandDeleteVehicle;
    private DelegateCommand _commandExportCollection;
    private DelegateCommand _commandOpenCollection;
    private DelegateCommand _commandOpenDiscord;
    private DelegateCommand _commandOpenJson;
    private DelegateCommand _commandSetAsPrimary;
    private readonly IDialogService _dialogService;
    private VehicleWrapper _selectedVehicle;
    private int _selectedVehicleIndex;

    public VehicleWrapper SelectedVehicle
    {
        get => _selectedVehicle;
        set
        {
            SetProperty(ref _selectedVehicle, value);
            // The index follows the selected wrapper, so that both bound selectors open on it.
            _selectedVehicleIndex = VehicleCollection.IndexOf(value);
            // The index field is written directly, so its change is raised by hand; IndexOf gives
            // -1 when the value is not in VehicleCollection.
            RaisePropertyChanged(nameof(SelectedVehicleIndex));
        }
    }

    /// <summary>
    /// Setting the index alone does not change SelectedVehicle here.
    /// </summary>
    public int SelectedVehicleIndex
    {
        get => _selectedVehicleIndex;
        set => SetProperty(ref _selectedVehicleIndex, value);
    }

    /// <summary>
    /// Holds one of the format names put into ExportTypes; ExportCollection parses it back to
    /// FormatEnum.
    /// </summary>
    public string SelectedExportType { get; set; }

    /// <summary>
    /// Each command is created on first access and then cached in its field.
    /// </summary>
    public DelegateCommand DeleteVehicleCommand =>
        _commandDeleteVehicle ??= new DelegateCommand(DeleteVehicle);

    public DelegateCommand SetAsPrimaryCommand =>
        _commandSetAsPrimary ??= new DelegateCommand(SetPrimaryVehicle);

    public DelegateCommand CommandAddImage => _commandAddImage ??= new DelegateCommand(AddImage);
    public DelegateCommand CommandExportCollection =>
        _commandExportCollection ??= new DelegateCommand(ExportCollection);

    public DelegateCommand CommandOpenCollection =>
        _commandOpenCollection ??= new DelegateCommand(OpenCollection);

    public DelegateCommand CommandOpenDiscord => _commandOpenDiscord ??= new DelegateCommand(OpenDiscord);

    /// <summary>
    /// CanOpenJson is asked again whenever OnSettingsChangedEvent raises RaiseCanExecuteChanged.
    /// </summary>
    public DelegateCommand OpenJsonCommand =>
        _commandOpenJson ??= new DelegateCommand(OpenJson, CanOpenJson);

    public ObservableCollection<VehicleWrapper> VehicleCollection { get; } = new();

    public ObservableCollection<string> ExportTypes { get; } = new();

    /// <summary>
    /// Filled in VehicleTypeEnum order, so a type's position in this list matches its enum
    /// position.
    /// </summary>
    public List<string> Types { get; } = new();

    /// <summary>
    /// Fetched on every access, so reads and writes always hit the container's current JSON.
    /// </summary>
    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    public bool UsesThirdPersonVehicle
    {
        get => JObject.SelectToken("CommonStateData.UsesThirdPersonVehicleCam").Value<bool>();
        set
        {
            // The assignment writes the JSON node, and its result, the new value, is what
            // OnSetSaveProperty receives.
            OnSetSaveProperty(JObject["CommonStateData"]!["UsesThirdPersonVehicleCam"] = value);
            RaisePropertyChanged(nameof(UsesThirdPersonVehicle));
        }
    }

    public bool VehicleAIControlEnabled
    {
        get
        {
            // The path lies under the active save context; a missing token becomes null through ?.
            // and is shown as false.
            var enabled = JObject
                .SelectToken($"{Global.SaveContainerContext}.PlayerStateData.VehicleAIControlEnabled")
                ?.Value<bool>();
            if (enabled == null) return false;
            return enabled.Value;
        }
        set
        {
            OnSetSaveProperty(JObject[Global.SaveContainerContext]!["PlayerStateData"]!["VehicleAIControlEnabled"] = value);

            RaisePropertyChanged(nameof(VehicleAIControlEnabled));
        }
    }

    public bool ShowVehicleAIControl => Global.SaveContainer.IsVersion384SentinelWithVehicleAI;

    public EditorSaveVehicleViewModel(IDialogService dialogService)
    {
        _dialogService = dialogService;
        // Needs a loaded save, since BuildCollection reads its JSON straight away.
        BuildCollection();

        foreach (var format in libNOM.collect.VehicleCollection.SUPPORTED_FORMATS)
        {
            ExportTypes.Add(format.ToString());
        }

        // Defaults to the last supported format; Last throws if the list is empty.
        SelectedExportType = ExportTypes.Last();

        // ThreadOption.UIThread makes the handler run on the UI thread, where the command can be
        // raised.
        Global.EventAggregator.GetEvent<SettingsChangedEvent>()
            .Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread);

        SetInternationalizationProperties();
    }

    private void BuildCollection()
    {
        VehicleCollection.Clear();

        // Only each entry's position is kept; three owned vehicles give wrappers 0, 1 and 2.
        foreach (var (index, _) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.VehicleOwnership[*]").Index())
            VehicleCollection.Add(new VehicleWrapper(index));

        // First throws if no wrapper reports IsPrimary.
        SelectedVehicle = VehicleCollection.First(v => v.IsPrimary);
    }

    private void AddImage()
    {
        var initialDir = Global.Platform.PlatformEnum == libNOM.io.Enums.PlatformEnum.Steam
            ? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata")
            : Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        var dialog = new VistaOpenFileDialog { InitialDirectory = initialDir };

        var dialogResult = dialog.ShowDialog();

        if (dialogResult != true) return;

        var originalImage = Global.GetExternalImage(dialog.FileName);

        // Crops the centered square: a 1920x1080 image gives left 420, top 0 (negative is
        // clamped), size 1080.
        var left = Math.Max(0, (originalImage.PixelWidth - originalImage.PixelHeight) / 2);
        var top = Math.Max(0, (originalImage.PixelHeight - originalImage.PixelWidth) / 2);
        var size = Math.Min(originalImage.PixelWidth, originalImage.PixelHeight);

        SelectedVehicle.CollectionData.Preview =
            new CroppedBitmap(originalImage, new Int32Rect(left, top, size, size)).ToByteArray();
        // Preview changed inside the wrapper, so SelectedVehicle is raised for the view to redraw.
        RaisePropertyChanged(nameof(SelectedVehicle));
    }

    private void DeleteVehicle()
    {
        var caption = StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_CAPTION);

        if (MessageBox.Show(StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_MESSAGE), caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
            return;


        var index = SelectedVehicleIndex;
        // Selection moves to the first vehicle, or to the second when the first is being deleted.
        var newIndex = index == 0 ? 1 : 0;

        SelectedVehicle.Invalidate();

        if (SelectedVehicle.IsPrimary)
        {
            SelectedVehicleIndex = newIndex;
            SetPrimaryVehicle();
        }
        else
        {
            SelectedVehicleIndex = newIndex;
        }

        // The entry is removed only after selection has been moved off it.
        VehicleCollection.RemoveAt(index);
    }

    private void ExportCollection()
    {
        // Enum.Parse throws if the text is not a FormatEnum name.
        var exportType = (FormatEnum)Enum.Parse(typeof(FormatEnum), SelectedExportType);
        SelectedVehicle.Export(JObject, exportType, Global.PATH_COLLECTION_VEHICLE);
        RaisePropertyChanged(nameof(SelectedVehicle));
    }

    private void OpenCollection()
    {
        var dialogParams = $"type={nameof(CollectionTypeEnum.Vehicle)}&index={SelectedVehicle.Index}";

        _dialogService.ShowDialog("CollectionDialog", new DialogParameters(dialogParams), null);

        // Re-build collection
        var index = SelectedVehicleIndex;
        BuildCollection();
        // BuildCollection reselects the primary vehicle, so the earlier index is put back
        // afterwards.
        SelectedVehicleIndex = index;
    }

    private void OpenDiscord()
    {
        // Passes the resource name, not the URI text.
        Global.OpenInWebBrowser(nameof(Properties.Resources.UriDiscordSharingExocraft));
    }

    private void OpenJson()
    {
        var dialogParams = $"type={nameof(CollectionTypeEnum.Save)}&path={SelectedVehicle.CollectionData.JsonPath}";

        _dialogService.ShowDialog("JsonDialog", new DialogParameters(dialogParams), null);
    }

    private bool CanOpenJson()
    {
        return Settings.ModeAdvanced;
    }

    private void SetPrimaryVehicle()
    {
        SelectedVehicle?.SetAsPrimary();
    }

    private void OnSettingsChangedEvent(string propertyName)
    {
        // Only a change of ModeAdvanced can alter CanOpenJson's result.
        if (propertyName == nameof(Settings.ModeAdvanced))
            OpenJsonCommand.RaiseCanExecuteChanged();
    }

    public override void SetInternationalizationProperties()
    {
        var names = Enum.GetNames<VehicleTypeEnum>().Index();

        // The first call fills the list; later calls overwrite items in place, so the same list
        // instance keeps its length.
        if (Types.Any())
        {
            foreach (var (index, name) in names) Types[index] = StaticI18N.GetTranslation($"VEHICLE_{name}");
        }
        else
        {
            foreach (var (_, name) in names) Types.Add(StaticI18N.GetTranslation($"VEHICLE_{name}"));
        }
    }
}
