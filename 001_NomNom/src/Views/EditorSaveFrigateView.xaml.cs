/*
 * Code-behind for the frigate editor view. Its constructor registers the control with StaticI18N
 * before InitializeComponent loads the XAML, and it has no other logic.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveFrigateView.xaml
    /// </summary>
    public partial class EditorSaveFrigateView : UserControl
    {
        public EditorSaveFrigateView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
