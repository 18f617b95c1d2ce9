/*
 * Shows the items from Global.GetItems that have IsWiki set in one grid, filtered by name and
 * sorted by wiki category, whose selected rows can be marked or unmarked as seen by the account.
 * The base class's commands reach this class with the x:Name of the filter box or the grid, and
 * any other name does nothing.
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
/// The items of the catalogue (those with a wiki page) and whether the account has seen them
/// (UserSettingsData.Seen{Products,Substances,Technologies}).
/// </summary>
public class EditorAccountCatalogueViewModel : EditorAccountViewModelsBase
{
    private string _filterItems = string.Empty;

    private readonly List<ItemWrapper> _items;

    public string ItemsFilterText
    {
        get => _filterItems;
        set => SetProperty(ref _filterItems, value);
    }

    public ICollectionView ItemsViewSource { get; }

    public EditorAccountCatalogueViewModel()
    {
        // Global.GetItems must not return null here, or construction throws.
        _items = Global.GetItems()!.Values.Where(item => item.IsWiki).ToList();

        ItemsViewSource = CollectionViewSource.GetDefaultView(_items);
        // An empty filter matches every item, because every name contains the empty string.
        ItemsViewSource.Filter += sender => sender is ItemWrapper { Name: var name } && name.Contains(_filterItems, StringComparison.CurrentCultureIgnoreCase);
        // Category is the first key and name only orders items inside one category: every item of
        // category A comes before any item of category B.
        ItemsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.CategoryWiki), ListSortDirection.Ascending));
        ItemsViewSource.SortDescriptions.Add(new SortDescription(nameof(ItemWrapper.Name), ListSortDirection.Ascending));
        ItemsViewSource.Refresh();
    }

    protected override void ClearFilter(TextBox parameter)
    {
        if (parameter.Name == "ItemsFilter")
        {
            ItemsFilterText = string.Empty;
            // The filter predicate is not tied to the property, so the view has to be refreshed
            // for the emptied filter to show every row.
            ItemsViewSource.Refresh();
        }
    }

    protected override void ModifyCollection(string grid, IList collection, bool value)
    {
        if (grid == "Items")
        {
            // Only the selected rows get the new value; the other rows keep theirs.
            foreach (ItemWrapper wrapper in collection) wrapper.IsAccountSeen = value;
        }
    }

    protected override void RefreshFilter(TextChangedEventArgs parameter)
    {
        if (parameter.Source is TextBox { Name: "ItemsFilter" } textBox)
        {
            _filterItems = textBox.Text;
            ItemsViewSource.Refresh();
        }
    }
}
