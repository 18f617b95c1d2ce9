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
}
