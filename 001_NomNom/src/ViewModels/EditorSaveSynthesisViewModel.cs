/*
 * Builds three filtered and sorted views over the global item catalog: purchasable specials,
 * season rewards and Twitch rewards. The constructor sorts the items into three lists, where one
 * item may land in several, then gives each list its default collection view with a name filter
 * and a multi-key sort. The filter predicates read the filter-text fields only when a view
 * refreshes, so RefreshFilter and ClearFilter store the new text and then call Refresh on the view
 * that matches the TextBox name. ModifyCollection sets one grid-specific flag on a batch of
 * selected items.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using NomNom.Models;

namespace NomNom.ViewModels;

public class EditorSaveSynthesisViewModel : EditorAccountViewModelsBase
{
    /// <summary>
    /// Ids that the purchasable-specials filter hides while HideRebuyable is on. They are compared
    /// for exact, case-sensitive equality with ItemWrapper.Id.
    /// </summary>
    private static readonly string[] ITEMS_REBUYABLE = ["^MYSTERY_BEACON", "^MYSTERY_TRACKER", "^ODD_EGG"];

    /// <summary>
    /// Only PurchaseableSpecialsViewSourceFilter reads this flag, so toggling it affects no other
    /// view.
    /// </summary>
    private bool _hideRebuyable;

    /// <summary>
    /// Each view's filter predicate reads these fields whenever the view refreshes.
    /// </summary>
    private string _filterPurchaseableSpecials = string.Empty;
    private string _filterSeasonRewards = string.Empty;
    private string _filterTwitchRewards = string.Empty;

    /// <summary>
    /// The constructor fills these lists once, and the views below wrap them.
    /// </summary>
    private readonly List<ItemWrapper> _purchaseableSpecials = [];
    private readonly List<ItemWrapper> _seasonRewards = [];
    private readonly List<ItemWrapper> _twitchRewards = [];

    public bool HideRebuyable
    {
        get => _hideRebuyable;
        set
        {
            _hideRebuyable = value;

            // Refresh re-runs the filter, so the rebuyable items vanish or come back right away.
            PurchaseableSpecialsViewSource.Refresh();
        }
    }

    public string PurchaseableSpecialsFilterText
    {
        get => _filterPurchaseableSpecials;
        // Nothing here refreshes the view. RefreshFilter and ClearFilter call Refresh after the
        // text changes.
        set => SetProperty(ref _filterPurchaseableSpecials, value);
    }

    /// <summary>
    /// This is the default view of _purchaseableSpecials. Any other binding to that list's default
    /// view shares this filter and sort.
    /// </summary>
    public ICollectionView PurchaseableSpecialsViewSource { get; private set; }

    public string SeasonRewardsFilterText
    {
        get => _filterSeasonRewards;
        set => SetProperty(ref _filterSeasonRewards, value);
    }

    public ICollectionView SeasonRewardsViewSource { get; private set; }

    public string TwitchRewardsFilterText
    {
        get => _filterTwitchRewards;
        set => SetProperty(ref _filterTwitchRewards, value);
    }

    public ICollectionView TwitchRewardsViewSource { get; private set; }

    public EditorSaveSynthesisViewModel()
    {
        // Split items into sublists
        foreach (ItemWrapper item in Global.GetItems().Values)
        {
            // Separate ifs rather than else-if, so an item with several flags appears in each
            // matching list.
            if (item.IsPurchaseableSpecial) _purchaseableSpecials.Add(item);
            if (item.IsSeasonReward) _seasonRewards.Add(item);
            if (item.IsTwitchReward) _twitchRewards.Add(item);
        }

        // PurchaseableSpecialsViewSource
        PurchaseableSpecialsViewSource = CollectionViewSource.GetDefaultView(_purchaseableSpecials);
        PurchaseableSpecialsViewSource.Filter += PurchaseableSpecialsViewSourceFilter;

        // Sort keys apply in the order they are added. Newest SpecialResearch comes first; ties
        // fall to lower SpecialTier, then Category, then Name.
        PurchaseableSpecialsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.SpecialResearch), ListSortDirection.Descending)
        );

        PurchaseableSpecialsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.SpecialTier), ListSortDirection.Ascending)
        );

        PurchaseableSpecialsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Category), ListSortDirection.Ascending)
        );

        PurchaseableSpecialsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Name), ListSortDirection.Ascending)
        );

        // Applies the filter and the four sort keys so the view is ready before the first binding.
        PurchaseableSpecialsViewSource.Refresh();

        // SeasonRewardsViewSource
        SeasonRewardsViewSource = CollectionViewSource.GetDefaultView(_seasonRewards);

        // Season rewards filter on name only, a case-insensitive substring match in the current
        // culture.
        SeasonRewardsViewSource.Filter += sender => sender is ItemWrapper { Name: var name } &&
                                                    name.Contains(
                                                        _filterSeasonRewards,
                                                        StringComparison.CurrentCultureIgnoreCase
                                                    );

        SeasonRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Season), ListSortDirection.Descending)
        );

        SeasonRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.SeasonStage), ListSortDirection.Ascending)
        );

        SeasonRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Category), ListSortDirection.Ascending)
        );

        SeasonRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Name), ListSortDirection.Ascending)
        );

        SeasonRewardsViewSource.Refresh();

        // TwitchRewardsViewSource
        TwitchRewardsViewSource = CollectionViewSource.GetDefaultView(_twitchRewards);

        TwitchRewardsViewSource.Filter += sender => sender is ItemWrapper { Name: var name } &&
                                                    name.Contains(
                                                        _filterTwitchRewards,
                                                        StringComparison.CurrentCultureIgnoreCase
                                                    );

        // Six keys: campaign descending, then day, duration, category, name, and finally Id. Id
        // breaks ties among items that are equal on all other keys.
        TwitchRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.TwitchCampaign), ListSortDirection.Descending)
        );

        TwitchRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.TwitchDay), ListSortDirection.Ascending)
        );

        TwitchRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.TwitchDuration), ListSortDirection.Ascending)
        );

        TwitchRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Category), ListSortDirection.Ascending)
        );

        TwitchRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Name), ListSortDirection.Ascending)
        );

        TwitchRewardsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(ItemWrapper.Id), ListSortDirection.Ascending)
        );

        TwitchRewardsViewSource.Refresh();
    }

    /// <summary>
    /// Picks the view by the TextBox's Name. Any other name does nothing. The property is reset
    /// before Refresh so the predicate sees the cleared text.
    /// </summary>
    protected override void ClearFilter(TextBox parameter)
    {
        // ReSharper disable once SwitchStatementMissingSomeEnumCasesNoDefault
        switch (parameter.Name)
        {
            case "PurchaseableSpecialsFilter":
                PurchaseableSpecialsFilterText = string.Empty;
                PurchaseableSpecialsViewSource.Refresh();
                break;

            case "SeasonRewardsFilter":
                SeasonRewardsFilterText = string.Empty;
                SeasonRewardsViewSource.Refresh();
                break;

            case "TwitchRewardsFilter":
                TwitchRewardsFilterText = string.Empty;
                TwitchRewardsViewSource.Refresh();
                break;
        }
    }

    /// <summary>
    /// The grid name decides which flag gets set: IsKnown for specials, and the redeemed flag for
    /// the season or Twitch grids. Each element is cast to ItemWrapper by the foreach, so any other
    /// element type throws.
    /// </summary>
    protected override void ModifyCollection(string grid, IList collection, bool value)
    {
        // ReSharper disable once SwitchStatementMissingSomeEnumCasesNoDefault
        switch (grid)
        {
            case "PurchaseableSpecials":
                foreach (ItemWrapper wrapper in collection) wrapper.IsKnown = value;
                break;

            case "SeasonRewards":
                foreach (ItemWrapper wrapper in collection) wrapper.IsSeasonRewardRedeemed = value;
                break;

            case "TwitchRewards":
                foreach (ItemWrapper wrapper in collection) wrapper.IsTwitchRewardRedeemed = value;
                break;
        }
    }

    protected override void RefreshFilter(TextChangedEventArgs parameter)
    {
        // When the event source is not a TextBox, name stays null and no case matches. The later
        // textBox! is therefore only reached after a successful cast.
        var textBox = parameter.Source as TextBox;

        string? name = textBox?.Name;

        // ReSharper disable once SwitchStatementMissingSomeEnumCasesNoDefault
        switch (name)
        {
            case "PurchaseableSpecialsFilter":
                // Writes the field directly rather than the property, then refreshes so the
                // predicate reads the new text.
                _filterPurchaseableSpecials = textBox!.Text;
                PurchaseableSpecialsViewSource.Refresh();
                break;

            case "SeasonRewardsFilter":
                _filterSeasonRewards = textBox!.Text;
                SeasonRewardsViewSource.Refresh();
                break;

            case "TwitchRewardsFilter":
                _filterTwitchRewards = textBox!.Text;
                TwitchRewardsViewSource.Refresh();
                break;
        }
    }

    private bool PurchaseableSpecialsViewSourceFilter(object? sender)
    {
        // Objects that are not ItemWrapper are always filtered out.
        if (sender is not ItemWrapper wrapper) return false;

        // With HideRebuyable on, an item is hidden if its Id is in ITEMS_REBUYABLE or it is a
        // temporary base-building part. The && short-circuit reads BaseBuildingData only when
        // IsBaseBuilding is true.
        if (HideRebuyable
            && (ITEMS_REBUYABLE.Contains(wrapper.Id)
                || (wrapper.IsBaseBuilding && wrapper.Data.BaseBuildingData.IsTemporary)))
        {
            return false;
        }

        // Items that pass the rebuyable check are kept only if their Name contains the filter
        // text, ignoring case.
        return wrapper.Name.Contains(_filterPurchaseableSpecials, StringComparison.CurrentCultureIgnoreCase);
    }
}
