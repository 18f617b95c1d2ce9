using NomNom.Interfaces;

namespace NomNom.ViewModels;

/// <summary>
/// The program's version; the links are resource keys that the view opens through Global.OpenInWebBrowser.
/// </summary>
public class AboutDialogViewModel : DialogBase, IInternationalization
{
    protected override string I18N_WINDOW_TITLE { get; } = "ABOUT_DIALOG_TITLE";

    public string Version { get; } = Global.AssemblyInformationalVersion;

    public AboutDialogViewModel()
    {
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        SetInternationalizationProperties();
    }
}
