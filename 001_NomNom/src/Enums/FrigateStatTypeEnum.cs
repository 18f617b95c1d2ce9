namespace NomNom.Enums;

/// <summary>
/// Keys of the database's Frigates.Stats and trait types. Kept in the order of the save's frigate
/// Stats array; the numbers are not used.
/// </summary>
public enum FrigateStatTypeEnum
{
    Combat,
    Exploration,
    Mining,
    Diplomatic,
    FuelCapacity,
}
