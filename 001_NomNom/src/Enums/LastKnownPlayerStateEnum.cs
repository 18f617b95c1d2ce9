namespace NomNom.Enums;

/// <summary>
/// Values must run 0, 1, 2... as positions in the player state list, and travel writes value 1.
/// State1 is a placeholder for that value; the callers do not show its save name.
/// </summary>
public enum LastKnownPlayerStateEnum
{
    AboardFleet,
    State1,
}
