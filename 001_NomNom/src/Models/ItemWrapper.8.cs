using System;

namespace NomNom.Models;

/// <summary>
/// Create a model around the game data.
/// </summary>
public partial class ItemWrapper : ModelsBase
{
    /// <summary>
    /// Technologies repeat only when procedural, with unspecified base stat (any case), or
    /// obsolete.
    /// </summary>
    public bool CanInstallMultiple { get => IsProduct || IsSubstance || (IsTechnology && (IsProcedural || string.Equals(Data.BaseStat, UNSPECIFIED, StringComparison.OrdinalIgnoreCase) || Id.Equals(ITEM_OBSOLETE, StringComparison.Ordinal))); }
}
