/*
 * Wraps every title of the game database in a TitleWrapper and shows them in one grid, filtered by
 * name and sorted by name, whose selected rows can be marked or unmarked as unlocked. The base
 * class's commands reach this class with the x:Name of the filter box or the grid, and any other
 * name does nothing. The filter predicate reads the filter field each time the view refreshes, so
 * new filter text only takes effect once Refresh runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using NomNom.Models;

namespace NomNom.ViewModels;

/// <summary>
/// The titles of the game data and whether the account has unlocked them (UserSettingsData.UnlockedTitles).
/// </summary>
public class EditorAccountAppearanceViewModel : EditorAccountViewModelsBase
{
    private string _filterTitleRewards = string.Empty;

    private readonly List<TitleWrapper> _titleRewards;

    public string TitleRewardsFilterText
    {
        get => _filterTitleRewards;
        set => SetProperty(ref _filterTitleRewards, value);
    }

    public ICollectionView TitleRewardsViewSource { get; }

    public EditorAccountAppearanceViewModel()
    {
        // The list is built once here, and the view filters and sorts over it without changing it.
        _titleRewards = Global.GetDatabase().Titles.Values.Select(title => new TitleWrapper(title)).ToList();

        TitleRewardsViewSource = CollectionViewSource.GetDefaultView(_titleRewards);
        // A title matches when its name contains the filter text, ignoring case; an empty filter
        // matches every title.
        TitleRewardsViewSource.Filter += sender => sender is TitleWrapper { Name: var name } && name.Contains(_filterTitleRewards, StringComparison.CurrentCultureIgnoreCase);
        TitleRewardsViewSource.SortDescriptions.Add(new SortDescription(nameof(TitleWrapper.Name), ListSortDirection.Ascending));
        TitleRewardsViewSource.Refresh();
    }

    protected override void ClearFilter(TextBox parameter)
    {
        if (parameter.Name == "TitleRewardsFilter")
        {
            TitleRewardsFilterText = string.Empty;
            // Setting the property does not run the filter again, so the view is refreshed after
            // it.
            TitleRewardsViewSource.Refresh();
        }
    }

    protected override void ModifyCollection(string grid, IList collection, bool value)
    {
        if (grid == "TitleRewards")
        {
            foreach (TitleWrapper wrapper in collection) wrapper.IsTitleUnlocked = value;
        }
    }

    protected override void RefreshFilter(TextChangedEventArgs parameter)
    {
        if (parameter.Source is TextBox { Name: "TitleRewardsFilter" } textBox)
        {
            _filterTitleRewards = textBox.Text;
            TitleRewardsViewSource.Refresh();
        }
    }
}
