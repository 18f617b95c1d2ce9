/*
 * Splits the items from Global.GetItems into three lists, purchaseable specials, season rewards
 * and twitch rewards, and gives each list its own filter text, filtered and sorted view, and grid.
 * The base class's commands pass the x:Name of a filter box or a grid, and the switches send that
 * name to one of the three lists; any other name does nothing. All three views use Matches, which
 * reads the current filter field each time it runs, so new text only shows once Refresh is called
 * on that view.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using NomNom.Models;

namespace NomNom.ViewModels;

/// <summary>
/// The specials and the season and twitch rewards the account has unlocked (UserSettingsData.Unlocked*).
/// </summary>
public class EditorAccountSynthesisViewModel : EditorAccountViewModelsBase
{
    private string _filterPurchaseableSpecials = string.Empty;
    private string _filterSeasonRewards = string.Empty;
    private string _filterTwitchRewards = string.Empty;

    /// <summary>
    /// These lists are filled once in the constructor before the views are made over them, and they
    /// are never changed after that.
    /// </summary>
    private readonly List<ItemWrapper> _purchaseableSpecials = [];
    private readonly List<ItemWrapper> _seasonRewards = [];
    private readonly List<ItemWrapper> _twitchRewards = [];

    public string PurchaseableSpecialsFilterText
    {
        get => _filterPurchaseableSpecials;
        set => SetProperty(ref _filterPurchaseableSpecials, value);
    }

    public ICollectionView PurchaseableSpecialsViewSource { get; }

    public string SeasonRewardsFilterText
    {
        get => _filterSeasonRewards;
        set => SetProperty(ref _filterSeasonRewards, value);
    }

    public ICollectionView SeasonRewardsViewSource { get; }

    public string TwitchRewardsFilterText
    {
        get => _filterTwitchRewards;
        set => SetProperty(ref _filterTwitchRewards, value);
    }

    public ICollectionView TwitchRewardsViewSource { get; }

    public EditorAccountSynthesisViewModel()
    {
        // The three checks are independent rather than else-if, so an item with more than one flag
        // appears in each matching list.
        foreach (ItemWrapper item in Global.GetItems()!.Values)
        {
            if (item.IsPurchaseableSpecial) _purchaseableSpecials.Add(item);
            if (item.IsSeasonReward) _seasonRewards.Add(item);
            if (item.IsTwitchReward) _twitchRewards.Add(item);
        }

        PurchaseableSpecialsViewSource = CollectionViewSource.GetDefaultView(_purchaseableSpecials);
        // The lambda captures the field, not its value, so later writes to the field are seen on
        // the next Refresh.
        PurchaseableSpecialsViewSource.Filter += sender => Matches(sender, _filterPurchaseableSpecials);
        // Descending on the first key puts the highest SpecialResearch values first. Within one
        // research value, SpecialTier then Name break the ties in ascending order.
        PurchaseableSpecialsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.SpecialResearch), ListSortDirection.Descending));
        PurchaseableSpecialsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.SpecialTier), ListSortDirection.Ascending));
        PurchaseableSpecialsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.Name), ListSortDirection.Ascending));
        PurchaseableSpecialsViewSource.Refresh();

        SeasonRewardsViewSource = CollectionViewSource.GetDefaultView(_seasonRewards);
        SeasonRewardsViewSource.Filter += sender => Matches(sender, _filterSeasonRewards);
        // This uses the same three-key pattern: the highest Season comes first, then the stages of
        // that season in ascending order, then names.
        SeasonRewardsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.Season), ListSortDirection.Descending));
        SeasonRewardsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.SeasonStage), ListSortDirection.Ascending));
        SeasonRewardsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.Name), ListSortDirection.Ascending));
        SeasonRewardsViewSource.Refresh();

        TwitchRewardsViewSource = CollectionViewSource.GetDefaultView(_twitchRewards);
        TwitchRewardsViewSource.Filter += sender => Matches(sender, _filterTwitchRewards);
        // Again, the highest TwitchCampaign comes first, then its days in ascending order, then
        // names.
        TwitchRewardsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.TwitchCampaign), ListSortDirection.Descending));
        TwitchRewardsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.TwitchDay), ListSortDirection.Ascending));
        TwitchRewardsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.Name), ListSortDirection.Ascending));
        TwitchRewardsViewSource.Refresh();
    }

    protected override void ClearFilter(TextBox parameter)
    {
        switch (parameter.Name)
        {
            case "PurchaseableSpecialsFilter":
                // The property setter tells the bound box that the text is now empty. Refresh is
                // still needed because the filter does not watch the property.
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
    /// Each grid sets its own unlock flag in the account data.
    /// </summary>
    protected override void ModifyCollection(string grid, IList collection, bool value)
    {
        switch (grid)
        {
            case "PurchaseableSpecials":
                // Only the selected rows change; an item that also appears in another list gets
                // only this grid's flag.
                foreach (ItemWrapper wrapper in collection) wrapper.IsAccountPurchaseableSpecialUnlocked = value;
                break;
            case "SeasonRewards":
                foreach (ItemWrapper wrapper in collection) wrapper.IsAccountSeasonRewardUnlocked = value;
                break;
            case "TwitchRewards":
                foreach (ItemWrapper wrapper in collection) wrapper.IsAccountTwitchRewardUnlocked = value;
                break;
        }
    }

    protected override void RefreshFilter(TextChangedEventArgs parameter)
    {
        // A source that is not a TextBox gives null, which matches no case, so nothing happens.
        var textBox = parameter.Source as TextBox;
        switch (textBox?.Name)
        {
            case "PurchaseableSpecialsFilter":
                // The field is written directly, and the matching view is refreshed so that it
                // filters with the new text.
                _filterPurchaseableSpecials = textBox.Text;
                PurchaseableSpecialsViewSource.Refresh();
                break;
            case "SeasonRewardsFilter":
                _filterSeasonRewards = textBox.Text;
                SeasonRewardsViewSource.Refresh();
                break;
            case "TwitchRewardsFilter":
                _filterTwitchRewards = textBox.Text;
                TwitchRewardsViewSource.Refresh();
                break;
        }
    }

    /// <summary>
    /// A row that is not an ItemWrapper never matches, and an empty filter matches every name,
    /// ignoring case.
    /// </summary>
    private static bool Matches(object sender, string filter)
    {
        return sender is ItemWrapper { Name: var name } && name.Contains(filter, StringComparison.CurrentCultureIgnoreCase);
    }
}
