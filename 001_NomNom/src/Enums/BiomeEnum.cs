/*
 * Members number from zero in declaration order, so All is 16.
 */
namespace NomNom.Enums;

public enum BiomeEnum
{
    Lush,
    Toxic,
    Scorched,
    Radioactive,
    Frozen,
    Barren,
    Dead,
    Weird,
    Red,
    Green,
    Blue,
    Test,
    Swamp,
    Lava,
    Waterworld,
    GasGiant,
    All,
}
