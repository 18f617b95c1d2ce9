using System.Windows;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for CrashWindow.xaml
/// </summary>
public partial class CrashWindow : Window
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="CrashWindow"/> class.
	/// </summary>
	public CrashWindow()
	{
		StaticI18N.RegisterFrameworkElement(this);

		this.InitializeComponent();
	}

	#endregion
	#endregion
}
