using LazyCache;
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;

namespace NomNom.Views;

/// <summary>
/// Picks an item, its amount and installed state for a slot of the given inventory; the caller adds it when
/// ShowDialog returns true.
/// </summary>
public partial class ItemAddWindow : Window
{
    public ItemAddWindowViewModel ViewModel { get; } = new();

    public ItemAddWindow(Inventory inventory)
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
        ViewModel.Inventory = inventory;
        DataContext = ViewModel;
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        if (ViewModel.SelectedItem is null)
        {
            return;
        }

        // The next add window starts with this item (read back when its Inventory is set).
        Global.Cache.Add(ItemAddWindowViewModel.CACHE_LAST_ITEM, ViewModel.SelectedItem.Id);
        DialogResult = true;
    }
}
