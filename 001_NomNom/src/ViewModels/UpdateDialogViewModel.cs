/*
 * Runs an update check whenever the dialog opens and turns its result into a translated status
 * line. OnDialogOpened hooks the static AutoUpdater result event and starts the check.
 * OnCheckForUpdate stores the result in _info, rebuilds Status and re-queries the download
 * command. OnDialogClosed unhooks the handler.
 */
using AutoUpdaterDotNET;
using NomNom.Interfaces;
using NomNom.Properties;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// Checks the update feed (the resource AutoUpdater.NET_Release) when opened and tells whether a newer version is there;
/// the download address is opened in the browser.
/// </summary>
public class UpdateDialogViewModel : DialogBase, IInternationalization
{
    private const string I18N_UPDATE_AVAILABLE = "UPDATE_AVAILABLE";
    private const string I18N_UPDATE_CHECKING = "UPDATE_CHECKING";
    private const string I18N_UPDATE_ERROR = "UPDATE_ERROR";
    private const string I18N_UPDATE_NONE = "UPDATE_NONE";

    /// <summary>
    /// Null until a result arrives; meanwhile Status shows the checking text and downloading stays
    /// disabled.
    /// </summary>
    private UpdateInfoEventArgs? _info;
    private DelegateCommand _commandDownload;

    protected override string I18N_WINDOW_TITLE { get; } = "UPDATE_DIALOG_TITLE";

    public string Status
    {
        get;
        private set => SetProperty(ref field, value);
    } = string.Empty;

    public UpdateDialogViewModel()
    {
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        SetInternationalizationProperties();
    }

    /// <summary>
    /// Runs only once a result reports an available update with a non-empty download address.
    /// </summary>
    public DelegateCommand CommandDownload => _commandDownload ?? (_commandDownload = new DelegateCommand(() => Global.OpenInWebBrowser(_info!.DownloadURL!), () => _info?.IsUpdateAvailable == true && !string.IsNullOrEmpty(_info.DownloadURL)));

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        AutoUpdater.CheckForUpdateEvent += OnCheckForUpdate;
        AutoUpdater.Start(Resources.AutoUpdater_NET_Release);
    }

    public override void OnDialogClosed()
    {
        // The event is static, so without this the closed dialog would go on receiving results.
        AutoUpdater.CheckForUpdateEvent -= OnCheckForUpdate;
    }

    private void OnCheckForUpdate(UpdateInfoEventArgs args)
    {
        _info = args;
        SetInternationalizationProperties();
        CommandDownload.RaiseCanExecuteChanged();
    }

    public override void SetInternationalizationProperties()
    {
        base.SetInternationalizationProperties();

        // Arms are tried in order, so a result with an Error shows the error text even if it also
        // reports an update.
        Status = _info switch
        {
            null => StaticI18N.GetTranslation(I18N_UPDATE_CHECKING),
            { Error: { } error } => StaticI18N.GetTranslation(I18N_UPDATE_ERROR, error.Message),
            { IsUpdateAvailable: true } => StaticI18N.GetTranslation(I18N_UPDATE_AVAILABLE, _info.CurrentVersion!, _info.InstalledVersion),
            _ => StaticI18N.GetTranslation(I18N_UPDATE_NONE, _info.InstalledVersion),
        };
    }
}
