namespace NomNom.Enums;

/// <summary>
/// Settings stores the name. Values rise with what the editor allows: the starship editor shows
/// the legacy colour of alien ships only above None, so None must stay first.
/// </summary>
public enum RestrictionModeEnum
{
    None,
    Survival,
    Sandbox,
    Modding,
}
