/*
 * Code-behind for the discovery save editor view. It adds no handlers; it only registers with
 * StaticI18N and then loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using NomNom.ViewModels;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorSaveDiscoveryView.xaml
/// </summary>
public partial class EditorSaveDiscoveryView : UserControl
{
    public EditorSaveDiscoveryView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }
}
