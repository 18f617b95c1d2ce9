using NomNom.ViewModels;
using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorAccountAppearanceView.xaml
/// </summary>
public partial class EditorAccountAppearanceView : UserControl
{
    public EditorAccountAppearanceView()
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
