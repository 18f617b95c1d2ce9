namespace NomNom.Enums;

/// <summary>
/// Settings stores the name; the numbers are not used.
/// </summary>
public enum LandingPageEnum
{
    About,
}
