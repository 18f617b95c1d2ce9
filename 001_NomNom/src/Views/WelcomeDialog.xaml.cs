using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for WelcomeDialog.xaml
/// </summary>
public partial class WelcomeDialog : UserControl
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="WelcomeDialog"/> class.
	/// </summary>
	public WelcomeDialog()
	{
		StaticI18N.RegisterFrameworkElement(this);

		this.InitializeComponent();
	}

	#endregion
	#endregion
}
