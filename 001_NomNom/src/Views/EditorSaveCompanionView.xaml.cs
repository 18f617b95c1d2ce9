/*
 * Code-behind for the companion save editor view. It just registers with StaticI18N before it
 * loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorSaveCompanionView.xaml
/// </summary>
public partial class EditorSaveCompanionView : UserControl
{
    public EditorSaveCompanionView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }
}
