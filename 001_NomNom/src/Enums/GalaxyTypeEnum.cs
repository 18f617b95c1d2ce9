namespace NomNom.Enums;

/// <summary>
/// Names are translation keys and the galaxy types the discovery view colours; the numbers are not
/// used.
/// </summary>
public enum GalaxyTypeEnum
{
    Empty,
    Harsh,
    Lush,
}
