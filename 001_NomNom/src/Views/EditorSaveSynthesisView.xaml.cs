using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveSynthesisView.xaml
    /// </summary>
    public partial class EditorSaveSynthesisView : UserControl
    {
        /// <summary>
        /// Registers the view for translation before its XAML is loaded.
        /// </summary>
        public EditorSaveSynthesisView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
        }
    }
}
