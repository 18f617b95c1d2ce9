using NomNom.Views;
using Prism.Regions;

namespace NomNom.ViewModels;

/// <summary>
/// With KeepAlive off, the account views are made again on each visit, so they show the account loaded then.
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class EditorAccountViewModel
{
    public IRegionManager RegionManager { get; }

    /// <summary>
    /// Each view is tied to a region named in EditorAccountView.xaml.
    /// </summary>
    public EditorAccountViewModel(IRegionManager regionManager)
    {
        RegionManager = regionManager;
        regionManager.RegisterViewWithRegion<EditorAccountSynthesisView>("EditorAccountSynthesisRegion");
        regionManager.RegisterViewWithRegion<EditorAccountAppearanceView>("EditorAccountAppearanceRegion");
        regionManager.RegisterViewWithRegion<EditorAccountCatalogueView>("EditorAccountCatalogueRegion");
        regionManager.RegisterViewWithRegion<EditorAccountWikiView>("EditorAccountWikiRegion");
    }
}
