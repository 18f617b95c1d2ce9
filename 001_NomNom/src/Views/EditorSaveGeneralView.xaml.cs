/*
 * Code-behind for the general save editor view. It only registers the control with StaticI18N,
 * then loads the XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using NomNom.Models;
using NomNom.ViewModels;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveGeneralView.xaml
    /// </summary>
    public partial class EditorSaveGeneralView : UserControl
    {
        public EditorSaveGeneralView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
