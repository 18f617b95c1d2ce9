/*
 * Code-behind for the wiki grid view. Filter text changes run the data context's refresh-filter
 * command. A double-click or the details command opens the selected WikiWrapper topic in a modal
 * details window through one shared helper.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorAccountWikiView.xaml
/// </summary>
public partial class EditorAccountWikiView : UserControl
{
    public EditorAccountWikiView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }

    #region Events

    /// <summary>
    /// Filters the grid of the box whose text changed.
    /// </summary>
    private void Filter_TextChanged(object sender, TextChangedEventArgs e)
    {
        (DataContext as EditorAccountViewModelsBase)?.RefreshFilterCommand.Execute(e);
    }

    /// <summary>
    /// Handles double click on item.
    /// </summary>
    private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // An empty selection, or a row that is not a WikiWrapper, is ignored.
        if (sender is DataGrid dataGrid && dataGrid.SelectedItem is WikiWrapper wikiWrapper)
        {
            OpenItemDetailsWindow(wikiWrapper);
        }
    }

    #endregion

    #region Commands

    private void OpenItemDetailsCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.OriginalSource is DataGrid dataGrid && dataGrid.SelectedItem is WikiWrapper item)
        {
            OpenItemDetailsWindow(item);
        }
    }

    #endregion

    private void OpenItemDetailsWindow(WikiWrapper topic)
    {
        // The same details window type that shows inventory items is built here from a wiki topic.
        var window = new ItemDetailsWindow(topic);
        window.ShowDialog();
    }
}
