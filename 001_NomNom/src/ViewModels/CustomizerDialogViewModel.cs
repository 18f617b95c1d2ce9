using NomNom.Properties;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// Shows the type and seed of the object it was opened for, with a link to the customizer page for them.
/// </summary>
public class CustomizerDialogViewModel : DialogBase
{
    private string _seed;
    private string _type;

    public string CustomizerUri => $"{Resources.UriCustomizerPage}?type={Type}&seed={Seed}";
    public string Seed
    {
        get => _seed;
        private set => SetProperty(ref _seed, value);
    }
    public string Type
    {
        get => _type;
        private set => SetProperty(ref _type, value);
    }
    protected override string I18N_WINDOW_TITLE { get; } = "CUSTOMIZER_DIALOG_TITLE";

    public CustomizerDialogViewModel()
    {
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        SetInternationalizationProperties();
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        Type = parameters.GetValue<string>("type");
        Seed = parameters.GetValue<string>("seed");
        RaisePropertyChanged(nameof(CustomizerUri));
    }
}
