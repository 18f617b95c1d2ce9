namespace NomNom.Enums;

/// <summary>
/// The value indexes SettlementStat.PerkStatStrengthValues, and names starting with "Negative"
/// mark negative changes. Callers name no member.
/// </summary>
public enum SettlementStatStrengthEnum
{
    Small,
    Medium,
    Large,
    NegativeSmall,
    NegativeMedium,
    NegativeLarge,
}
