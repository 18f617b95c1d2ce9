using System.Windows.Input;
using NomNom.Enums;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// The shell: navigates the manager and the editors in the main region, writes the loaded save and opens the About,
/// Settings and Update dialogs.
/// </summary>
public class MainWindowViewModel : BindableBase
{
    private const string MAIN_REGION = "MainRegion";

    private readonly IDialogService _dialogService;
    private readonly IRegionManager _regionManager;
    private readonly EventHandler _requerySuggested;
    private DelegateCommand<string> _commandNavigate, _commandOpenDialog;
    private DelegateCommand _commandWrite;

    public string Title { get; } = $"{Global.AssemblyTitle} {Global.AssemblyInformationalVersion}";

    public MainWindowViewModel(IDialogService dialogService, IRegionManager regionManager)
    {
        _dialogService = dialogService;
        _regionManager = regionManager;

        // WPF raises RequerySuggested after user input (it holds the handler weakly, hence the field): the editors and
        // the write become available once the manager has loaded a save or its account.
        _requerySuggested = (_, _) =>
        {
            CommandNavigate.RaiseCanExecuteChanged();
            CommandWrite.RaiseCanExecuteChanged();
        };
        CommandManager.RequerySuggested += _requerySuggested;
    }

    /// <summary>
    /// Called once the window is shown: the landing page, and the welcome dialog on the first start.
    /// </summary>
    public void Start()
    {
        _regionManager.RequestNavigate(MAIN_REGION, "ManagerView");

        if (Settings.WelcomeFlag)
            OpenDialog("WelcomeDialog");

        if (Settings.LandingPage == LandingPageEnum.About)
            OpenDialog("AboutDialog");
    }

    public DelegateCommand<string> CommandNavigate => _commandNavigate ?? (_commandNavigate = new DelegateCommand<string>(view => _regionManager.RequestNavigate(MAIN_REGION, view), CanNavigate));
    private static bool CanNavigate(string view) => view switch
    {
        "EditorSaveView" => Global.SaveContainer?.IsLoaded == true,
        "EditorAccountView" => Global.AccountContainer?.IsLoaded == true,
        _ => true,
    };

    public DelegateCommand<string> CommandOpenDialog => _commandOpenDialog ?? (_commandOpenDialog = new DelegateCommand<string>(OpenDialog));
    private void OpenDialog(string name)
    {
        _dialogService.ShowDialog(name, new DialogParameters());
    }

    public DelegateCommand CommandWrite => _commandWrite ?? (_commandWrite = new DelegateCommand(Global.Write, () => Global.SaveContainer?.IsLoaded == true || Global.AccountContainer?.IsLoaded == true));
}
