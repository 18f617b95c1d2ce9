/*
 * Code-behind for the settlement editor view. It registers with StaticI18N, then loads the XAML
 * through InitializeComponent, with nothing further.
 */
using NomNom.Models;
using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveSettlementView.xaml
    /// </summary>
    public partial class EditorSaveSettlementView : UserControl
    {
        public EditorSaveSettlementView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
