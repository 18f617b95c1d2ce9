using System.Windows;
using System.Windows.Controls;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for CollectionDialog.xaml
/// </summary>
public partial class CollectionDialog : UserControl
{
	#region PUBLIC

	#region CONSTRUCTORS

	/// <summary>
	/// Initializes a new instance of the <see cref="CollectionDialog"/> class.
	/// </summary>
	public CollectionDialog()
	{
		StaticI18N.RegisterFrameworkElement(this);

		this.InitializeComponent();
	}

	#endregion
	#endregion
}
