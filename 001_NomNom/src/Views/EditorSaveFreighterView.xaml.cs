/*
 * Code-behind for the freighter editor view. The constructor registers the control with
 * StaticI18N, then loads its XAML through InitializeComponent, and holds no other logic.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveFreighterView.xaml
    /// </summary>
    public partial class EditorSaveFreighterView : UserControl
    {
        public EditorSaveFreighterView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
