/*
 * Edits the companions stored in the loaded save and their collection entries. BuildCollection
 * reads the Pets array under the current save context, creates one CompanionWrapper per array
 * index and selects the first one. The selected companion drives the biome, type, preview image,
 * seed, delete and export actions, all of which act on it. The collection and raw-JSON dialogs are
 * opened through Prism's dialog service, and the wrapper list is rebuilt after the collection
 * dialog closes. The JSON command's availability follows the advanced-mode setting through a
 * settings-changed subscription, and the biome and type labels are filled by
 * SetInternationalizationProperties.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Models;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using libNOM.collect;
using libNOM.collect.Enums;

namespace NomNom.ViewModels;

public class EditorSaveCompanionViewModel : ModelsBase
{
    private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_COMPANION_CONFIRM_CAPTION";
    private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_COMPANION_CONFIRM_MESSAGE";

    private DelegateCommand _commandAddImage;
    private DelegateCommand _commandDeleteCompanion;
    private DelegateCommand _commandDeleteAccessory;
    private DelegateCommand _commandExportCollection;
    private DelegateCommand<string> _commandGenerateSeed;
    private DelegateCommand _commandOpenCollection;
    private DelegateCommand _commandOpenDiscord;
    private DelegateCommand _commandOpenJson;
    private readonly IDialogService _dialogService;
    private CompanionWrapper _selectedCompanion;
    private int _selectedCompanionIndex;

    /// <summary>
    /// Besides storing the value, raises change notification for every property derived from the
    /// selection, so bound controls read them again. SelectedCompanionIndex is notified but not
    /// changed here.
    /// </summary>
    public CompanionWrapper SelectedCompanion
    {
        get => _selectedCompanion;
        set
        {
            SetProperty(ref _selectedCompanion, value);
            RaisePropertyChanged("SelectedCompanionIndex");
            RaisePropertyChanged("SelectedBiomeIndex");
            RaisePropertyChanged("SelectedTypeIndex");
            RaisePropertyChanged("HasCollectionData");
        }
    }
    public int SelectedCompanionIndex
    {
        get => _selectedCompanionIndex;
        set => SetProperty(ref _selectedCompanionIndex, value);
    }

    public string SelectedExportType { get; set; }

    public int SelectedBiomeIndex
    {
        // Returns -1 when nothing is selected, which WPF selectors treat as no selected item. The
        // setters write through to the companion without a null check, so they expect a selection.
        get => SelectedCompanion?.Biome ?? -1;
        set
        {
            SelectedCompanion.Biome = value;
            RaisePropertyChanged("SelectedBiomeIndex");
        }
    }

    public int SelectedTypeIndex
    {
        get => SelectedCompanion?.Type ?? -1;
        set
        {
            SelectedCompanion.Type = value;
            RaisePropertyChanged("SelectedTypeIndex");
        }
    }
    /// <summary>
    /// Each command is created on first access and cached in its field, so every binding gets the
    /// same instance.
    /// </summary>
    public DelegateCommand DeleteCompanionCommand => _commandDeleteCompanion ??= new DelegateCommand(DeleteCompanion);
    public DelegateCommand<string> GenerateSeedCommand => _commandGenerateSeed ??= new DelegateCommand<string>(GenerateSeed);
    public DelegateCommand ResetCompanionAccessoryCustomisationCommand => _commandDeleteAccessory ??= new DelegateCommand(ResetCompanionAccessoryCustomisation);
    public DelegateCommand CommandAddImage => _commandAddImage ??= new DelegateCommand(AddImage);
    public DelegateCommand CommandExportCollection => _commandExportCollection ??= new DelegateCommand(ExportCollection);
    public DelegateCommand CommandOpenCollection => _commandOpenCollection ??= new DelegateCommand(OpenCollection);
    public DelegateCommand CommandOpenDiscord => _commandOpenDiscord ??= new DelegateCommand(OpenDiscord);
    public DelegateCommand OpenJsonCommand => _commandOpenJson ??= new DelegateCommand(OpenJson, CanOpenJson);

    /// <summary>
    /// Fetched again from the save container on every access.
    /// </summary>
    private static JObject JObject => Global.SaveContainer.GetJsonObject();
    public bool ShowFur => Global.SaveContainer.IsVersion350Prisms;
    public bool ShowBattle => Global.SaveContainer.IsVersion630XenoArena;
    // False outside the Main context, where the wrappers get no collection data.
    public bool HasCollectionData => SelectedCompanion?.CollectionData is not null;
    public ObservableCollection<CompanionWrapper> CompanionCollection { get; } = [];
    public ObservableCollection<string> ExportTypes { get; } = [];
    public List<string> Biomes { get; } = [];
    public List<string> Types { get; } = [];

    public EditorSaveCompanionViewModel(IDialogService dialogService)
    {
        // The last supported format becomes the preselected export type. Settings-changed handlers
        // are invoked on the UI thread.
        _dialogService = dialogService;

        BuildCollection();
        foreach (var fmt in libNOM.collect.CompanionCollection.SUPPORTED_FORMATS) ExportTypes.Add(fmt.ToString());
        SelectedExportType = ExportTypes.Last();

        Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread);
        SetInternationalizationProperties();
    }

    private void BuildCollection()
    {
        CompanionCollection.Clear();
        // Only each element's position is used: a wrapper is created from its index into Pets. An
        // empty or missing array leaves the list empty and the selection null.
        foreach (var (idx, _) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.Pets[*]").Index())
        {
            CompanionCollection.Add(new CompanionWrapper(idx));
        }
        SelectedCompanion = CompanionCollection.FirstOrDefault();
    }

    private void AddImage()
    {
        // On Steam the dialog starts in Steam's userdata folder under Program Files (x86); on
        // every other platform it starts in My Pictures.
        var initialDirectory = Global.Platform.PlatformEnum switch
        {
            libNOM.io.Enums.PlatformEnum.Steam => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata"),
            _ => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
        };

        VistaOpenFileDialog dialog = new()
        {
            InitialDirectory = initialDirectory
        };

        // Cancelling or closing the dialog returns without touching the companion.
        if (dialog.ShowDialog() != true) return;

        var src = Global.GetExternalImage(dialog.FileName);
        // Crops the largest centred square. Example: 1920x1080 gives x = 420, y = max(0, -420) = 0
        // and size = 1080, so 420 columns are cut from each side. Integer division puts an odd
        // leftover pixel on the right or bottom; 101x100 keeps columns 0 to 99.
        var x = Math.Max(0, (src.PixelWidth - src.PixelHeight) / 2);
        var y = Math.Max(0, (src.PixelHeight - src.PixelWidth) / 2);
        var size = Math.Min(src.PixelWidth, src.PixelHeight);
        // Requires CollectionData to be present. Notifying SelectedCompanion makes bindings read
        // the new preview.
        SelectedCompanion.CollectionData.Preview = new CroppedBitmap(src, new Int32Rect(x, y, size, size)).ToByteArray();
        RaisePropertyChanged("SelectedCompanion");
    }

    private void DeleteCompanion()
    {
        // Asks for confirmation first. Only OK invalidates the companion, and nothing happens when
        // none is selected. The wrapper list is not rebuilt here.
        var caption = StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_CAPTION);
        var result = MessageBox.Show(StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_MESSAGE), caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
        if (result == MessageBoxResult.OK) SelectedCompanion?.Invalidate();
    }

    private void ExportCollection()
    {
        // Parses the chosen name back into FormatEnum. Enum.Parse throws for any name that is not
        // a member.
        var fmt = (FormatEnum)Enum.Parse(typeof(FormatEnum), SelectedExportType);
        SelectedCompanion.Export(JObject, fmt, Global.PATH_COLLECTION_COMPANION);
        RaisePropertyChanged("SelectedCompanion");
    }

    private void GenerateSeed(string seedType)
    {
        // One new seed is made per call. The command parameter names the property to set, and an
        // unknown name discards the seed.
        var seed = Global.GetHexSeed();
        switch (seedType)
        {
            case "SeedBoneScale":
                SelectedCompanion.SeedBoneScale = seed;
                break;
            case "SeedColourBase":
                SelectedCompanion.SeedColourBase = seed;
                break;
            case "SeedCreature":
                SelectedCompanion.SeedCreature = seed;
                break;
            case "SeedCreatureSecondary":
                SelectedCompanion.SeedCreatureSecondary = seed;
                break;
            case "SeedGenus":
                SelectedCompanion.SeedGenus = seed;
                break;
            case "SeedSpecies":
                SelectedCompanion.SeedSpecies = seed;
                break;
        }
    }

    private void OpenCollection()
    {
        // The query string becomes the dialog's parameters. Prism's ShowDialog is modal, so the
        // rebuild below runs only after the dialog closes.
        var query = $"type=Companion&index={SelectedCompanion.Index}";
        DialogParameters parameters = new DialogParameters(query);
        _dialogService.ShowDialog("CollectionDialog", parameters, null);

        // BuildCollection resets the selection to the first companion, so the earlier index is
        // saved and written back afterwards.
        var idx = SelectedCompanionIndex;
        BuildCollection();
        SelectedCompanionIndex = idx;
    }

    private void OpenDiscord()
    {
        // Keeps the first character of CreatureID and lower-cases the rest, so "ABC1" becomes
        // "Abc1". CreatureID must have at least one character. The result is appended to the key
        // passed to OpenInWebBrowser.
        var hexcid = $"{SelectedCompanion.CreatureID[0]}{SelectedCompanion.CreatureID[1..].ToLowerInvariant()}";
        Global.OpenInWebBrowser($"UriDiscordSharingPet{hexcid}");
    }

    private void OpenJson()
    {
        var query = $"type=Save&path={SelectedCompanion.CollectionData.JsonPath}";
        DialogParameters parameters = new DialogParameters(query);
        _dialogService.ShowDialog("JsonDialog", parameters, null);
    }

    /// <summary>
    /// Availability follows the advanced-mode setting; OnSettingsChangedEvent re-queries it
    /// whenever that setting changes.
    /// </summary>
    private bool CanOpenJson() => Settings.ModeAdvanced;

    private void ResetCompanionAccessoryCustomisation() => SelectedCompanion?.InvalidateAccessoryCustomisation();

    private void OnSettingsChangedEvent(string propertyName)
    {
        if (propertyName == "ModeAdvanced") OpenJsonCommand.RaiseCanExecuteChanged();
    }

    public override void SetInternationalizationProperties()
    {
        // The first call fills Biomes and Types with Add. Later calls overwrite the entries by
        // index and keep the same list instances, which assumes each list still holds exactly one
        // entry per enum name.
        var biomes = Enum.GetNames<BiomeEnum>().Index();
        if (Biomes.Any())
        {
            foreach (var (i, b) in biomes)
            {
                // Three biome names map to different translation keys. For example, the name
                // "Barren" looks up "UI_PET_CLIMATE_DUST" and is shown as "<translation>
                // (Barren)".
                string short_b = b.ToUpperInvariant() switch
                {
                    "SCORCHED" => "HOT",
                    "RADIOACTIVE" => "RADIO",
                    "BARREN" => "DUST",
                    _ => b.ToUpperInvariant()
                };
                Biomes[i] = $"{StaticI18N.GetTranslation($"UI_PET_CLIMATE_{short_b}")} ({b})";
            }
        }
        else
        {
            foreach (var (i, b) in biomes)
            {
                string short_b = b.ToUpperInvariant() switch
                {
                    "SCORCHED" => "HOT",
                    "RADIOACTIVE" => "RADIO",
                    "BARREN" => "DUST",
                    _ => b.ToUpperInvariant()
                };
                Biomes.Add($"{StaticI18N.GetTranslation($"UI_PET_CLIMATE_{short_b}")} ({b})");
            }
        }

        var types = Enum.GetNames<CreatureTypeEnum>().Index();
        if (Types.Any())
        {
            // Creature type names are used directly as translation keys, without the climate
            // prefix or the name suffix used for biomes.
            foreach (var (i, t) in types) Types[i] = StaticI18N.GetTranslation(t);
        }
        else
        {
            foreach (var (i, t) in types) Types.Add(StaticI18N.GetTranslation(t));
        }

    }
}
