/*
 * Exposes the settings as properties that read and write Settings directly, with no backing
 * fields, so the dialog always shows the stored values. The choice lists come from
 * Global.CULTURES_SUPPORTED and from every value of the two enums. This class raises no
 * PropertyChanged of its own; any change notice comes from Settings or StaticI18N.
 */
using System.Globalization;
using NomNom.Enums;
using NomNom.Interfaces;

namespace NomNom.ViewModels;

/// <summary>
/// Each setter writes through Settings, whose setters store the value and announce the mode changes others follow
/// (SettingsChangedEvent; App resets the file log level on ModeDebug).
/// </summary>
public class SettingsDialogViewModel : DialogBase, IInternationalization
{
    protected override string I18N_WINDOW_TITLE { get; } = "SETTINGS_DIALOG_TITLE";

    public IEnumerable<string> Cultures { get; } = Global.CULTURES_SUPPORTED;

    public IEnumerable<LandingPageEnum> LandingPages { get; } = Enum.GetValues<LandingPageEnum>();

    public IEnumerable<RestrictionModeEnum> RestrictionModes { get; } = Enum.GetValues<RestrictionModeEnum>();

    public string Culture
    {
        // The getter shows the two-letter language name. The setter builds a CultureInfo from the
        // string and switches the culture through StaticI18N instead of writing Settings.
        get => Settings.Culture.TwoLetterISOLanguageName;
        set => StaticI18N.SwitchCulture(new CultureInfo(value));
    }

    public LandingPageEnum LandingPage
    {
        get => Settings.LandingPage;
        set => Settings.LandingPage = value;
    }

    public string? PathSave
    {
        get => Settings.PathSave;
        set => Settings.PathSave = value;
    }

    public string? PathCollection
    {
        get => Settings.PathCollection;
        set => Settings.PathCollection = value;
    }

    public int MaxBackupCount
    {
        get => Settings.MaxBackupCount;
        set => Settings.MaxBackupCount = value;
    }

    public double UnderfillInventoryPercentage
    {
        get => Settings.UnderfillInventoryPercentage;
        set => Settings.UnderfillInventoryPercentage = value;
    }

    public RestrictionModeEnum ModeRestriction
    {
        get => Settings.ModeRestriction;
        set => Settings.ModeRestriction = value;
    }

    public bool ModeAdvanced
    {
        get => Settings.ModeAdvanced;
        set => Settings.ModeAdvanced = value;
    }

    public bool ModeAutosave
    {
        get => Settings.ModeAutosave;
        set => Settings.ModeAutosave = value;
    }

    public bool ModeDebug
    {
        get => Settings.ModeDebug;
        set => Settings.ModeDebug = value;
    }

    public SettingsDialogViewModel()
    {
        // Subscribing to the culture switch keeps the window title translated after later switches
        // too.
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        // This sets the title for the culture in use now.
        SetInternationalizationProperties();
    }
}
