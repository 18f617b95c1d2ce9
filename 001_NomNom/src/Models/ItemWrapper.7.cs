using libNOM.io;
using libNOM.map;

namespace NomNom.Models;

public partial class ItemWrapper : ModelsBase
{
    public override void SetInternationalizationProperties()
    {
        if (IsFamiliar)
        {
            Category = StaticI18N.GetTranslation(Data.Category.ToString());
            CategoryWiki = IsWiki ? StaticI18N.GetTranslation(IsPortalGlyph ? "Glyph" : IsProduct ? Data.WikiCategory.ToString() : IsSubstance ? "Substance" : IsTechnology ? "Technology" : string.Empty) : string.Empty;
            Name = !string.IsNullOrEmpty(Data.Name) ? StaticI18N.GetTranslation(Data.Name) : Id;
        }
        else
        {
            Category = StaticI18N.GetTranslation(I18N_UNKNOWN);
            Name = Id;
        }
    }
}
