namespace NomNom.Enums;

/// <summary>
/// Values are positions in the state list, which is built from the names in this order. Names are
/// translation keys.
/// </summary>
public enum FrigateStateEnum
{
    Idle,
    OnExpedition,
    AwaitingDebrief,
    Damaged,
}
