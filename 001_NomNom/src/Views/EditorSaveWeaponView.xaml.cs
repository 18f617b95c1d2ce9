using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorSaveWeaponView.xaml
/// </summary>
public partial class EditorSaveWeaponView : UserControl
{
    /// <summary>
    /// Registers the view with StaticI18N before InitializeComponent loads its XAML.
    /// </summary>
    public EditorSaveWeaponView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }
}
