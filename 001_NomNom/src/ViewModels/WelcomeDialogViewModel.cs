using NomNom.Interfaces;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// Shown on the first start: asks where the saves are; once closed, it is not shown again.
/// </summary>
public class WelcomeDialogViewModel : DialogBase, IInternationalization
{
    private DelegateCommand _commandOkay;

    protected override string I18N_WINDOW_TITLE { get; } = "WELCOME_DIALOG_TITLE";

    public string? PathSave
    {
        get => Settings.PathSave;
        set => Settings.PathSave = value;
    }

    public WelcomeDialogViewModel()
    {
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        SetInternationalizationProperties();
    }

    public DelegateCommand CommandOkay => _commandOkay ?? (_commandOkay = new DelegateCommand(() => CloseDialog(ButtonResult.OK)));

    public override void OnDialogClosed()
    {
        Settings.WelcomeFlag = false;
    }
}
