/*
 * Code-behind for the vehicle editor view. The constructor registers the control with StaticI18N,
 * then loads its XAML through InitializeComponent.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveVehicleView.xaml
    /// </summary>
    public partial class EditorSaveVehicleView : UserControl
    {
        public EditorSaveVehicleView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
