using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Prism.Events;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for CustomizerDialog.xaml
/// </summary>
public partial class CustomizerDialog : UserControl
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="CustomizerDialog"/> class.
	/// </summary>
	public CustomizerDialog()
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
