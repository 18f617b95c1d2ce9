/*
 * Tests the collection dialog's import paths: an exocraft exported from the save, and a place file
 * brought in from outside the library. CreateSave loads a save with two exocraft and two teleport
 * endpoints. It then points the collection at a folder inside the save's folder and builds the
 * place and vehicle collections from it.
 */
using libNOM.collect.Enums;
using Newtonsoft.Json.Linq;
using NomNom.Models;
using NomNom.ViewModels;
using Ookii.Dialogs.Wpf;
using Prism.Services.Dialogs;
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class CollectionTests
{
    private static SampleSave CreateSave()
    {
        var save = new SampleSave("""
            {
              "VehicleOwnership": [
                { "Name": "", "Inventory": { "Slots": [] }, "Inventory_TechOnly": { "Slots": [] } },
                { "Name": "Hauler", "Inventory": { "Slots": [ { "Id": "^WIRE_COIL", "Amount": 3, "Index": { "X": 0, "Y": 0 } } ] }, "Inventory_TechOnly": { "Slots": [] } }
              ],
              "TeleportEndpoints": [ { "Name": "Home" }, { "Name": "Outpost" } ]
            }
            """);

        Global.SaveContainerWrapper = new ContainerWrapper(save.Container);

        // Every test has its own library, read anew as at the start of the program.
        Settings.ApplyProvider();
        Settings.PathCollection = Path.Combine(save.Folder, "collection");
        Global.BuildPlaceCollection();
        Global.BuildVehicleCollection();
        return save;
    }

    [Fact]
    public void An_exported_exocraft_with_its_preview_is_imported_back_into_the_save_from_the_collection_dialog()
    {
        var save = CreateSave();
        var vehicle = new VehicleWrapper(1);
        // A preview set before the export must survive the round trip.
        vehicle.CollectionData!.Preview = [1, 2, 3];
        // The vehicle as it was at export, compared with the save after the import.
        var exported = save.PlayerStateData["VehicleOwnership"]![1]!.DeepClone();

        vehicle.Export(save.Container.GetJsonObject(), FormatEnum.Json, Global.PATH_COLLECTION_VEHICLE);
        // Name and cargo are changed and written out, so the import has to restore both in memory
        // and on disk.
        save.PlayerStateData["VehicleOwnership"]![1]!["Name"] = "Changed";
        save.PlayerStateData["VehicleOwnership"]![1]!["Inventory"]!["Slots"] = new JArray();
        Settings.ModeAutosave = false;
        Global.SaveContainerWrapper!.Unsynchronize();
        Global.Write();

        var dialog = new CollectionDialogViewModel();
        // Parameters in query form: the vehicle type and the slot, 1, that the import writes into.
        dialog.OnDialogOpened(new DialogParameters("type=Vehicle&index=1"));
        dialog.SelectedItem = Assert.Single(dialog.Collection);
        dialog.CommandOkay.Execute();
        Global.Write();

        // The import is written with the save.
        Assert.True(JToken.DeepEquals(exported, save.PlayerStateData["VehicleOwnership"]![1]));
        Assert.True(JToken.DeepEquals(exported, save.ReadFile()["BaseContext"]!["PlayerStateData"]!["VehicleOwnership"]![1]));
        Assert.Equal("Hauler", new VehicleWrapper(1).Name);
        Assert.Equal([1, 2, 3], new VehicleWrapper(1).CollectionData!.Preview);
    }

    [Fact]
    public void A_place_file_added_twice_is_listed_once_and_imports_after_the_other_places()
    {
        var save = CreateSave();
        var outside = Path.Combine(save.Folder, "download");
        // The second place, Outpost, is exported compressed to a folder outside the collection,
        // and the file dialog hook returns that file.
        Global.PlaceCollection.GetOrAdd(save.Container.GetJsonObject(), 1).Export(save.Container.GetJsonObject(), FormatEnum.Compressed, outside);
        VistaOpenFileDialog.ChosenFile = Directory.GetFiles(outside).Single();

        // The place dialog is opened without an index; the file is chosen twice.
        var dialog = new CollectionDialogViewModel();
        dialog.OnDialogOpened(new DialogParameters("type=Place"));
        dialog.CollectionAddCommand.Execute();
        dialog.CollectionAddCommand.Execute();

        // Adding the same file twice leaves one file in the library.
        Assert.Single(Directory.GetFiles(Global.PATH_COLLECTION_PLACE));
        dialog.SelectedItem = Assert.Single(dialog.Collection);
        dialog.CommandOkay.Execute();

        // With no index the import is appended after the existing places.
        Assert.Equal(["Home", "Outpost", "Outpost"], save.PlayerStateData["TeleportEndpoints"]!.Select(p => (string?)p["Name"]));
    }
}
