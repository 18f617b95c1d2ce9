namespace NomNom.Enums;

/// <summary>
/// Names are the save's BaseType.PersistentBaseTypes strings, translation keys and Discord resource
/// suffixes. Values are positions in the base type list, which is built from the names in this
/// order.
/// </summary>
public enum PersistentBaseTypesEnum
{
    HomePlanetBase,
    FreighterBase,
    ExternalPlanetBase,
}
