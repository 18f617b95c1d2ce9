/*
 * Backs the save editor screen, exposing flags from Global.SaveContainer that tell which sections
 * apply to the loaded save, plus a label for its active context. The constructor registers one
 * view type per named region, so each section's view is created when its region appears.
 */
using System;
using libNOM.io.Enums;
using NomNom.Views;
using Prism.Regions;

namespace NomNom.ViewModels;

/// <summary>
/// With KeepAlive false, Prism drops this from its region on navigation away, so a new instance is
/// built next time.
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class EditorSaveViewModel
{

    public bool HasExpedition => Global.SaveContainer.HasActiveExpedition;

    public bool HasBase => Global.SaveContainer.HasBase;

    public bool HasFreighter => Global.SaveContainer.HasFreighter;

    public bool HasSettlement => Global.SaveContainer.HasSettlement;

    public bool IsCompanions => Global.SaveContainer.IsVersion320Companions;

    /// <summary>
    /// Apart from the save version, this is also false on the Library platform.
    /// </summary>
    public bool IsFrontiers => Global.SaveContainer.IsVersion360Frontiers && !Global.Platform.PlatformEnum.Equals(PlatformEnum.Library);

    public bool IsOutlaws => Global.SaveContainer.IsVersion385Outlaws;

    /// <summary>
    /// A null SaveContainer gives null, which falls through to "None"; the Main context is labelled
    /// "Primary".
    /// </summary>
    public string ActiveContext => Global.SaveContainer?.ActiveContext switch
    {
        SaveContextQueryEnum.Expedition => "Expedition",
        SaveContextQueryEnum.Main => "Primary",
        _ => "None"
    };

    public IRegionManager RegionManager { get; }

    public EditorSaveViewModel(IRegionManager regionManager)
    {
        // Each region name gets exactly one view type, instantiated by Prism when a region with
        // that name is created.
        RegionManager = regionManager;
        regionManager.RegisterViewWithRegion<EditorSaveGeneralView>("EditorSaveGeneralRegion");
        regionManager.RegisterViewWithRegion<EditorSaveSuitView>("EditorSaveSuitRegion");
        regionManager.RegisterViewWithRegion<EditorSaveStarshipView>("EditorSaveStarshipRegion");
        regionManager.RegisterViewWithRegion<EditorSaveSquadronView>("EditorSaveSquadronRegion");
        regionManager.RegisterViewWithRegion<EditorSaveWeaponView>("EditorSaveWeaponRegion");
        regionManager.RegisterViewWithRegion<EditorSaveVehicleView>("EditorSaveVehicleRegion");
        regionManager.RegisterViewWithRegion<EditorSaveBaseView>("EditorSaveBaseRegion");
        regionManager.RegisterViewWithRegion<EditorSaveFreighterView>("EditorSaveFreighterRegion");
        regionManager.RegisterViewWithRegion<EditorSaveFrigateView>("EditorSaveFrigateRegion");
        regionManager.RegisterViewWithRegion<EditorSaveDiscoveryView>("EditorSaveDiscoveryRegion");
        regionManager.RegisterViewWithRegion<EditorSaveSynthesisView>("EditorSaveSynthesisRegion");
        regionManager.RegisterViewWithRegion<EditorSaveCatalogueView>("EditorSaveCatalogueRegion");
        regionManager.RegisterViewWithRegion<EditorSaveMilestoneView>("EditorSaveMilestoneRegion");
        regionManager.RegisterViewWithRegion<EditorSaveExpeditionView>("EditorSaveExpeditionRegion");
        regionManager.RegisterViewWithRegion<EditorSaveCompanionView>("EditorSaveCompanionRegion");
        regionManager.RegisterViewWithRegion<EditorSaveSettlementView>("EditorSaveSettlementRegion");
    }
}
