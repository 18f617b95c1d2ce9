namespace NomNom.Enums;

/// <summary>
/// The save's SpawnStateData.LastKnownPlayerState names, also translation keys. Values must run 0, 1, 2... as
/// positions in the player state list; travel writes value 1, the player in the ship.
/// </summary>
public enum LastKnownPlayerStateEnum
{
    AboardFleet,
    InShip,
    OnFoot,
}
