/*
 * Code-behind for the squadron editor view. Its constructor registers the control with StaticI18N,
 * then loads the XAML through InitializeComponent.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveSquadronView.xaml
    /// </summary>
    public partial class EditorSaveSquadronView : UserControl
    {
        public EditorSaveSquadronView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
