namespace NomNom.Enums;

/// <summary>
/// Each value is a position in the database's Ships["Freighter"].Resources list, so the order must
/// follow that list. Names are translation keys and Discord resource suffixes.
/// </summary>
public enum FreighterSizeEnum
{
    Normal,
    Capital,
}
