using NomNom.Models;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// One inventory, its DataContext, as a grid of its slots; the selected slot's values and jobs are beside the grid.
/// </summary>
public partial class InventoryView : UserControl
{
    public InventoryView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }

    private void AddItem_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is Inventory inventory && Slots.SelectedItem is InventorySlot slot)
        {
            var window = new ItemAddWindow(inventory) { Owner = Window.GetWindow(this) };
            if (window.ShowDialog() == true)
            {
                // An occupied slot gets the item in place of its own (AddItem replaces it).
                slot.AddItem(window.ViewModel.SelectedItem!, window.ViewModel.SelectedAmount, window.ViewModel.IsFullyInstalledSelected);
            }
        }
    }

    private void Repair_Click(object sender, RoutedEventArgs e)
    {
        (Slots.SelectedItem as InventorySlot)?.Repair();
    }

    private void DeleteItem_Click(object sender, RoutedEventArgs e)
    {
        (Slots.SelectedItem as InventorySlot)?.DeleteItem();
    }
}
