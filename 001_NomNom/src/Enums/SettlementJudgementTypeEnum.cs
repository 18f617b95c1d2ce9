namespace NomNom.Enums;

/// <summary>
/// Names are the save's SettlementJudgementType strings and the decision list entries, and values
/// are positions in that list. Callers name no member.
/// </summary>
public enum SettlementJudgementTypeEnum
{
}
