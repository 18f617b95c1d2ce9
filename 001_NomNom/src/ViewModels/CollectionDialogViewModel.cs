using libNOM.collect;
using libNOM.io.Enums;
using NomNom.Interfaces;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.IO;

namespace NomNom.ViewModels;

public class CollectionDialogViewModel : DialogBase, IInternationalization
{
    private int _index;
    private string _type;
    private DelegateCommand _commandAdd, _commandRemove, _commandRefresh, _commandOkay;

    public CollectionItem SelectedItem { get; set; }

    protected override string I18N_WINDOW_TITLE { get; } = "COLLECTION_DIALOG_TITLE";

    public ObservableCollection<CollectionItem> Collection { get; } = [];

    public CollectionDialogViewModel()
    {
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        SetInternationalizationProperties();
    }

    public DelegateCommand CollectionAddCommand => _commandAdd ?? (_commandAdd = new DelegateCommand(CollectionAdd));
    private void CollectionAdd()
    {
        string? filter = _type switch
        {
            "Outfit" => "Outfit (*.ott)|*.ott",
            "Starship" => "Starship (*.shp, *.sh0)|*.shp;*.sh0",
            "SquadronPilot" => "Squadron Pilot (*.sqd)|*.sqd",
            "Weapon" => "Multi-Tool (*.mlt, *.wp0)|*.mlt;*.wp0",
            "Vehicle" => "Vehicle (*.exo)|*.exo",
            "Companion" => "Companion (*.cmp, *.pet)|*.cmp;*.pet",
            "Freighter" => "Freighter (*.frt)|*.frt",
            "Frigate" => "Frigate (*.flt)|*.flt",
            "Place" => "Place (*.plc)|*.plc",
            "Settlement" => "Settlement (*.stl)|*.stl",
            _ => null
        };

        var dialog = filter != null ?
            new VistaOpenFileDialog() { InitialDirectory = Settings.PathCollection, Filter = filter } :
            new VistaOpenFileDialog() { InitialDirectory = Settings.PathCollection };

        if (dialog.ShowDialog() != true) return;

        var file = new FileInfo(dialog.FileName);

        switch (_type)
        {
            case "Outfit":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_OUTFIT, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.OutfitCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "Starship":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_STARSHIP, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.StarshipCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "SquadronPilot":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_SQUADRON, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.SquadronPilotCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "Weapon":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_WEAPON, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.WeaponCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "Vehicle":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_VEHICLE, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.VehicleCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "Companion":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_COMPANION, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.CompanionCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "Freighter":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_FREIGHTER, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.FreighterCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "Frigate":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_FRIGATE, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.FrigateCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }

            case "Settlement":
                {
                    var path = Path.Join(Global.PATH_COLLECTION_SETTLEMENT, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    Global.SettlementCollection.AddOrUpdate(path, out var item);
                    Collection.Add(item);
                    break;
                }
        }
    }

    public DelegateCommand CollectionRemoveCommand => _commandRemove ?? (_commandRemove = new DelegateCommand(CollectionRemove));
    private void CollectionRemove()
    {
        if (SelectedItem?.Location?.Exists == true)
        {
            File.Delete(SelectedItem.Location.FullName);
        }

        if (SelectedItem != null)
        {
            switch (_type)
            {
                case "Outfit":
                    Global.OutfitCollection.Remove(SelectedItem);
                    break;
                case "Starship":
                    Global.StarshipCollection.Remove(SelectedItem);
                    break;
                case "SquadronPilot":
                    Global.SquadronPilotCollection.Remove(SelectedItem);
                    break;
                case "Weapon":
                    Global.WeaponCollection.Remove(SelectedItem);
                    break;
                case "Vehicle":
                    Global.VehicleCollection.Remove(SelectedItem);
                    break;
                case "Companion":
                    Global.CompanionCollection.Remove(SelectedItem);
                    break;
                case "Freighter":
                    Global.FreighterCollection.Remove(SelectedItem);
                    break;
                case "Frigate":
                    Global.FrigateCollection.Remove(SelectedItem);
                    break;
                case "Settlement":
                    Global.SettlementCollection.Remove(SelectedItem);
                    break;
            }

            Collection.Remove(SelectedItem);
        }
    }

    public DelegateCommand CollectionRefreshCommand => _commandRefresh ?? (_commandRefresh = new DelegateCommand(CollectionRefresh));
    private void CollectionRefresh()
    {
        switch (_type)
        {
            case "Outfit":
                Global.BuildOutfitCollection();

                Collection.Clear();
                Collection.AddRange(Global.OutfitCollection);
                break;
            case "Starship":
                Global.BuildStarshipCollection();

                Collection.Clear();
                Collection.AddRange(Global.StarshipCollection);
                break;
            case "SquadronPilot":
                Global.BuildSquadronPilotCollection();

                Collection.Clear();
                Collection.AddRange(Global.SquadronPilotCollection);
                break;
            case "Weapon":
                Global.BuildWeaponCollection();

                Collection.Clear();
                Collection.AddRange(Global.WeaponCollection);
                break;
            case "Vehicle":
                Global.BuildVehicleCollection();

                Collection.Clear();
                Collection.AddRange(Global.VehicleCollection);
                break;
            case "Companion":
                Global.BuildCompanionCollection();

                Collection.Clear();
                Collection.AddRange(Global.CompanionCollection);
                break;
            case "Freighter":
                Global.BuildFreighterCollection();

                Collection.Clear();
                Collection.AddRange(Global.FreighterCollection);
                break;
            case "Frigate":
                Global.BuildFrigateCollection();

                Collection.Clear();
                Collection.AddRange(Global.FrigateCollection);
                break;
            case "Settlement":
                Global.BuildSettlementCollection();

                Collection.Clear();
                Collection.AddRange(Global.SettlementCollection);
                break;
        }
    }

    public DelegateCommand CommandOkay => _commandOkay ?? (_commandOkay = new DelegateCommand(Okay));
    private void Okay()
    {
        SelectedItem?.Import(Global.SaveContainer.GetJsonObject(), _index);
        CloseDialog(ButtonResult.OK);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        _index = parameters.GetValue<int>("index");
        _type = parameters.GetValue<string>("type");

        switch (_type)
        {
            case "Outfit":
                Collection.AddRange(Global.OutfitCollection);
                break;
            case "Starship":
                Collection.AddRange(Global.StarshipCollection);
                break;
            case "SquadronPilot":
                Collection.AddRange(Global.SquadronPilotCollection);
                break;
            case "Weapon":
                Collection.AddRange(Global.WeaponCollection);
                break;
            case "Vehicle":
                Collection.AddRange(Global.VehicleCollection);
                break;
            case "Companion":
                Collection.AddRange(Global.CompanionCollection);
                break;
            case "Freighter":
                Collection.AddRange(Global.FreighterCollection);
                break;
            case "Frigate":
                Collection.AddRange(Global.FrigateCollection);
                break;
            case "Settlement":
                Collection.AddRange(Global.SettlementCollection);
                break;
        }
    }
}
