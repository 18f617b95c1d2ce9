using System.Windows;
using System.Windows.Controls;
using NomNom.Models;
using NomNom.ViewModels;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for JsonDialog.xaml
/// </summary>
public partial class JsonDialog : UserControl
{
    public JsonDialog()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }

    // The tree's selection is read-only for bindings, so it is handed to the view model here.
    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        ((JsonDialogViewModel)DataContext).SelectedNode = e.NewValue as TreeNode;
    }
}
