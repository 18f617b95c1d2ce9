/*
 * Members number from zero in declaration order: Traders is 0 and Builders is 8.
 */
namespace NomNom.Enums;

public enum AlienRaceEnum
{
    Traders,
    Warriors,
    Explorers,
    Robots,
    Atlas,
    Diplomats,
    Exotics,
    None,
    Builders,
}
