/*
 * Edits the multitools stored in the loaded save. It builds a list of WeaponWrapper entries from
 * the PlayerStateData.Multitools array under the current save context and selects the primary
 * entry, or the first one if none is primary. Most bound properties read and write through the
 * selected wrapper. Each change of weapon, class or type raises notifications for the dependent
 * values, including stat limits looked up in the database by type and class. Commands delete,
 * re-seed, promote, export, attach preview images and open dialogs or links, and a settings
 * subscription keeps advanced-mode controls in step.
 */
using Humanizer;
using libNOM.collect;
using libNOM.collect.Enums;
using libNOM.io.Enums;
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
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NomNom.ViewModels;

public class EditorSaveWeaponViewModel : ModelsBase
{
    #region BaseStat

    /// <summary>
    /// The three stat properties read 0 when nothing is selected, but their setters require a
    /// selected weapon and throw otherwise.
    /// </summary>
    public double BaseStatDamage
    {
        get => SelectedWeapon?.BaseStatDamage ?? 0;
        set => SelectedWeapon!.BaseStatDamage = value;
    }

    public double BaseStatMining
    {
        get => SelectedWeapon?.BaseStatMining ?? 0;
        set => SelectedWeapon!.BaseStatMining = value;
    }

    public double BaseStatScan
    {
        get => SelectedWeapon?.BaseStatScan ?? 0;
        set => SelectedWeapon!.BaseStatScan = value;
    }

    /// <summary>
    /// Each limit property runs a fresh lookup through GetBaseStatsLimits, so limits are 0 whenever
    /// no weapon is selected or its type is negative.
    /// </summary>
    public double BaseStatDamageMax => GetBaseStatsLimits(BASE_STAT_DAMAGE).MaxValue;

    public double BaseStatDamageMin => GetBaseStatsLimits(BASE_STAT_DAMAGE).MinValue;

    public double BaseStatMiningMax => GetBaseStatsLimits(BASE_STAT_MINING).MaxValue;

    public double BaseStatMiningMin => GetBaseStatsLimits(BASE_STAT_MINING).MinValue;

    public double BaseStatScanMax => GetBaseStatsLimits(BASE_STAT_SCAN).MaxValue;

    public double BaseStatScanMin => GetBaseStatsLimits(BASE_STAT_SCAN).MinValue;

    #endregion BaseStat

    /// <summary>
    /// Holds only the multitools that pass the seed check in BuildCollection, in save array order.
    /// </summary>
    public ObservableCollection<WeaponWrapper> WeaponCollection { get; } = [];

    /// <summary>
    /// Gates DeleteWeapon, so the last remaining entry can never be deleted.
    /// </summary>
    public bool HasMultipleInCollection => WeaponCollection.Count > 1;

    // False outside the Main context, where the wrappers get no collection data.
    public bool HasCollectionData => SelectedWeapon?.CollectionData is not null;

    public ObservableCollection<string> ExportTypes { get; } = [];

    public List<string> Classes { get; } = [];

    public List<string> Types { get; } = [];

    /// <summary>
    /// The index is recomputed from the collection on every assignment, so assigning null or a
    /// wrapper not in the list gives -1. All the forwarding properties are re-raised because each
    /// one reads from the new selection.
    /// </summary>
    public WeaponWrapper? SelectedWeapon
    {
        get => _selectedWeapon;
        set
        {
            _ = SetProperty(ref _selectedWeapon, value);
            _selectedWeaponIndex = WeaponCollection.IndexOf(value!);
            RaisePropertyChanged(nameof(SelectedWeaponIndex));
            RaisePropertyChanged(nameof(SelectedClassIndex));
            RaisePropertyChanged(nameof(SelectedTypeIndex));
            RaisePropertyChanged(nameof(TypeResource));
            RaisePropertyChanged(nameof(BaseStatDamageMax));
            RaisePropertyChanged(nameof(BaseStatDamage));
            RaisePropertyChanged(nameof(BaseStatDamageMin));
            RaisePropertyChanged(nameof(BaseStatMiningMax));
            RaisePropertyChanged(nameof(BaseStatMining));
            RaisePropertyChanged(nameof(BaseStatMiningMin));
            RaisePropertyChanged(nameof(BaseStatScanMax));
            RaisePropertyChanged(nameof(BaseStatScan));
            RaisePropertyChanged(nameof(BaseStatScanMin));
            RaisePropertyChanged(nameof(HasCollectionData));
        }
    }

