/*
 * Backs the settlement editor. It lists the settlements in the loaded save, tracks which one is
 * selected, and offers commands to change its seed, perks and preview image, and to export, delete
 * or inspect it. The list is read from the save's JSON under the active context. Entries whose
 * Stats are all zero are left out, and each wrapper is built from the entry's position in
 * SettlementStatesV2. Deleting a settlement or closing the collection dialog rebuilds the list
 * from the save, so those positions stay in step with the JSON. Commands are created on first
 * access. The JSON command's enabled state follows the advanced-mode setting through the
 * settings-changed event.
 */
using System.Collections.ObjectModel;
using libNOM.collect;
using libNOM.collect.Enums;
using libNOM.io.Enums;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Models;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NomNom.ViewModels;

public class EditorSaveSettlementViewModel : ModelsBase
{
    private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_SETTLEMENT_CONFIRM_CAPTION";

    private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_SETTLEMENT_CONFIRM_MESSAGE";

    private DelegateCommand _commandDeleteSettlement;

    private DelegateCommand _commandAddImage;

    private DelegateCommand _commandExportCollection;

    private DelegateCommand<string> _commandGenerateSeed;

    private DelegateCommand _commandOpenCollection;

    private DelegateCommand _commandOpenDiscord;

    private DelegateCommand _commandOpenJson;

    private DelegateCommand<string> _commandRemovePerk;

    private readonly IDialogService _dialogService;

    public ObservableCollection<SettlementWrapper> SettlementCollection { get; } = [];

    public ObservableCollection<string> ExportTypes { get; } = [];

    public SettlementWrapper SelectedSettlement
    {
        get;
        set
        {
            // SetProperty only raises for SelectedSettlement when the value differs. The extra
            // raise makes bindings re-read the property even when the same wrapper is set again.
            // SelectedSettlementIndex is also announced, although its stored value is not changed
            // here.
            SetProperty(ref field, value);
            RaisePropertyChanged(nameof(SelectedSettlement));
            RaisePropertyChanged(nameof(SelectedSettlementIndex));
        }
    }

    public int SelectedSettlementIndex
    {
        get;
        set => SetProperty(ref field, value);
    }

    public string SelectedExportType { get; set; }

    public DelegateCommand<string> GenerateSeedCommand =>
        _commandGenerateSeed ??= new DelegateCommand<string>(GenerateSeed);

    public DelegateCommand CommandAddImage => _commandAddImage ??= new DelegateCommand(AddImage);

    public DelegateCommand CommandExportCollection =>
        _commandExportCollection ??= new DelegateCommand(ExportCollection);

    public DelegateCommand CommandOpenCollection => _commandOpenCollection ??= new DelegateCommand(OpenCollection);

    public DelegateCommand CommandOpenDiscord => _commandOpenDiscord ??= new DelegateCommand(OpenDiscord);

    public DelegateCommand OpenJsonCommand =>
        _commandOpenJson ??= new DelegateCommand(OpenJson, CanOpenJson);

    public DelegateCommand DeleteSettlementCommand =>
        _commandDeleteSettlement ??= new DelegateCommand(DeleteSettlement);

    public DelegateCommand<string> RemovePerkCommand => _commandRemovePerk ??= new DelegateCommand<string>(RemovePerk);

    public List<string> DecisionTypes { get; } = [];

    /// <summary>
    /// Asked from the save container on every access rather than cached here, so each use reads the
    /// container that is current at that moment.
    /// </summary>
    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    /// <summary>
    /// Largest number with MaxItemLength digits. For example, a length of 5 gives 10^5 - 1 = 99999.
    /// </summary>
    public int MaxProceduralItemSeed =>
        (int) (Math.Pow(10, Global.SaveContainerWrapper.Database.Globals.Seeds.MaxItemLength) - 1);

    public EditorSaveSettlementViewModel (IDialogService dialogService)
    {
        _dialogService = dialogService;

        BuildCollection();

        foreach (FormatEnum format in libNOM.collect.SettlementCollection.SUPPORTED_FORMATS)
        {
            ExportTypes.Add(format.ToString());
        }

        // ExportTypes follows the order of SUPPORTED_FORMATS, and the last format is preselected.
        SelectedExportType = ExportTypes.Last();

        // Delivered on the UI thread, so RaiseCanExecuteChanged in the handler runs where the
        // view's bindings live.
        Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread);

