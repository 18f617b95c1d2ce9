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

        /// <summary>
        /// Filters the grid of the box whose text changed.
        /// </summary>
        private void Filter_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as ViewModels.EditorAccountViewModelsBase)?.RefreshFilterCommand.Execute(e);
        }
    }
}
