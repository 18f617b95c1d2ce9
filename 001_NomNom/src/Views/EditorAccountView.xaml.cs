using Prism.Regions;
using NomNom.ViewModels;
using System.Windows.Controls;
using System.Windows;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorAccountView.xaml
/// </summary>
public partial class EditorAccountView : UserControl
{
    public EditorAccountView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();

        SetRegions();
    }

    /// <summary>
    /// Instantiates all region managers in EditorAccountView.xaml
    /// </summary>
    private void SetRegions()
    {
        if (DataContext is EditorAccountViewModel)
        {
            SetRegion(EditorAccountSynthesisRegion);
            SetRegion(EditorAccountAppearanceRegion);
            SetRegion(EditorAccountCatalogueRegion);
            SetRegion(EditorAccountWikiRegion);
        }
    }

    /// <summary>
    /// Instantiate a single region manager, and set the region to specified content control
    /// </summary>
    private void SetRegion(ContentControl content)
    {
        var context = (DataContext as EditorAccountViewModel)!;
        var regionName = content.Name!;

        if (context.RegionManager.Regions.ContainsRegionWithName(regionName))
        {
            context.RegionManager.Regions.Remove(regionName);
        }

        RegionManager.SetRegionName(content, regionName);
        RegionManager.SetRegionManager(content, context.RegionManager);
    }
}