        SetInternationalizationProperties();
    }

    private void BuildCollection ()
    {
        SettlementCollection.Clear();

        // Index() pairs each entry with its position in SettlementStatesV2. The wrapper gets that
        // position, not its place in SettlementCollection, so skipped entries leave gaps: if entry
        // 1 is skipped, the list holds wrappers 0 and 2.
        foreach (
            (int i, JToken settlement) in JObject.SelectTokens(
                $"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[*]"
            ).Index()
        )
        {
            // An entry is kept as soon as any stat is non-zero. An entry with no Stats at all
            // counts as all zero, because All on an empty sequence is true, so it is left out.
            if (
                !settlement.SelectTokens("Stats[*]").All(
                    stat => stat.Value<int>() == 0
                )
            )
            {
                SettlementCollection.Add(new(i));
            }
        }

        // Null when no entry passed the filter.
        SelectedSettlement = SettlementCollection.FirstOrDefault();
    }

    private void AddImage ()
    {
        // On Steam the dialog starts in the Steam userdata folder under Program Files (x86). On
        // every other platform it starts in Pictures.
        string initialDirectory =
            Global.Platform.PlatformEnum == PlatformEnum.Steam ? Path.Combine(
                                                                   Environment.GetFolderPath(
                                                                       Environment.SpecialFolder.ProgramFilesX86
                                                                   ), "Steam", "userdata"
                                                               )
                                                             : Environment.GetFolderPath(
                                                                 Environment.SpecialFolder.MyPictures
                                                             );

        VistaOpenFileDialog openFileDialog = new() {InitialDirectory = initialDirectory};

        // ShowDialog returns a nullable bool. Cancelling or closing the dialog leaves the preview
        // as it was.
        if (openFileDialog.ShowDialog() != true)
        {
            return;
        }

        // Get image from file and write it to database.
        BitmapSource image = Global.GetExternalImage(openFileDialog.FileName);

        // Crop image to center.
        int x = Math.Max(0, image.PixelWidth - image.PixelHeight) / 2;
        // For a 400x300 image: x = (400 - 300) / 2 = 50, y = 0 and length = 300, which gives the
        // centred 300x300 square. A square image gets both offsets 0.
        int y = Math.Max(0, image.PixelHeight - image.PixelWidth) / 2;
        int length = Math.Min(image.PixelWidth, image.PixelHeight);

        // The preview is stored as bytes on the wrapper's collection data. The raise that follows
        // makes bindings pick up the new image.
        SelectedSettlement.CollectionData.Preview = new CroppedBitmap(image, new(x, y, length, length)).ToByteArray();

        RaisePropertyChanged(nameof(SelectedSettlement));
    }

    private void DeleteSettlement ()
    {
        string caption = StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_CAPTION);

        // Only OK deletes. Cancel or closing the box leaves the save untouched.
        if (MessageBox.Show(StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_MESSAGE), caption, MessageBoxButton.OKCancel,
                            MessageBoxImage.Warning
            ) == MessageBoxResult.OK)
        {
            // Invalidate removes the entry, which moves the later ones down, so the list is built
            // again from the save.
            SelectedSettlement.Invalidate();
            BuildCollection();
        }
    }

    private void ExportCollection ()
    {
        // SelectedExportType holds one of the FormatEnum names from ExportTypes, so Parse turns it
        // back into the format.
        FormatEnum format = (FormatEnum) Enum.Parse(typeof(FormatEnum), SelectedExportType);

        // Self-sufficient and lets errors propagate upwards.
        SelectedSettlement.Export(JObject, format, Global.PATH_COLLECTION_SETTLEMENT);

        RaisePropertyChanged(nameof(SelectedSettlement));
    }

    private void GenerateSeed (string seedType)
    {
        // Only the parameter "Settlement" writes the new seed. Any other value changes nothing.
        string seed = Global.GetHexSeed();

        if (seedType == "Settlement")
        {
            SelectedSettlement.Seed = seed;
        }
    }

    private void OpenCollection ()
    {
        // Builds a query-style string such as type=Settlement&index=N, where N is the wrapper's
        // position in SettlementStatesV2.
        string parameter = $"type={nameof(CollectionTypeEnum.Settlement)}&index={SelectedSettlement.Index}";
        _dialogService.ShowDialog("CollectionDialog", new DialogParameters(parameter), null);

        // Always updates since you can export a empty settlement slot.
        BuildCollection();
        // Returns the index property to the first entry, which matches the FirstOrDefault pick
        // made by BuildCollection.
        SelectedSettlementIndex = 0;
    }

    private void OpenDiscord () { Global.OpenInWebBrowser("UriDiscordSharingSettlement"); }

    private void OpenJson ()
    {
        // Passes the JsonPath of the selected settlement's collection data, so the dialog is
        // pointed at that settlement's part of the save.
        string parameter = $"type=Save&path={SelectedSettlement.CollectionData.JsonPath}";
        _dialogService.ShowDialog("JsonDialog", new DialogParameters(parameter), null);
    }

    /// <summary>
    /// Re-queried whenever ModeAdvanced changes, through OnSettingsChangedEvent.
    /// </summary>
    private bool CanOpenJson () { return Settings.ModeAdvanced; }

    private void RemovePerk (string name)
    {
        // The perk setters ignore null (a perk box being refilled sends it), so an entry with the
        // empty id "^" clears the slot.
        TraitComboBoxMapper none = new() { Id = "^" };

        // Any other name leaves every perk untouched.
        switch (name)
        {
            case "Perk1":
                SelectedSettlement.Perk1Id = none;
                break;
            case "Perk2":
                SelectedSettlement.Perk2Id = none;
                break;
            case "Perk3":
                SelectedSettlement.Perk3Id = none;
                break;
            case "Perk4":
                SelectedSettlement.Perk4Id = none;
                break;
            case "Perk5":
                SelectedSettlement.Perk5Id = none;
                break;
            case "Perk6":
                SelectedSettlement.Perk6Id = none;
                break;
        }
    }

    private void OnSettingsChangedEvent (string propertyName)
    {
        // Changes to other settings are ignored here.
        if (propertyName == nameof(Settings.ModeAdvanced))
        {
            OpenJsonCommand.RaiseCanExecuteChanged();
        }
    }

    public override void SetInternationalizationProperties ()
    {
        // DecisionTypes holds the raw, untranslated names of SettlementJudgementTypeEnum in
        // declaration order.
        var tuples = Enum.GetNames<SettlementJudgementTypeEnum>().Index();

        // Only update if it's not the first creation.
        if (DecisionTypes.Any())
        {
            // Later calls write over positions 0 to n-1 instead of adding, so the list object the
            // view holds stays the same and does not grow.
            foreach ((int index, string name) in tuples)
            {
                DecisionTypes[index] = name;
            }
        }
        else
        {
            foreach ((_, string name) in tuples)
            {
                DecisionTypes.Add(name);
            }
        }
    }
}
