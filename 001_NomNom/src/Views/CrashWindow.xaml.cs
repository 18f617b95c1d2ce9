using System.Windows;
using NomNom.ViewModels;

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

		// App.SendReport sets the view model after construction; the report is written once more on closing.
		Closing += (_, e) => (DataContext as CrashWindowViewModel)?.EventClosing.Execute(e);
	}

	#endregion
	#endregion
}
