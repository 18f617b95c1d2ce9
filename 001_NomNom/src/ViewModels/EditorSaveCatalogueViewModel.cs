/*
 * Builds three filtered, sorted lists of catalogue entries for the save editor from the global
 * item table: portal glyphs, learnable technology and learnable products. The constructor splits
 * the items once and wraps each list in its default WPF collection view. Products and technology
 * each get a filter delegate and Category-then-Name sorting; glyphs are shown unfiltered and
 * unsorted. The checkbox properties and text filters only store state and call Refresh on the
 * matching view, which runs the filter again over every item. Marking entries known or unknown
 * writes directly to the item wrappers held in these lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NomNom.Models;

namespace NomNom.ViewModels;

public class EditorSaveCatalogueViewModel : EditorAccountViewModelsBase
{
    /// <summary>
    /// Ids hidden from the products view when HideAlternativeBuilding is set. Matching is
    /// whole-string and case-sensitive against ItemWrapper.Id, so an Id that only starts with a
    /// listed entry is not hidden.
    /// </summary>
    private static readonly string[] ITEMS_ALTERNATIVES =
    [
        "^FRE_CORR_A_STR", "^FRE_CORR_A_L", "^FRE_CORR_A_T",
        "^FRE_CORR_GLA_ST", "^FRE_CORR_GLA_L", "^FRE_CORR_GLA_T",
        "^S_WALLB",            "^S_WALLM",               "^S_WALLT",
        "^S_WALLB_H",          "^S_WALLM_H",             "^S_WALLT_H",
        "^S_WALLB_DIAGONA",    "^S_WALLM_DIAGONA",       "^S_WALLT_DIAGONA",
        "^S_WALLB_WIN0",       "^S_WALLM_WIN0",          "^S_WALLT_WIN0",
        "^S_WALLB_WIN1",       "^S_WALLM_WIN1",          "^S_WALLT_WIN1",
        "^S_WALLB_WIN2",       "^S_WALLM_WIN2",          "^S_WALLT_WIN2",
        "^S_WALLB_WIN3",       "^S_WALLM_WIN3",          "^S_WALLT_WIN3",
        "^S_DOORB0",           "^S_DOORM0",              "^S_DOORT0",
        "^S_DOORB1",           "^S_DOORM1",              "^S_DOORT1",
        "^S_DOORB0_H",         "^S_DOORM0_H",            "^S_DOORT0_H",
        "^S_DOORWINB0",        "^S_DOORWINM0",           "^S_DOORWINT0",
        "^S_GDOORB0",          "^S_GDOORM0",             "^S_GDOORT0",
        "^S_ARCHB",            "^S_ARCHM",               "^S_ARCHT",
        "^S_ARCHB_H",          "^S_ARCHM_H",             "^S_ARCHT_H",
        "^T_WALLB",            "^T_WALLM",               "^T_WALLT",
        "^T_WALLB_H",          "^T_WALLM_H",             "^T_WALLT_H",
        "^T_WALLB_DIAGONA",    "^T_WALLM_DIAGONA",       "^T_WALLT_DIAGONA",
        "^T_WALLB_WIN0",       "^T_WALLM_WIN0",          "^T_WALLT_WIN0",
        "^T_WALLB_WIN1",       "^T_WALLM_WIN1",          "^T_WALLT_WIN1",
        "^T_WALLB_WIN2",       "^T_WALLM_WIN2",          "^T_WALLT_WIN2",
        "^T_WALLB_WIN3",       "^T_WALLM_WIN3",          "^T_WALLT_WIN3",
        "^T_DOORB0",           "^T_DOORM0",              "^T_DOORT0",
        "^T_DOORB1",           "^T_DOORM1",              "^T_DOORT1",
        "^T_DOORB0_H",         "^T_DOORM0_H",            "^T_DOORT0_H",
        "^T_DOORWINB0",        "^T_DOORWINM0",           "^T_DOORWINT0",
        "^T_GDOORB0",          "^T_GDOORM0",             "^T_GDOORT0",
        "^T_ARCHB",            "^T_ARCHM",               "^T_ARCHT",
        "^T_ARCHB_H",          "^T_ARCHM_H",             "^T_ARCHT_H",
        "^F_WALLB",            "^F_WALLM",               "^F_WALLT",
        "^F_WALLB_H",          "^F_WALLM_H",             "^F_WALLT_H",
        "^F_WALLB_DIAGONA",    "^F_WALLM_DIAGONA",       "^F_WALLT_DIAGONA",
        "^F_WALLB_WIN0",       "^F_WALLM_WIN0",          "^F_WALLT_WIN0",
        "^F_WALLB_WIN1",       "^F_WALLM_WIN1",          "^F_WALLT_WIN1",
        "^F_WALLB_WIN2",       "^F_WALLM_WIN2",          "^F_WALLT_WIN2",
        "^F_WALLB_WIN3",       "^F_WALLM_WIN3",          "^F_WALLT_WIN3",
        "^F_DOORB0",           "^F_DOORM0",              "^F_DOORT0",
        "^F_DOORB1",           "^F_DOORM1",              "^F_DOORT1",
        "^F_DOORB0_H",         "^F_DOORM0_H",            "^F_DOORT0_H",
        "^F_DOORWINB0",        "^F_DOORWINM0",           "^F_DOORWINT0",
        "^F_GDOORB0",          "^F_GDOORM0",             "^F_GDOORT0",
        "^F_ARCHB",            "^F_ARCHM",               "^F_ARCHT",
        "^F_ARCHB_H",          "^F_ARCHM_H",             "^F_ARCHT_H",
        "^BASE_BUBPIPE_S",     "^BASE_BUBPIPE_L",        "^BASE_BUBPIPE_T",
        "^BASE_BUBPIPE_X"
    ];

    /// <summary>
    /// Exact Ids hidden from technology when HideDamage is set, in addition to any Id that contains
    /// "_DMG".
    /// </summary>
    private static readonly string[] ITEMS_OBSOLETE_DAMAGE =
    [
        "^OBSOLETE"
    ];

    /// <summary>
    /// Used by both views: HideSeasonProducts applies it to products and HideSeasonTechnology to
    /// technology, each with the same exact-match rule.
    /// </summary>
    private static readonly string[] ITEMS_SEASON =
    [
        "^LAUNCHER_SPEC",  "^SHIPJUMP_SPEC", "^HYPERDRIVE_SPEC",
        "^SHIP_LIFESUP",   "^WORMTECH",      "^WORMREADER",
        "^PIRATE_MAPPROD0", "^PIRATE_MAPPROD1", "^PIRATE_MAPPROD2",
        "^PIRATE_MAPWHOLE", "^PIRATE_BEACON",   "^PIRATE_INVITE",
        "^GAS_BRAIN_LOC",  "^ROGUE_BEACON",  "^ROGUE_FINDER",
        "^ROGUE_CRAFTBOX", "^F_LIFESUPP",    "^S8_BEACON"
    ];

    /// <summary>
    /// Substring filters start empty, and an empty string matches every name, so no item is hidden
    /// by text until something is typed.
    /// </summary>
    private string _filterProducts = string.Empty;
    private string _filterTechnology = string.Empty;
    private bool _hideDamage;
    private bool _hideAlternativeBuildingParts;
    private bool _hideSeasonProducts;
    private bool _hideSeasonTechnology;

    /// <summary>
    /// Backing lists for the views. They are filled only in the constructor, so later changes to
    /// the global item table are not picked up.
    /// </summary>
    private readonly List<ItemWrapper> _products = [];
    private readonly List<ItemWrapper> _technology = [];
    private readonly List<ItemWrapper> _glyphs = [];

    /// <summary>
    /// None of the four Hide setters raises change notification. Each stores its flag and refreshes
    /// only the view whose filter reads it: damage and season technology refresh technology, while
    /// season products and alternative building refresh products.
    /// </summary>
    public bool HideDamage
    {
        get => _hideDamage;
        set
        {
            _hideDamage = value;
            TechnologyViewSource.Refresh();
        }
    }

    public bool HideSeasonProducts
    {
        get => _hideSeasonProducts;
        set
        {
            _hideSeasonProducts = value;
            ProductsViewSource.Refresh();
        }
    }

    public bool HideAlternativeBuilding
    {
        get => _hideAlternativeBuildingParts;
        set
        {
            _hideAlternativeBuildingParts = value;
            ProductsViewSource.Refresh();
        }
    }

    public bool HideSeasonTechnology
    {
        get => _hideSeasonTechnology;
        set
        {
            _hideSeasonTechnology = value;
            TechnologyViewSource.Refresh();
        }
    }

    /// <summary>
    /// Setting this through a binding only raises notification. The view is refreshed by
    /// RefreshFilter or ClearFilter, not here.
    /// </summary>
    public string ProductsFilterText
    {
        get => _filterProducts;
        set => SetProperty(ref _filterProducts, value);
    }

    public ICollectionView ProductsViewSource { get; private set; }

    public string TechnologyFilterText
    {
        get => _filterTechnology;
        set => SetProperty(ref _filterTechnology, value);
    }

    public ICollectionView TechnologyViewSource { get; private set; }

    public ICollectionView GlyphsViewSource { get; private set; }

    public EditorSaveCatalogueViewModel()
    {
        // The glyph test comes first, so a glyph is never also listed as technology or product. An
        // item that is both technology and product goes to technology only. Learnable items that
        // are neither are dropped, and so are non-learnable items that are not glyphs.
        foreach (var wrp in Global.GetItems().Values)
        {
            if (wrp.IsPortalGlyph) _glyphs.Add(wrp);
            else if (wrp.IsLearnable)
            {
                if (wrp.IsTechnology) _technology.Add(wrp);
                else if (wrp.IsProduct) _products.Add(wrp);
            }
        }

        // GetDefaultView returns the view WPF keeps for each collection instance. These lists are
        // private, so the views are not shared with other view models.
        ProductsViewSource = CollectionViewSource.GetDefaultView(_products);
        TechnologyViewSource = CollectionViewSource.GetDefaultView(_technology);
        GlyphsViewSource = CollectionViewSource.GetDefaultView(_glyphs);

        ProductsViewSource.Filter += ProductsViewSourceFilter;
        // Items are ordered by Category first, then by Name within each category.
        ProductsViewSource.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
        ProductsViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        ProductsViewSource.Refresh();

        TechnologyViewSource.Filter += TechnologyViewSourceFilter;
        TechnologyViewSource.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
        TechnologyViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        TechnologyViewSource.Refresh();
    }

    /// <summary>
    /// Dispatches on the TextBox's Name: "ProductsFilter" or "TechnologyFilter". Any other name
    /// does nothing. Clearing goes through the property so bindings are notified, and the view is
    /// then refreshed because the setter does not do it.
    /// </summary>
    protected override void ClearFilter(TextBox parameter)
    {
        switch (parameter.Name)
        {
            case "ProductsFilter":
                ProductsFilterText = string.Empty;
                ProductsViewSource.Refresh();
                break;
            case "TechnologyFilter":
                TechnologyFilterText = string.Empty;
                TechnologyViewSource.Refresh();
                break;
        }
    }

    protected override void ModifyCollection(string grid, IList collection, bool value)
    {
        // Sets IsKnown to the same value on every passed wrapper. The grid name is not used, so
        // selections from either view are handled the same way.
        foreach (ItemWrapper wrp in collection) wrp.IsKnown = value;
    }

    /// <summary>
    /// Runs on every text change of a filter box. It copies the text straight into the backing
    /// field, skipping change notification, and refreshes the matching view. A source that isn't a
    /// TextBox gives a null name and matches no case.
    /// </summary>
    protected override void RefreshFilter(TextChangedEventArgs parameter)
    {
        var tb = parameter.Source as TextBox;
        switch (tb?.Name)
        {
            case "ProductsFilter":
                _filterProducts = tb.Text;
                ProductsViewSource.Refresh();
                break;
            case "TechnologyFilter":
                _filterTechnology = tb.Text;
                TechnologyViewSource.Refresh();
                break;
        }
    }

    /// <summary>
    /// Tests run in this order: objects that are not wrappers are rejected, then the hide lists are
    /// checked, then the text. Example: with HideSeasonProducts on, the item with Id "^S8_BEACON"
    /// is hidden even if its name matches the text. With all flags off and the filter "ab", names
    /// containing "AB" or "ab" pass, because the comparison ignores case under the current culture.
    /// </summary>
    private bool ProductsViewSourceFilter(object sender)
    {
        if (sender is not ItemWrapper item) return false;
        if (HideAlternativeBuilding && ITEMS_ALTERNATIVES.Contains(item.Id)) return false;
        if (HideSeasonProducts && ITEMS_SEASON.Contains(item.Id)) return false;
        return item.Name.Contains(_filterProducts, StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Follows the same order as the products filter. The damage test is a substring check, so
    /// "_DMG" anywhere in the Id hides the item, while the obsolete list needs an exact match.
    /// </summary>
    private bool TechnologyViewSourceFilter(object sender)
    {
        if (sender is not ItemWrapper item) return false;
        if (HideSeasonTechnology && ITEMS_SEASON.Contains(item.Id)) return false;
        if (HideDamage && (item.Id.Contains("_DMG") || ITEMS_OBSOLETE_DAMAGE.Contains(item.Id))) return false;
        return item.Name.Contains(_filterTechnology, StringComparison.CurrentCultureIgnoreCase);
    }
}
