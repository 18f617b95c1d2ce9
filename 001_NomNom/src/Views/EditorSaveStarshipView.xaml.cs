/*
 * Code-behind for the starship editor view. The constructor registers the control with StaticI18N
 * and then builds it from XAML via InitializeComponent.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveStarshipView.xaml
    /// </summary>
    public partial class EditorSaveStarshipView : UserControl
    {
        public EditorSaveStarshipView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
