using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for SlotOperationDialog.xaml
/// </summary>
public partial class SlotOperationDialog : UserControl
{
    public SlotOperationDialog()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }
}
