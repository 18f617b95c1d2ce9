namespace NomNom.Enums;

/// <summary>
/// Base stat of a technology. Only Unspecified is named by callers (ItemWrapper compares the name);
/// the numbers are not used.
/// </summary>
public enum StatsTypeEnum
{
    Unspecified,
}
