/*
 * Backs the squadron pilot editor. It lists every entry under SquadronPilots in the save's JSON
 * for the active context, one wrapper per position, and tracks the selected pilot. Its commands
 * set seeds, add a preview image, export, open the collection dialog, delete, and show the raw
 * JSON. No entry is filtered out, and SelectedPilot is null when there are no pilots;
 * IsPilotSelected and HasCollectionData report that state to the view. Deleting only invalidates
 * the selected wrapper and keeps the list. Closing the collection dialog rebuilds the list and
 * restores the earlier index. The advanced-mode setting drives both the JSON command and ShowRaw
 * through the settings-changed event, while rank, ship and pilot-type names are translated from
 * enum names.
 */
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
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NomNom.ViewModels;

public class EditorSaveSquadronViewModel : ModelsBase
{
    private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_PILOT_CONFIRM_CAPTION";

    private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_PILOT_CONFIRM_MESSAGE";

    private DelegateCommand _commandDeletePilot;

    private DelegateCommand<string> _commandGenerateSeed;

    private DelegateCommand _commandAddImage;

    private DelegateCommand? _commandExportCollection;

    private DelegateCommand _commandOpenCollection;

    private DelegateCommand _commandOpenDiscord;

    private DelegateCommand _commandOpenJson;

    private readonly IDialogService _dialogService;

    public ObservableCollection<PilotWrapper> PilotCollection { get; } = [];

    public ObservableCollection<string> ExportTypes { get; } = [];

    public PilotWrapper? SelectedPilot
    {
        get;
        set
        {
            // SetProperty announces SelectedPilot only on a change. The two derived flags depend
            // on it and are announced on every set.
            SetProperty(ref field, value);
            RaisePropertyChanged(nameof(HasCollectionData));
            RaisePropertyChanged(nameof(IsPilotSelected));
        }
    }

    /// <summary>
    /// False when the save has no squadron pilots, which the pilot buttons need.
    /// </summary>
    public bool IsPilotSelected => SelectedPilot is not null;

    /// <summary>
    /// False outside the Main context, where the wrappers get no collection data.
    /// </summary>
    public bool HasCollectionData => SelectedPilot?.CollectionData is not null;

    public int SelectedPilotIndex
    {
        get;
        set => SetProperty(ref field, value);
    }

    public string SelectedExportType { get; set; }

    public DelegateCommand DeletePilotCommand => _commandDeletePilot ??= new DelegateCommand(DeletePilot);

    public DelegateCommand<string> GenerateSeedCommand =>
        _commandGenerateSeed ??= new DelegateCommand<string>(GenerateSeed);

    public DelegateCommand CommandAddImage => _commandAddImage ??= new DelegateCommand(AddImage);

    public DelegateCommand CommandExportCollection =>
        _commandExportCollection ??= new DelegateCommand(ExportCollection);

    public DelegateCommand CommandOpenCollection => _commandOpenCollection ??= new DelegateCommand(OpenCollection);

    public DelegateCommand CommandOpenDiscord => _commandOpenDiscord ??= new DelegateCommand(OpenDiscord);

    public DelegateCommand OpenJsonCommand =>
        _commandOpenJson ??= new DelegateCommand(OpenJson, CanOpenJson);

    public List<string> PilotTypes { get; } = [];

    public List<string> Ranks { get; } = [];

    public List<string> StarshipTypes { get; } = [];

    /// <summary>
    /// Asked from the save container on every access rather than cached here.
    /// </summary>
    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    /// <summary>
    /// Has no setter of its own, so OnSettingsChangedEvent re-announces it when ModeAdvanced
    /// changes.
    /// </summary>
    public bool ShowRaw => Settings.ModeAdvanced;

    public EditorSaveSquadronViewModel (IDialogService dialogService)
    {
        _dialogService = dialogService;

        BuildCollection();

        // ExportTypes follows the order of SquadronPilotCollection.SUPPORTED_FORMATS, and the last
        // entry is preselected.
        foreach (FormatEnum format in SquadronPilotCollection.SUPPORTED_FORMATS)
        {
            ExportTypes.Add(format.ToString());
        }

        SelectedExportType = ExportTypes.Last();

        // Delivered on the UI thread, where the command and property notifications in the handler
        // are raised.
        Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread);

