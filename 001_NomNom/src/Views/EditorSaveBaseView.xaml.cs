/*
 * Code-behind for the base save editor view. It only registers itself with StaticI18N and then
 * loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorSaveBaseView.xaml
/// </summary>
public partial class EditorSaveBaseView : UserControl
{
    public EditorSaveBaseView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }
}
