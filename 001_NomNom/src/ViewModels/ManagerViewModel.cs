using System.Collections.ObjectModel;
using libNOM.io;
using libNOM.io.Enums;
using NomNom.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// The save manager: opens the platform folder of the settings, lists its slots with their containers and backups,
/// and runs the container operations and, through dialogs, the slot operations.
/// </summary>
public class ManagerViewModel : BindableBase
{
    private readonly IDialogService _dialogService;
    private readonly IRegionManager _regionManager;

    public ManagerViewModel(IDialogService dialogService, IRegionManager regionManager)
    {
        _dialogService = dialogService;
        _regionManager = regionManager;

        OpenCommand = new DelegateCommand(Open);
        LoadCommand = new DelegateCommand(Load);
        BackupCommand = new DelegateCommand(() => RunOnContainer(c => c.Exists, c => c.Backup()));
        RestoreCommand = new DelegateCommand(() => RunOnContainer(_ => SelectedBackup is not null, _ => SelectedBackup!.Write()));
        ReloadCommand = new DelegateCommand(() => RunOnContainer(_ => true, c => c.Reload()));
        ExportCommand = new DelegateCommand(() => RunOnContainer(c => c.Exists, c => c.Export()));
        WriteCommand = new DelegateCommand(() => RunOnContainer(c => c.Data.IsLoaded, c => c.Write()));
        SlotOperationCommand = new DelegateCommand<string>(operation => ShowSlotDialog("SlotOperationDialog", $"operation={operation}&"));
        TransferCommand = new DelegateCommand(() => ShowSlotDialog("SaveTransferDialog", string.Empty));

        // A platform opened before (the manager is shown again) stays, with the save loaded from it.
        if (Global.PlatformWrapper is null)
            Open();

        // A folder set in the welcome or settings dialog is shown and opened here.
        Global.EventAggregator.GetEvent<SavePathChangedEvent>().Subscribe(OnSavePathChanged, ThreadOption.UIThread);
    }

    private void OnSavePathChanged()
    {
        RaisePropertyChanged(nameof(PathSave));

        // Once a save is loaded, its platform stays until Open is pressed, so that the save is written where it was read.
        if (Global.SaveContainerWrapper is null)
            Open();
    }

    public PlatformEnum[] Platforms { get; } = Enum.GetValues<PlatformEnum>().Where(p => p != PlatformEnum.Unknown).ToArray();

    public PlatformEnum? SelectedPlatform
    {
        get => Settings.PreferredPlatform;
        set
        {
            Settings.PreferredPlatform = value;
            RaisePropertyChanged();
        }
    }

    public string? PathSave
    {
        get => Settings.PathSave;
        set
        {
            Settings.PathSave = value;
            RaisePropertyChanged();
        }
    }

    public ObservableCollection<SlotWrapper>? Slots => Global.PlatformWrapper?.Slots;

    public SlotWrapper? SelectedSlot
    {
        get;
        set => SetProperty(ref field, value);
    }

    public ContainerWrapper? SelectedContainer
    {
        get;
        set
        {
            SetProperty(ref field, value);
            RaisePropertyChanged(nameof(Backups));
        }
    }

    /// <summary>
    /// The backups of the selected container, newest first; writing one restores it.
    /// </summary>
    public List<ContainerWrapper>? Backups => SelectedContainer?.Backups.Select(b => new ContainerWrapper(b)).ToList();

    public ContainerWrapper? SelectedBackup { get; set; }

    public DelegateCommand OpenCommand { get; }

    public DelegateCommand LoadCommand { get; }

    public DelegateCommand BackupCommand { get; }

    public DelegateCommand RestoreCommand { get; }

    public DelegateCommand ReloadCommand { get; }

    public DelegateCommand ExportCommand { get; }

    public DelegateCommand WriteCommand { get; }

    public DelegateCommand<string> SlotOperationCommand { get; }

    public DelegateCommand TransferCommand { get; }

    private void Open()
    {
        if (SelectedPlatform is not { } platform || platform == PlatformEnum.Unknown || !Directory.Exists(PathSave))
            return;

        Global.Platform = new PlatformFolder(PathSave, platform);
        Global.PlatformWrapper = new PlatformWrapper(Global.Platform);
        Global.AccountContainer = Global.Platform.GetAccountContainer();
        RaisePropertyChanged(nameof(Slots));
    }

    private void Load()
    {
        if (SelectedContainer is not { IsCompatible: true } container)
            return;

        container.Load();
        Global.SaveContainerWrapper = container;
        if (Global.AccountContainer is not null)
            Global.Platform!.Load(Global.AccountContainer);

        // The shell's region.
        _regionManager.RequestNavigate("MainRegion", "EditorSaveView");
    }

    private void RunOnContainer(Func<ContainerWrapper, bool> canRun, Action<ContainerWrapper> run)
    {
        if (SelectedContainer is { } container && canRun(container))
        {
            run(container);
            RaisePropertyChanged(nameof(Backups));
        }
    }

    private void ShowSlotDialog(string name, string parameters)
    {
        if (SelectedSlot is not null)
            _dialogService.ShowDialog(name, new DialogParameters($"{parameters}index={SelectedSlot.Index}"), _ => RaisePropertyChanged(nameof(Backups)));
    }
}
