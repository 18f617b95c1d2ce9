using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for SaveTransferDialog.xaml
/// </summary>
public partial class SaveTransferDialog : UserControl
{
    public SaveTransferDialog()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
    }
}
