namespace NomNom.Enums;

/// <summary>
/// Names are translation keys, and values are positions in the companion type list. Callers name no
/// member.
/// </summary>
public enum CreatureTypeEnum
{
}
