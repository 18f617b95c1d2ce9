/*
 * Builds the save editor view and binds each of its sixteen named content controls as a Prism
 * region of the view model's own region manager. Regions are therefore looked up in that manager
 * rather than in a shared one.
 */
using Prism.Regions;
using NomNom.ViewModels;
using System.Windows.Controls;
using System.Windows;

namespace NomNom.Views;

/// <summary>
/// Interaction logic for EditorSaveView.xaml
/// </summary>
public partial class EditorSaveView : UserControl
{
    public EditorSaveView()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();

        SetRegions();
    }

    /// <summary>
    /// Instantiates all region managers in EditorSaveView.xaml
    /// </summary>
    private void SetRegions()
    {
        // Regions are bound only when the DataContext is already an EditorSaveViewModel once
        // InitializeComponent has run; otherwise none is registered.
        if (DataContext is EditorSaveViewModel)
        {
            SetRegion(EditorSaveGeneralRegion);
            SetRegion(EditorSaveSuitRegion);
            SetRegion(EditorSaveStarshipRegion);
            SetRegion(EditorSaveSquadronRegion);
            SetRegion(EditorSaveWeaponRegion);
            SetRegion(EditorSaveVehicleRegion);
            SetRegion(EditorSaveBaseRegion);
            SetRegion(EditorSaveFreighterRegion);
            SetRegion(EditorSaveFrigateRegion);
            SetRegion(EditorSaveDiscoveryRegion);
            SetRegion(EditorSaveSynthesisRegion);
            SetRegion(EditorSaveCatalogueRegion);
            SetRegion(EditorSaveMilestoneRegion);
            SetRegion(EditorSaveExpeditionRegion);
            SetRegion(EditorSaveCompanionRegion);
            SetRegion(EditorSaveSettlementRegion);
        }
    }

    /// <summary>
    /// Instantiate a single region manager, and set the region to specified content control
    /// </summary>
    private void SetRegion(ContentControl content)
    {
        var context = (DataContext as EditorSaveViewModel)!;
        // The control's XAML name doubles as its region name.
        var regionName = content.Name!;

        // A region left under the same name by an earlier instance of this view is dropped first,
        // so the new control can take the name.
        if (context.RegionManager.Regions.ContainsRegionWithName(regionName))
        {
            context.RegionManager.Regions.Remove(regionName);
        }

        RegionManager.SetRegionName(content, regionName);
        RegionManager.SetRegionManager(content, context.RegionManager);
    }
}
