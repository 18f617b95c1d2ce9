/*
 * Wraps every wiki topic of the game database in a WikiWrapper and shows them in one grid,
 * filtered by name and sorted by category and then name. Marking or unmarking the selected rows
 * sets or clears both their seen and unlocked flags. The base class's commands reach this class
 * with the x:Name of the filter box or the grid, and any other name does nothing.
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
/// The wiki topics of the game data and whether the account has seen and unlocked them
/// (UserSettingsData.SeenWikiTopics and UnlockedWikiTopics).
/// </summary>
public class EditorAccountWikiViewModel : EditorAccountViewModelsBase
{
    private string _filterWikiTopics = string.Empty;

    private readonly List<WikiWrapper> _wikiTopics;

    public string WikiTopicsFilterText
    {
        get => _filterWikiTopics;
        set => SetProperty(ref _filterWikiTopics, value);
    }

    public ICollectionView WikiTopicsViewSource { get; }

    public EditorAccountWikiViewModel()
    {
        // The list is built once; the view only filters and orders it.
        _wikiTopics = Global.GetDatabase().Wiki.Values.Select(topic => new WikiWrapper(topic)).ToList();

        WikiTopicsViewSource = CollectionViewSource.GetDefaultView(_wikiTopics);
        // The predicate reads the field on each refresh, and an empty filter shows every topic.
        WikiTopicsViewSource.Filter += sender => sender is WikiWrapper { Name: var name } && name.Contains(_filterWikiTopics, StringComparison.CurrentCultureIgnoreCase);
        // Category is the first key and name the second, so topics are grouped by category and
        // sorted alphabetically inside each group.
        WikiTopicsViewSource.SortDescriptions.Add(new SortDescription(nameof(WikiWrapper.Category), ListSortDirection.Ascending));
        WikiTopicsViewSource.SortDescriptions.Add(new SortDescription(nameof(WikiWrapper.Name), ListSortDirection.Ascending));
        WikiTopicsViewSource.Refresh();
    }

    protected override void ClearFilter(TextBox parameter)
    {
        if (parameter.Name == "WikiTopicsFilter")
        {
            WikiTopicsFilterText = string.Empty;
            // The view has to be refreshed for the emptied filter to bring back every row.
            WikiTopicsViewSource.Refresh();
        }
    }

    /// <summary>
    /// Marking a topic sets it seen and unlocked; unmarking clears both.
    /// </summary>
    protected override void ModifyCollection(string grid, IList collection, bool value)
    {
        if (grid == "WikiTopics")
        {
            foreach (WikiWrapper wrapper in collection)
            {
                // Both flags get the same value, so this grid never leaves a topic unlocked but
                // unseen.
                wrapper.IsTopicSeen = value;
                wrapper.IsTopicUnlocked = value;
            }
        }
    }

    protected override void RefreshFilter(TextChangedEventArgs parameter)
    {
        if (parameter.Source is TextBox { Name: "WikiTopicsFilter" } textBox)
        {
            // The new text is stored first, because the refresh reads the field.
            _filterWikiTopics = textBox.Text;
            WikiTopicsViewSource.Refresh();
        }
    }
}
