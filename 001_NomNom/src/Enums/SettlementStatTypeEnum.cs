namespace NomNom.Enums;

/// <summary>
/// Population = 0 through Alert = 6. SettlementWrapper indexes its label table by the value, in the
/// order of the save's settlement Stats array.
/// </summary>
public enum SettlementStatTypeEnum
{
    Population,
    Happiness,
    Production,
    Upkeep,
    Sentinels,
    Debt,
    Alert,
}
