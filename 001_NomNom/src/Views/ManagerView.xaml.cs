using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for ManagerView.xaml
/// </summary>
public partial class ManagerView : UserControl
{
    public ManagerView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }
}
