using System.Collections.Generic;
using NomNom.Models.Database;

namespace NomNom
{
    /// <summary>
    /// The game data as Global.GetDatabase() hands it out; Models.Database.Record implements it.
    /// Dictionary keys are ids without their leading '^'.
    /// </summary>
    public interface IDatabase
    {
        Galaxy[] Galaxies { get; }

        Globals Globals { get; }

        Dictionary<string, LeveledStat> LeveledStats { get; }

        Dictionary<string, Product> Products { get; }

        Dictionary<string, Recipe> Recipes { get; }

        Dictionary<string, WordGroup> Speech { get; }

        Dictionary<string, Substance> Substances { get; }

        Dictionary<string, Technology> Technologies { get; }

        Dictionary<string, Title> Titles { get; }

        Dictionary<string, Wiki> Wiki { get; }
    }
}