    private WeaponWrapper? _selectedWeapon;

    /// <summary>
    /// Setting this only stores the number and notifies; it does not change SelectedWeapon here.
    /// </summary>
    public int SelectedWeaponIndex
    {
        get => _selectedWeaponIndex;
        set => SetProperty(ref _selectedWeaponIndex, value);
    }

    /// <summary>
    /// Stays -1 until BuildCollection selects something.
    /// </summary>
    private int _selectedWeaponIndex = -1;

    public string? SelectedExportType { get; set; }

    /// <summary>
    /// Reads -1 without a selection. A class change selects a different BaseStats entry, so the six
    /// limit properties are re-raised; the stat values themselves are left unchanged.
    /// </summary>
    public int SelectedClassIndex
    {
        get => SelectedWeapon?.Class ?? -1;
        set
        {
            SelectedWeapon!.Class = value;
            RaisePropertyChanged(nameof(BaseStatDamageMax));
            RaisePropertyChanged(nameof(BaseStatDamageMin));
            RaisePropertyChanged(nameof(BaseStatMiningMax));
            RaisePropertyChanged(nameof(BaseStatMiningMin));
            RaisePropertyChanged(nameof(BaseStatScanMax));
            RaisePropertyChanged(nameof(BaseStatScanMin));
        }
    }

    /// <summary>
    /// Type and TypeResource read the same wrapper state through different forms, so each setter
    /// re-raises the other along with the limits.
    /// </summary>
    public int SelectedTypeIndex
    {
        get => SelectedWeapon?.Type ?? -1;
        set
        {
            SelectedWeapon!.Type = value;
            RaisePropertyChanged(nameof(SelectedTypeIndex));
            RaisePropertyChanged(nameof(TypeResource));
            RaisePropertyChanged(nameof(BaseStatDamageMax));
            RaisePropertyChanged(nameof(BaseStatDamageMin));
            RaisePropertyChanged(nameof(BaseStatMiningMax));
            RaisePropertyChanged(nameof(BaseStatMiningMin));
            RaisePropertyChanged(nameof(BaseStatScanMax));
            RaisePropertyChanged(nameof(BaseStatScanMin));
        }
    }

    /// <summary>
    /// Raw type text for advanced editing; reads an empty string without a selection.
    /// </summary>
    public string TypeResource
    {
        get => SelectedWeapon?.TypeRaw ?? string.Empty;
        set
        {
            SelectedWeapon!.TypeRaw = value;
            RaisePropertyChanged(nameof(TypeResource));
            RaisePropertyChanged(nameof(SelectedTypeIndex));
            RaisePropertyChanged(nameof(BaseStatDamageMax));
            RaisePropertyChanged(nameof(BaseStatDamageMin));
            RaisePropertyChanged(nameof(BaseStatMiningMax));
            RaisePropertyChanged(nameof(BaseStatMiningMin));
            RaisePropertyChanged(nameof(BaseStatScanMax));
            RaisePropertyChanged(nameof(BaseStatScanMin));
        }
    }

    #region Commands

    /// <summary>
    /// Each command is created on first access and cached in its backing field, so bindings always
    /// get the same instance.
    /// </summary>
    public DelegateCommand DeleteWeaponCommand => _commandDeleteWeapon
        ??= new DelegateCommand(DeleteWeapon);

    public DelegateCommand<string?> GenerateSeedCommand => _commandGenerateSeed
        ??= new DelegateCommand<string?>(GenerateSeed);

    public DelegateCommand SetAsPrimaryCommand => _commandSetAsPrimary
        ??= new DelegateCommand(SetPrimaryWeapon);

    public DelegateCommand CommandAddImage => _commandAddImage
        ??= new DelegateCommand(AddImage);

    public DelegateCommand CommandExportCollection => _commandExportCollection
        ??= new DelegateCommand(ExportCollection);