        SetInternationalizationProperties();
    }

    private void BuildCollection ()
    {
        PilotCollection.Clear();

        // The tokens are only counted. Each wrapper gets its position in SquadronPilots, so a
        // pilot's place in PilotCollection equals its JSON index.
        foreach (
            (int i, JToken _) in JObject.SelectTokens(
                $"{Global.SaveContainerContext}.PlayerStateData.SquadronPilots[*]"
            ).Index()
        )
        {
            PilotCollection.Add(new(i));
        }

        // Null when SquadronPilots yields no entries, which turns both IsPilotSelected and
        // HasCollectionData false.
        SelectedPilot = PilotCollection.FirstOrDefault();
    }

    private void AddImage ()
    {
        // On Steam the dialog starts in the Steam userdata folder under Program Files (x86).
        // Elsewhere it starts in Pictures.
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

        // A null or false result, from Cancel or closing, leaves the preview as it was.
        if (openFileDialog.ShowDialog() != true)
        {
            return;
        }

        // Get image from file and write it to database.
        BitmapSource image = Global.GetExternalImage(openFileDialog.FileName);

        // Crop image to center.
        int x = Math.Max(0, image.PixelWidth - image.PixelHeight) / 2;
        // For a 300x500 image: x = 0, y = (500 - 300) / 2 = 100 and length = 300, so the middle
        // 300x300 square is kept.
        int y = Math.Max(0, image.PixelHeight - image.PixelWidth) / 2;
        int length = Math.Min(image.PixelWidth, image.PixelHeight);

        // Dereferences both SelectedPilot and its CollectionData, so it relies on
        // HasCollectionData being true.
        SelectedPilot.CollectionData.Preview = new CroppedBitmap(image, new(x, y, length, length)).ToByteArray();

        RaisePropertyChanged(nameof(SelectedPilot));
    }

    private void DeletePilot ()
    {
        string caption = StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_CAPTION);

        if (MessageBox.Show(StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_MESSAGE), caption, MessageBoxButton.OKCancel,
                            MessageBoxImage.Warning
            ) == MessageBoxResult.OK)
        {
            // Only OK reaches this. The list is not rebuilt: the same wrapper stays selected and
            // is re-announced so bindings re-read it.
            SelectedPilot.Invalidate();
            RaisePropertyChanged(nameof(SelectedPilot));
        }
    }

    private void GenerateSeed (string seedType)
    {
        string seed = Global.GetHexSeed();

        // seedType picks which of the three seeds receives the new value. Any other value changes
        // nothing.
        switch (seedType)
        {
            case "NPC":
                SelectedPilot.SeedCharacter = seed;

                return;
            case "Ship":
                SelectedPilot.SeedShip = seed;

                return;
            case "Traits":
                SelectedPilot.SeedTraits = seed;

                return;
        }
    }

    private void ExportCollection ()
    {
        // SelectedExportType holds one of the FormatEnum names from ExportTypes, so Parse maps it
        // back to the format.
        FormatEnum format = (FormatEnum) Enum.Parse(typeof(FormatEnum), SelectedExportType);

        // Self-sufficient and lets errors propagate upwards.
        SelectedPilot.Export(JObject, format, Global.PATH_COLLECTION_SQUADRON);

        RaisePropertyChanged(nameof(SelectedPilot));
    }

    private void OpenCollection ()
    {
        // Gives a string such as type=SquadronPilot&index=N, where N is the pilot's position in
        // SquadronPilots.
        string
            parameter = $"type={nameof(CollectionTypeEnum.SquadronPilot)}&index={SelectedPilot.Index}";
        _dialogService.ShowDialog("CollectionDialog", new DialogParameters(parameter), null);

        // Saves index before updating, since the collection might have shifted.
        int index = SelectedPilotIndex;
        BuildCollection();
        // BuildCollection has just selected the first pilot. Writing the saved number back returns
        // the index property to its value before the rebuild, for example 2 stays 2.
        SelectedPilotIndex = index;
    }

    private void OpenDiscord () { Global.OpenInWebBrowser("UriDiscordSharingSquadron"); }

    private void OpenJson ()
    {
        // Like AddImage, this needs SelectedPilot and its CollectionData to be non-null.
        string parameter = $"type=Save&path={SelectedPilot.CollectionData.JsonPath}";
        _dialogService.ShowDialog("JsonDialog", new DialogParameters(parameter), null);
    }

    /// <summary>
    /// Re-queried whenever ModeAdvanced changes, through OnSettingsChangedEvent.
    /// </summary>
    private bool CanOpenJson () { return Settings.ModeAdvanced; }

    private void OnSettingsChangedEvent (string propertyName)
    {
        // Changes to other settings are ignored.
        if (propertyName == nameof(Settings.ModeAdvanced))
        {
            OpenJsonCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowRaw));
        }
    }

    public override void SetInternationalizationProperties ()
    {
        // Each InventoryClassEnum name becomes a translation key with the prefix CLASS_, in
        // declaration order.
        var ranks = Enum.GetNames<InventoryClassEnum>().Index();

        // Only update if it's not the first creation.
        if (Ranks.Any())
        {
            // Later calls overwrite each position in place, so the list object bound by the view
            // stays the same and does not grow.
            foreach ((int index, string name) in ranks)
            {
                Ranks[index] = StaticI18N.GetTranslation($"CLASS_{name}");
            }
        }
        else
        {
            foreach ((_, string name) in ranks)
            {
                Ranks.Add(StaticI18N.GetTranslation($"CLASS_{name}"));
            }
        }

        // The range [1..^1] drops the first and last names. With six names, positions 1 to 4
        // remain, so StarshipTypes gets four entries and StarshipTypes[0] is the enum's second
        // name.
        var ships = Enum.GetNames<ShipClassEnum>()[1..^1].Index();

        // Only update if it's not the first creation.
        if (StarshipTypes.Any())
        {
            foreach ((int index, string name) in ships)
            {
                StarshipTypes[index] = StaticI18N.GetTranslation($"SHIP_{name}");
            }
        }
        else
        {
            foreach ((_, string name) in ships)
            {
                StarshipTypes.Add(StaticI18N.GetTranslation($"SHIP_{name}"));
            }
        }

        // Keeps only the first three AlienRaceEnum names. Each is translated with the prefix RACE_
        // and written in place on later calls.
        var races = Enum.GetNames<AlienRaceEnum>()[..3].Index();

        // Only update if it's not the first creation.
        if (PilotTypes.Any())
        {
            foreach ((int index, string name) in races)
            {
                PilotTypes[index] = StaticI18N.GetTranslation($"RACE_{name}");
            }
        }
        else
        {
            foreach ((_, string name) in races)
            {
                PilotTypes.Add(StaticI18N.GetTranslation($"RACE_{name}"));
            }
        }
    }
}
