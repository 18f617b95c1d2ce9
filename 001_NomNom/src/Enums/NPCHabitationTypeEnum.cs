namespace NomNom.Enums;

/// <summary>
/// Each value is the worker's index in the save's NPCWorkers array.
/// </summary>
public enum NPCHabitationTypeEnum
{
    WeaponsExpert,
    Farmer,
    Builder,
    Vehicles,
    Scientist,
}