    public DelegateCommand CommandOpenCollection => _commandOpenCollection
        ??= new DelegateCommand(OpenCollection);

    public DelegateCommand CommandOpenCustomizer => _commandOpenCustomizer
        ??= new DelegateCommand(OpenCustomizer);

    public DelegateCommand CommandOpenDiscord => _commandOpenDiscord
        ??= new DelegateCommand(OpenDiscord);

    /// <summary>
    /// Enabled only in advanced mode; OnSettingsChangedEvent re-evaluates it when that setting
    /// changes.
    /// </summary>
    public DelegateCommand OpenJsonCommand => _commandOpenJson
        ??= new DelegateCommand(OpenJson, CanOpenJson);

    #endregion Commands

    private const string I18N_DELETE_WEAPON_CONFIRM_CAPTION = "DELETE_WEAPON_CONFIRM_CAPTION";
    private const string I18N_DELETE_WEAPON_CONFIRM_MESSAGE = "DELETE_WEAPON_CONFIRM_MESSAGE";

    /// <summary>
    /// Keys into the per-class BaseStats dictionary used by GetBaseStatsLimits.
    /// </summary>
    private const string BASE_STAT_DAMAGE = "WEAPON_DAMAGE";
    private const string BASE_STAT_MINING = "WEAPON_MINING";
    private const string BASE_STAT_SCAN = "WEAPON_SCAN";

    private DelegateCommand? _commandAddImage;
    private DelegateCommand? _commandDeleteWeapon;
    private DelegateCommand? _commandExportCollection;
    private DelegateCommand<string?>? _commandGenerateSeed;
    private DelegateCommand? _commandOpenCollection;
    private DelegateCommand? _commandOpenCustomizer;
    private DelegateCommand? _commandOpenDiscord;
    private DelegateCommand? _commandOpenJson;
    private DelegateCommand? _commandSetAsPrimary;
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Fetched from the save container on every access; the null-forgiving operator assumes a save
    /// is loaded.
    /// </summary>
    private static JObject JObject => Global.SaveContainer.GetJsonObject()!;
    public bool AllowMultipleWeapons => Global.SaveContainer.IsVersion220Synthesis;
    public bool ShowRaw => Settings.ModeAdvanced;

    public long BASE_STAT_DAMAGE_MAX { get; } = 1000L;
    public long BASE_STAT_OTHERS_MAX { get; } = 671088479L;

    private int WeaponCount => WeaponCollection.Count;

    /// <summary>
    /// The collection is built first so a selection exists. SelectedExportType then defaults to the
    /// last supported format, and the settings subscription is made only after that setup.
    /// Translation runs last.
    /// </summary>
    public EditorSaveWeaponViewModel(IDialogService dialogService)
    {
        _dialogService = dialogService;

        BuildCollection();

        // Collect the supported export formats.
        foreach (var format in libNOM.collect.WeaponCollection.SUPPORTED_FORMATS)
        {
            ExportTypes.Add(format.ToString());
        }
        SelectedExportType = ExportTypes.Last();

        // Subscribe to events after all other operations are done.
        Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread);

