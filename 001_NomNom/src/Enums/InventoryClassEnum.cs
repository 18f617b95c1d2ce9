namespace NomNom.Enums;

/// <summary>
/// C = 0 through S = 3. Class lists are built from the names in this order and bound by value,
/// and ints are cast back to the enum. Names are database keys and CLASS_ translation suffixes.
/// </summary>
public enum InventoryClassEnum
{
    C,
    B,
    A,
    S,
}
