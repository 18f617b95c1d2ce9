using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for AboutDialog.xaml
/// </summary>
public partial class AboutDialog : UserControl
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="AboutDialog"/> class.
	/// </summary>
	public AboutDialog()
	{
		StaticI18N.RegisterFrameworkElement(this);

		this.InitializeComponent();
	}

	private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
	{
		Global.OpenInWebBrowser(e.Uri.ToString());
		e.Handled = true;
	}

	#endregion
	#endregion
}