        SetInternationalizationProperties();
    }

    /// <summary>
    /// Looks up the weapon entry by the type's enum name, then the base stats by the class's enum
    /// name, then the stat by id. A missing selection makes the lifted comparison false, and a
    /// negative type has no entry; both cases return zero limits.
    /// </summary>
    private BaseStat GetBaseStatsLimits(string id)
    {
        if (SelectedWeapon?.Type >= 0)
        {
            return Global.GetDatabase().Globals.Weapons[SelectedWeapon.Type.DenumerateTo<WeaponStatClassEnum>().ToString()]
               .BaseStats[SelectedWeapon.Class.DenumerateTo<InventoryClassEnum>().ToString()][id];
        }
        else
        {
            return new BaseStat
            {
                Id = id,
                MaxValue = 0L,
                MinValue = 0L,
            };
        }
    }

    /// <summary>
    /// The index comes from the whole Multitools array, skipped entries included, so wrappers keep
    /// their save positions. Example: if entries 0 and 2 have Seed[0] true and entry 1 does not,
    /// the wrappers get indices 0 and 2. An empty result selects null and the index becomes -1.
    /// </summary>
    private void BuildCollection()
    {
        WeaponCollection.Clear();
        var tokens = JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.Multitools[*]");

        foreach ((int index, var token) in tokens.Index())
        {
            // Entries without a Seed array give null here and are skipped.
            if (token.SelectToken("Seed[0]")?.Value<bool>() == true)
            {
                WeaponCollection.Add(new WeaponWrapper(index));
            }
        }

        SelectedWeapon = WeaponCollection.FirstOrDefault(w => w.IsPrimary) ?? WeaponCollection.FirstOrDefault();
    }

    /// <summary>
    /// Steam users start in the Steam userdata folder under Program Files (x86); other platforms
    /// start in Pictures. A cancelled dialog leaves everything unchanged.
    /// </summary>
    private void AddImage()
    {
        // Determine the directory
        var directory = Global.Platform.PlatformEnum == PlatformEnum.Steam
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata")
            : Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        // Open the dialog
        var ofd = new VistaOpenFileDialog
        {
            InitialDirectory = directory,
        };
        if (ofd.ShowDialog() != true)
        {
            return;
        }

        // Load the file as-is.
        var extImage = Global.GetExternalImage(ofd.FileName);
        // Center-crops to a square on the shorter side. Example: a 1920x1080 image gives x = (1920
        // - 1080) / 2 = 420, y = 0 and size = 1080, so columns 420 to 1499 are kept.
        var x = Math.Max(0, extImage.PixelWidth - extImage.PixelHeight) / 2;
        var y = Math.Max(0, extImage.PixelHeight - extImage.PixelWidth) / 2;
        var size = Math.Min(extImage.PixelWidth, extImage.PixelHeight);
        var croppedImage = new CroppedBitmap(extImage, new(x, y, size, size));

        // Needs CollectionData, which HasCollectionData reports. Re-raising SelectedWeapon makes
        // bindings on the wrapper re-read the new preview.
        SelectedWeapon!.CollectionData.Preview = croppedImage.ToByteArray();
        RaisePropertyChanged(nameof(SelectedWeapon));
    }

    /// <summary>
    /// The early return on a single entry guarantees that First(w != deleted) below always finds
    /// another wrapper. Nothing changes unless the user confirms with OK.
    /// </summary>
    private void DeleteWeapon()
    {
        if (!HasMultipleInCollection)
        {
            return;
        }

        var caption = StaticI18N.GetTranslation(I18N_DELETE_WEAPON_CONFIRM_CAPTION);
        var result = MessageBox.Show(
            StaticI18N.GetTranslation(I18N_DELETE_WEAPON_CONFIRM_MESSAGE)
            , caption
            , MessageBoxButton.OKCancel
            , MessageBoxImage.Warning);

        if (result == MessageBoxResult.OK)
        {
            // The index is captured before the selection moves, because RemoveAt must remove
            // the entry that was selected. IsPrimary is read before Invalidate points the wrapper
            // at the appended default multitool.
            var selectedWeaponIndex = SelectedWeaponIndex;
            var deleted = SelectedWeapon!;
            var isPrimary = deleted.IsPrimary;
            deleted.Invalidate(out var originalIndex);

            // The first other entry is selected before the deleted one leaves the list.
            SelectedWeapon = WeaponCollection.First(w => w != deleted);
            WeaponCollection.RemoveAt(selectedWeaponIndex);

            // Every remaining wrapper is given the save index of the removed multitool so it can
            // adjust its own stored index.
            foreach (var weapon in WeaponCollection)
            {
                weapon.RebuildIndex(originalIndex);
            }

            // Deleting the primary entry passes the primary role on to the new selection.
            if (isPrimary)
            {
                SetPrimaryWeapon();
            }
        }
    }

    /// <summary>
    /// The selected display string is turned back into a FormatEnum via Humanizer, and the export
    /// goes to the weapon collection path.
    /// </summary>
    private void ExportCollection()
    {
        SelectedWeapon!.Export(JObject, SelectedExportType.DehumanizeTo<FormatEnum>(), Global.PATH_COLLECTION_WEAPON);
        RaisePropertyChanged(nameof(SelectedWeapon));
    }

    /// <summary>
    /// Assigns a fresh hex seed; the "Name" variant also copies that seed into the name.
    /// </summary>
    private void GenerateSeed(string? variant)
    {
        SelectedWeapon!.Seed = Global.GetHexSeed();
        if (variant == "Name")
        {
            SelectedWeapon.Name = SelectedWeapon.Seed;
        }
    }

    private void OpenCollection()
    {
        // Passes the weapon type and the selected wrapper's save index to the collection dialog as
        // a query string.
        var query = $"type={nameof(CollectionTypeEnum.Weapon)}&index={SelectedWeapon!.Index}";
        _dialogService.ShowDialog("CollectionDialog", new DialogParameters(query), null);

        // Store and reassign selected weapon index after the collection dialog
        // changes it (and thus override the weapon selection).
        var originalIndex = SelectedWeaponIndex;
        // The dialog may change the save, so the list is rebuilt from the JSON, which resets the
        // selection to the primary or first entry.
        BuildCollection();
        SelectedWeaponIndex = originalIndex;
    }

    private void OpenCustomizer()
    {
        var query = $"type={nameof(CollectionTypeEnum.Weapon)}&seed={SelectedWeapon!.Seed}";
        _dialogService.ShowDialog("CustomizerDialog", new DialogParameters(query), null);
    }

    private void OpenDiscord()
    {
        // A negative type falls back to the All suffix; otherwise the type's enum name is used.
        // The resulting key is handed to OpenInWebBrowser.
        var suffix = SelectedWeapon!.Type < 0
            ? nameof(WeaponStatClassEnum.All)
            : SelectedWeapon.Type.DenumerateTo<WeaponStatClassEnum>().ToString();
        Global.OpenInWebBrowser($"UriDiscordSharingWeapon{suffix}");
    }

    private void OpenJson()
    {
        // Points the JSON dialog at the selected weapon's path inside the save.
        var query = $"type={CollectionTypeEnum.Save}&path={SelectedWeapon!.CollectionData.JsonPath}";
        _dialogService.ShowDialog("JsonDialog", new DialogParameters(query), null);
    }

    private bool CanOpenJson()
    {
        return Settings.ModeAdvanced;
    }

    private void SetPrimaryWeapon()
    {
        SelectedWeapon!.SetAsPrimary();
    }

    /// <summary>
    /// Only a ModeAdvanced change matters here: it updates the JSON command's enabled state and the
    /// raw-field visibility.
    /// </summary>
    private void OnSettingsChangedEvent(string propertyName)
    {
        if (propertyName == nameof(Settings.ModeAdvanced))
        {
            OpenJsonCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ShowRaw));
        }
    }

    /// <summary>
    /// The first call fills both lists. Later calls overwrite entries by index, so the lists keep
    /// their identity and count for bound controls, and positions stay aligned with the enum order
    /// used by SelectedClassIndex and SelectedTypeIndex.
    /// </summary>
    public override void SetInternationalizationProperties()
    {
        var inventoryClasses = Enum.GetNames<InventoryClassEnum>().Index();
        if (Classes.Any())
        {
            foreach ((int index, var className) in inventoryClasses)
            {
                Classes[index] = StaticI18N.GetTranslation($"CLASS_{className}");
            }
        }
        else
        {
            foreach ((_, var className) in inventoryClasses)
            {
                Classes.Add(StaticI18N.GetTranslation($"CLASS_{className}"));
            }
        }
        // The range [..^1] drops the final WeaponStatClassEnum name, so Types has one entry fewer
        // than the enum.
        var weaponTypes = Enum.GetNames<WeaponStatClassEnum>()[..^1].Index();
        if (Types.Any())
        {
            foreach ((int index, var weaponType) in weaponTypes)
            {
                Types[index] = StaticI18N.GetTranslation($"WEAPON_{weaponType}");
            }
        }
        else
        {
            foreach ((_, var weaponType) in weaponTypes)
            {
                Types.Add(StaticI18N.GetTranslation($"WEAPON_{weaponType}"));
            }
        }
    }
}
