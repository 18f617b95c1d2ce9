using NomNom.Models;
using NomNom.ViewModels;
using System.Windows.Controls;
using System.Windows;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorSaveCatalogueView.xaml
/// </summary>
public partial class EditorSaveCatalogueView : UserControl
{
    public EditorSaveCatalogueView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }

    /// <summary>
    /// Filters the grid of the box whose text changed.
    /// </summary>
    private void Filter_TextChanged(object sender, TextChangedEventArgs e)
    {
        (DataContext as EditorAccountViewModelsBase)?.RefreshFilterCommand.Execute(e);
    }
}
