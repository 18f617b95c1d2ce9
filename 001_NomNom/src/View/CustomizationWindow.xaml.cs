using System.Windows;
using NomNom.Enums;
using Prism.Events;

namespace NomNom.View;

/// <summary>
/// Interaction logic for CustomizationWindow.xaml
/// </summary>
public partial class CustomizationWindow : Window
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="CustomizationWindow"/> class.
	/// </summary>
	public CustomizationWindow()
	{
		this.InitializeComponent();
	}

	#endregion
	#endregion
}
