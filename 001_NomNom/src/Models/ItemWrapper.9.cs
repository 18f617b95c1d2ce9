using libNOM.io.Services;
using NomNom.Services;
using Console = System.Diagnostics.Debug;

namespace NomNom.Models;

public partial class ItemWrapper : ModelsBase
{
    // Properties ------------------------------------------------------------------------

    public bool IsChargeable =>
        (bool)(IsSubstance || (IsProduct && Data.StackMultiplier > 0) ||
               IsTechnology && Data.IsChargeable);

    public bool IsProcedural => IsProceduralProduct || IsProceduralTechnology;

    public bool IsProceduralProduct => IsProduct && Data.IsProcedural;

    public bool IsProceduralTechnology => IsTechnology && Data.IsProcedural;

    public string Color => IsFamiliar ? Data.Colour : System.Drawing.Color.Transparent.Name;

    public string CategoryRaw =>
        IsFamiliar
            ? IsProceduralTechnology
                ? I18N_PROCEDURAL
                : Data.Category.ToString()
            : "Unknown";
}
