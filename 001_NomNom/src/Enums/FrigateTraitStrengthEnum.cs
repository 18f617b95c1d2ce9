namespace NomNom.Enums;

/// <summary>
/// The value indexes FrigateStat.Alterations, and names starting with "Negative" mark negative
/// traits. Callers name only Primary.
/// </summary>
public enum FrigateTraitStrengthEnum
{
    Primary,
    Small,
    Medium,
    Large,
    NegativeSmall,
    NegativeMedium,
    NegativeLarge,
}
