// Stand-in for libNOM.collect's item-to-collection link (the library is not served here).
using Newtonsoft.Json.Linq;

namespace libNOM.collect.Interfaces;

/// <summary>
/// What an item needs from the collection that made it.
/// </summary>
internal interface IItemOwner
{
    /// <summary>The collection's context key for the save now open, or null to search the save.</summary>
    string? Context { get; }

    /// <summary>Called after an item wrote a file, so a file in the collection's folder joins it.</summary>
    void OnExported(string path);

    /// <summary>Called after an item was written into a save, so the new save object keeps its preview and type.</summary>
    void OnImported(JToken key, int index, string context, CollectionItem source);
}
