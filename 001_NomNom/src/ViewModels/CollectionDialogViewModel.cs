/*
 * Backs a dialog that lists the stored items of one collection kind, chosen by the "type" dialog
 * parameter. The user can add files to that collection, delete them, reload the list from disk, or
 * import the selected item into the open save. OnDialogOpened has to run before any command,
 * because it sets _type and _index, which every command reads, and it fills Collection from the
 * matching shared Global collection. Adding, removing and refreshing each keep two lists in step:
 * the shared Global collection for the type and the Collection shown in the view.
 */
using libNOM.collect;
using libNOM.io.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;
using Ookii.Dialogs.Wpf;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.IO;

namespace NomNom.ViewModels;

public class CollectionDialogViewModel : DialogBase, IInternationalization
{
    /// <summary>
    /// Array position in the save that Okay writes the selected item into; it is -1 when the dialog
    /// was opened without an "index" parameter.
    /// </summary>
    private int _index;
    /// <summary>
    /// Collection kind taken from the dialog parameters. Every switch in this class branches on it,
    /// so the strings must match exactly, letter case included.
    /// </summary>
    private string _type;
    /// <summary>
    /// Each command is created on first access and then reused.
    /// </summary>
    private DelegateCommand _commandAdd, _commandRemove, _commandRefresh, _commandOkay;

    /// <summary>
    /// Bound from the view; it is null when nothing is selected, which both the remove step and
    /// Okay check for.
    /// </summary>
    public CollectionItem SelectedItem { get; set; }

    protected override string I18N_WINDOW_TITLE { get; } = "COLLECTION_DIALOG_TITLE";

    /// <summary>
    /// The list the view shows. It is filled by copying items from a Global collection, so every
    /// add or remove has to be applied to both lists.
    /// </summary>
    public ObservableCollection<CollectionItem> Collection { get; } = [];

    public CollectionDialogViewModel()
    {
        // The handler is attached to a static event, so the translated properties update whenever
        // the culture switches while this instance exists; the direct call below applies the
        // current culture once.
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        SetInternationalizationProperties();
    }

    public DelegateCommand CollectionAddCommand => _commandAdd ?? (_commandAdd = new DelegateCommand(CollectionAdd));
    private void CollectionAdd()
    {
        // Open-file filter in "label|patterns" form, with several patterns joined by semicolons;
        // for example, "Starship" accepts both .shp and .sh0. A type not listed here gives null.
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
            "Base" => "Base (*.bse)|*.bse",
            _ => null
        };

        // A null filter leaves the dialog showing all files; either way it starts in
        // Settings.PathCollection.
        var dialog = filter != null ?
            new VistaOpenFileDialog() { InitialDirectory = Settings.PathCollection, Filter = filter } :
            new VistaOpenFileDialog() { InitialDirectory = Settings.PathCollection };

        // ShowDialog returns a nullable bool, and both cancel (false) and null end the command
        // without changing anything.
        if (dialog.ShowDialog() != true) return;

        var file = new FileInfo(dialog.FileName);

        // Every case runs the same three steps with its own folder and collection: make sure the
        // folder exists, copy the file into it, and register the file. A type without a case does
        // nothing after the file is picked.
        switch (_type)
        {
            case "Outfit":
                {
                    // CreateDirectory creates the folder if needed and returns it; the target
                    // keeps the picked file's name, so picking "a.ott" anywhere yields "a.ott"
                    // inside the outfit folder.
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_OUTFIT).FullName, file.Name);
                    // The copy is skipped when the user picked a file already inside the folder,
                    // because copying a file onto itself throws. Overwrite is true, so a
                    // same-named file already in the folder is replaced.
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    // The item is appended to the view list only when AddOrUpdate returns true; on
                    // false the view list is left unchanged.
                    if (Global.OutfitCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Starship":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_STARSHIP).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.StarshipCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "SquadronPilot":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_SQUADRON).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.SquadronPilotCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Weapon":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_WEAPON).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.WeaponCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Vehicle":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_VEHICLE).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.VehicleCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Companion":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_COMPANION).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.CompanionCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Freighter":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_FREIGHTER).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.FreighterCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Frigate":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_FRIGATE).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.FrigateCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Settlement":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_SETTLEMENT).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.SettlementCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Base":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_BASE).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.BaseCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }

            case "Place":
                {
                    var path = Path.Join(Directory.CreateDirectory(Global.PATH_COLLECTION_PLACE).FullName, file.Name);
                    if (file.FullName != path) File.Copy(file.FullName, path, true);
                    if (Global.PlaceCollection.AddOrUpdate(path, out var item))
                        Collection.Add(item);
                    break;
                }
        }
    }

    public DelegateCommand CollectionRemoveCommand => _commandRemove ?? (_commandRemove = new DelegateCommand(CollectionRemove));
    private void CollectionRemove()
    {
        // The backing file is deleted first, and only if it still exists. The null-conditional
        // chain skips this when there is no selection or no location.
        if (SelectedItem?.Location?.Exists == true)
        {
            File.Delete(SelectedItem.Location.FullName);
        }

        // The item is removed from the shared collection for the type before it is removed from
        // the view list, so both lists drop it.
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
                case "Base":
                    Global.BaseCollection.Remove(SelectedItem);
                    break;
                case "Place":
                    Global.PlaceCollection.Remove(SelectedItem);
                    break;
            }

            Collection.Remove(SelectedItem);
        }
    }

    public DelegateCommand CollectionRefreshCommand => _commandRefresh ?? (_commandRefresh = new DelegateCommand(CollectionRefresh));
    private void CollectionRefresh()
    {
        // Each case rebuilds the shared collection from disk and then replaces the view list with
        // its contents. Clear runs before AddRange, so items are not listed twice.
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
            case "Base":
                Global.BuildBaseCollection();

                Collection.Clear();
                Collection.AddRange(Global.BaseCollection);
                break;
            case "Place":
                Global.BuildPlaceCollection();

                Collection.Clear();
                Collection.AddRange(Global.PlaceCollection);
                break;
        }
    }

    public DelegateCommand CommandOkay => _commandOkay ?? (_commandOkay = new DelegateCommand(Okay));
    private void Okay()
    {
        // With no selection the save is left untouched, but the dialog still closes with OK.
        if (SelectedItem is not null)
        {
            // The item writes itself into the save's JSON at _index; with -1 it is added instead,
            // as noted in OnDialogOpened.
            SelectedItem.Import(Global.SaveContainer.GetJsonObject(), _index);
            // Property path built from type and index, for example "Starship" and 2 give
            // "Starship[2]", and a missing index gives "Starship[-1]".
            Models.ModelsBase.OnSetSaveProperty(SelectedItem, $"{_type}[{_index}]");
        }
        // The dialog is closed with OK only after the import and the notification have run.
        CloseDialog(ButtonResult.OK);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // Without an index (places) the imported object is added rather than written over the first one.
        _index = parameters.ContainsKey("index") ? parameters.GetValue<int>("index") : -1;
        _type = parameters.GetValue<string>("type");

        // Collection is not cleared here, so filling it assumes the list is empty when the dialog
        // opens.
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
            case "Base":
                Collection.AddRange(Global.BaseCollection);
                break;
            case "Place":
                Collection.AddRange(Global.PlaceCollection);
                break;
        }
    }
}
