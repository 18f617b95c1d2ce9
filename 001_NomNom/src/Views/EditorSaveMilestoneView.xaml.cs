/*
 * Code-behind for the milestone editor view. The constructor registers the control with StaticI18N
 * and then calls InitializeComponent to load its XAML.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveMilestoneView.xaml
    /// </summary>
    public partial class EditorSaveMilestoneView : UserControl
    {
        public EditorSaveMilestoneView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
