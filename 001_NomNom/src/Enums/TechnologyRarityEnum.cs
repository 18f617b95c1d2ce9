namespace NomNom.Enums;

/// <summary>
/// Only Always is named by callers; the numbers are not used.
/// </summary>
public enum TechnologyRarityEnum
{
    Always,
    Normal,
    Rare,
}
