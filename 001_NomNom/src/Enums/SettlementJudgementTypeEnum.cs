namespace NomNom.Enums;

/// <summary>
/// Names are the save's SettlementJudgementType strings and the decision list entries, and values
/// are positions in that list. None is no pending decision; the others follow the database's
/// Settlements.JudgementTitles in order.
/// </summary>
public enum SettlementJudgementTypeEnum
{
    None,
    Conflict,
    Request,
    StrangerVisit,
    BrokenMachine,
}
