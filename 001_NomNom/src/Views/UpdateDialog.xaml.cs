using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for UpdateDialog.xaml
/// </summary>
public partial class UpdateDialog : UserControl
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="UpdateDialog"/> class.
	/// </summary>
	public UpdateDialog()
	{
		StaticI18N.RegisterFrameworkElement(this);

		this.InitializeComponent();
	}

	#endregion
	#endregion
}
