namespace NomNom.Enums;

/// <summary>
/// The page the main window opens on. Settings stores the name; older versions stored a view's name as text (e.g.
/// "Manager view"), which App.Migration turns into these by cutting its last five characters.
/// </summary>
public enum LandingPageEnum
{
    About,
    Manager,
}
