namespace NomNom.Enums;

/// <summary>
/// Wiki category of a product; the names are translation keys. NotEnabled keeps a product out of
/// the wiki (ItemWrapper.IsWiki compares the name); the numbers are not used.
/// </summary>
public enum WikiCategoryEnum
{
    NotEnabled,
    Components,
    Consumables,
    TradeGoods,
    Construction,
    Specials,
}
