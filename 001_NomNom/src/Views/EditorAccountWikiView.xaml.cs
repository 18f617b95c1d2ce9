using NomNom.Models;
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
    /// Handles double click on item.
    /// </summary>
    private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is DataGrid dataGrid && dataGrid.SelectedItem is ItemWrapper itemWrapper)
        {
            OpenItemDetailsWindow(itemWrapper);
        }
    }

    #endregion

    #region Commands

    private void OpenItemDetailsCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.OriginalSource is DataGrid dataGrid && dataGrid.SelectedItem is ItemWrapper item)
        {
            OpenItemDetailsWindow(item);
        }
    }

    #endregion

    private void OpenItemDetailsWindow(ItemWrapper inventoryItem)
    {
        var window = new ItemDetailsWindow(inventoryItem);
        window.ShowDialog();
    }
}
