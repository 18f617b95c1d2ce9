using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for SettingsDialog.xaml
/// </summary>
public partial class SettingsDialog : UserControl
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="SettingsDialog"/> class.
	/// </summary>
	public SettingsDialog()
	{
		StaticI18N.RegisterFrameworkElement(this);

		this.InitializeComponent();
	}

	#endregion
	#endregion
}
