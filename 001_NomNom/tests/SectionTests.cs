/*
 * CreateSave writes one save holding multitools, ships, exocraft, a freighter, frigates and
 * outfits, then builds the weapon, starship, vehicle, freighter and outfit collections for it.
 * Tests make wrappers by array index, such as WeaponWrapper(1) or StarshipWrapper(0), and set
 * their properties or call their methods. They then check the in-memory JSON, or call Global.Write
 * and read the file through Written. The settings and globals are shared static state, so the
 * class joins the SettingsTests collection.
 */
using libNOM.collect.Enums;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Models;
using NomNom.ViewModels;
using Prism.Services.Dialogs;
using Xunit;

namespace NomNom.Tests;

// The save editor sections of the suit, multitools, starships, exocraft and freighter, through the models their view
// models edit, down to the written save.
[Collection(nameof(SettingsTests))]
public class SectionTests
{
    /// <summary>
    /// A 2×2 inventory with all four cells valid. The index i gives X = i % 2 and Y = i / 2, so the
    /// cells are (0,0), (1,0), (0,1) and (1,1). Each (Id, Value) pair becomes a base stat.
    /// </summary>
    private static JObject Store(params (string Id, double Value)[] stats) => new()
    {
        ["Slots"] = new JArray(),
        ["ValidSlotIndices"] = new JArray(Enumerable.Range(0, 4).Select(i => new JObject { ["X"] = i % 2, ["Y"] = i / 2 })),
        ["SpecialSlots"] = new JArray(),
        ["Width"] = 2,
        ["Height"] = 2,
        ["Class"] = new JObject { ["InventoryClass"] = "C" },
        ["BaseStatValues"] = new JArray(stats.Select(s => new JObject { ["BaseStatID"] = s.Id, ["Value"] = s.Value })),
        ["Name"] = "",
    };

    /// <summary>
    /// The first seed element is the active flag. An inactive entry with an empty name is the free
    /// default slot. The filename gives the Rifle type, shown as "WEAPON_Rifle".
    /// </summary>
    private static JObject Multitool(string name, bool active = true) => new()
    {
        ["Name"] = name,
        ["Seed"] = new JArray(active, "0x1"),
        ["Resource"] = new JObject { ["Filename"] = "tools/rifle" },
        ["Store"] = Store(("^WEAPON_DAMAGE", 20), ("^WEAPON_MINING", 8), ("^WEAPON_SCAN", 5)),
    };

    /// <summary>
    /// The filename decides the type: "ships/fighter_a" gives Fighter and "ships/alien_b" gives the
    /// alien ship. An empty name and filename make an inactive slot.
    /// </summary>
    private static JObject Ship(string name, string filename) => new()
    {
        ["Name"] = name,
        ["Resource"] = new JObject { ["Filename"] = filename, ["Seed"] = new JArray(true, "0x2") },
        ["Inventory"] = Store(("^SHIP_DAMAGE", 30)),
        ["Inventory_TechOnly"] = Store(),
    };

    /// <summary>
    /// Deployed at 0x1234. A recalled vehicle is written with Location 0 and position and direction
    /// [0, 0, 0, -1].
    /// </summary>
    private static JObject Vehicle(string name) => new()
    {
        ["Name"] = name,
        ["Location"] = "0x1234",
        ["Position"] = new JArray(1d, 2d, 3d, 1d),
        ["Direction"] = new JArray(0d, 1d, 0d, 1d),
        ["Inventory"] = Store(),
        ["Inventory_TechOnly"] = Store(),
    };

    private static SampleSave CreateSave()
    {
        var save = new SampleSave(new JObject
        {
            ["Multitools"] = new JArray(Multitool("Alpha"), Multitool("Beta"), Multitool("Gamma"), Multitool("", active: false)),
            ["ActiveMultioolIndex"] = 2,
            ["CurrentWeapon"] = new JObject { ["GenerationSeed"] = new JArray(true, "0x1") },
            ["ShipOwnership"] = new JArray(Ship("Ship A", "ships/fighter_a"), Ship("Ship B", "ships/alien_b"), Ship("", "")),
            ["PrimaryShip"] = 0,
            ["VehicleOwnership"] = new JArray(Vehicle("Buggy"), Vehicle("Hauler")),
            ["PrimaryVehicle"] = 1,
            ["CurrentFreighter"] = new JObject { ["Filename"] = "freighters/normal", ["Seed"] = new JArray(true, "0xA") },
            ["CurrentFreighterNPC"] = new JObject { ["Filename"] = "crew/traders", ["Seed"] = new JArray(true, "0xB") },
            ["CurrentFreighterHomeSystemSeed"] = new JArray(true, "0xC"),
            ["PlayerFreighterName"] = "Home",
            ["FreighterInventory"] = Store(("^FREI_HYPERDRIVE", 250)),
            ["FreighterInventory_TechOnly"] = Store(),
            ["FleetFrigates"] = new JArray(new JObject { ["HomeSystemSeed"] = new JArray(true, "0x1") }, new JObject { ["HomeSystemSeed"] = new JArray(true, "0x2") }),
            ["CharacterCustomisationData"] = new JArray(new JObject { ["CustomData"] = new JObject { ["PaletteID"] = "worn" } }),
            ["Outfits"] = new JArray(new JObject { ["PaletteID"] = "saved" }),
        }.ToString());

        Settings.ModeAutosave = false;
        Settings.ApplyProvider();
        Settings.PathCollection = Path.Combine(save.Folder, "collection");
        Global.BuildWeaponCollection();
        Global.BuildStarshipCollection();
        Global.BuildVehicleCollection();
        Global.BuildFreighterCollection();
        Global.BuildOutfitCollection();
        return save;
    }

    /// <summary>
    /// Reads the file, so only what Global.Write has written shows up.
    /// </summary>
    private static JToken Written(SampleSave save) => save.ReadFile()["BaseContext"]!["PlayerStateData"]!;

    [Fact]
    public void A_renamed_multitool_made_primary_is_written_to_the_save()
    {
        var save = CreateSave();
        var beta = new WeaponWrapper(1);

        // Beta's index 1 becomes the active one, and Gamma stops being primary.
        beta.SetAsPrimary();
        Global.Write();

        Assert.Equal(1, Written(save)["ActiveMultioolIndex"]!.Value<int>());
        Assert.True(beta.IsPrimary);
        Assert.False(new WeaponWrapper(2).IsPrimary);

        beta.Name = "Renamed";
        Global.Write();

        Assert.Equal("Renamed", Written(save)["Multitools"]![1]!["Name"]!.Value<string>());
        // The display name is the index in brackets, the type key, then the quoted name.
        Assert.Equal("[1] WEAPON_Rifle \"Renamed\"", beta.DisplayName);
    }

    [Fact]
    public void Deleting_a_multitool_keeps_the_active_one_and_the_others_on_their_entries()
    {
        var save = CreateSave();
        var alpha = new WeaponWrapper(0);
        var gamma = new WeaponWrapper(2);

        // Deleting reports the removed index (0). Every later wrapper must be shifted by it, as
        // Gamma is here from 2 to 1.
        alpha.Invalidate(out var removed);
        gamma.RebuildIndex(removed);
        // Sets the first base stat value, damage, in Gamma's store.
        gamma.BaseStatDamage = 50;
        Global.Write();

        // Gamma, the active one, moved from 2 to 1, and the active index with it; a default takes the freed place.
        var multitools = Written(save)["Multitools"]!;
        Assert.Equal(["Beta", "Gamma", "", ""], multitools.Select(m => m["Name"]!.Value<string>()));
        Assert.False(multitools[3]!["Seed"]![0]!.Value<bool>());
        Assert.Equal(1, Written(save)["ActiveMultioolIndex"]!.Value<int>());
        Assert.True(gamma.IsPrimary);
        Assert.Equal("Gamma", gamma.Name);
        // Its inventory and its name follow it to the new position.
        Assert.Equal(50, multitools[1]!["Store"]!["BaseStatValues"]![0]!["Value"]!.Value<double>());
        Assert.Equal(20, multitools[2]!["Store"]!["BaseStatValues"]![0]!["Value"]!.Value<double>());
        Assert.StartsWith("[1] ", gamma.DisplayName);
        // The deleted wrapper stands for the default multitool at the end, type included.
        Assert.Equal(new WeaponWrapper(3).Type, alpha.Type);
    }

    [Fact]
    public void The_installed_technology_flags_follow_the_inventory_edits()
    {
        CreateSave();
        var weapon = new WeaponWrapper(0);
        var freighter = new FreighterWrapper();
        var changed = new List<string?>();
        // Collects the names of changed properties from both wrappers.
        weapon.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        freighter.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        weapon.Inventories[0].Slots[0]!.AddItem(Global.GetItem("^SCAN1")!, 1, true);
        freighter.Inventories[1].Slots[0]!.AddItem(Global.GetItem("^F_SCANNER")!, 1, true);

        Assert.True(weapon.IsTechInstalledScanner);
        Assert.True(freighter.IsTechInstalledScanner);
        // Each wrapper reported the flag once.
        Assert.Equal(2, changed.Count(c => c == nameof(WeaponWrapper.IsTechInstalledScanner)));

        // Deleting the item clears the flag again and says so.
        changed.Clear();
        weapon.Inventories[0].Slots[0]!.DeleteItem();

        Assert.False(weapon.IsTechInstalledScanner);
        Assert.Contains(nameof(WeaponWrapper.IsTechInstalledScanner), changed);
    }

    [Fact]
    public void A_renamed_starship_made_primary_is_written_to_the_save()
    {
        var save = CreateSave();
        var ship = new StarshipWrapper(1);

        // Index 1 becomes the primary ship.
        ship.SetAsPrimary();
        Global.Write();

        Assert.Equal(1, Written(save)["PrimaryShip"]!.Value<int>());
        Assert.True(ship.IsPrimary);
        Assert.False(new StarshipWrapper(0).IsPrimary);

        ship.Name = "Renamed";
        Global.Write();

        Assert.Equal("Renamed", Written(save)["ShipOwnership"]![1]!["Name"]!.Value<string>());
        // "ships/alien_b" is shown as the SHIP_Alien type.
        Assert.Equal("[1] SHIP_Alien \"Renamed\"", ship.DisplayName);
    }

    [Fact]
    public void A_starship_is_typed_by_its_model_and_deleting_empties_its_slot_only()
    {
        var save = CreateSave();
        var fighter = new StarshipWrapper(0);
        var alien = new StarshipWrapper(1);

        // Either resource of a type gives that type; the alien ship holds the alien inventories.
        Assert.Equal((int)ShipClassEnum.Fighter, fighter.Type);
        Assert.True(alien.IsAlien);
        Assert.IsType<InventoryStarshipLiving>(alien.Inventories[0]);
        Assert.False(new StarshipWrapper(2).IsActive);
        Assert.Equal(30, fighter.BaseStatDamage);

        // A new type writes that type's first resource; a class goes to every inventory of the ship.
        fighter.Type = (int)ShipClassEnum.Shuttle;
        fighter.Class = (int)InventoryClassEnum.A;

        Assert.Equal("ships/shuttle_a", save.PlayerStateData["ShipOwnership"]![0]!["Resource"]!["Filename"]!.Value<string>());
        Assert.All(fighter.Inventories, i => Assert.Equal(InventoryClassEnum.A, i.Class));

        // Empties only the alien ship's slot. The list keeps three entries, and the fighter stays
        // on its entry with its name.
        alien.Invalidate();

        Assert.False(alien.IsActive);
        Assert.Equal(3, save.PlayerStateData["ShipOwnership"]!.Count());
        Assert.Equal("Ship A", fighter.Name);
        Assert.True(fighter.IsActive);
    }

    [Fact]
    public void A_deleted_exocraft_is_recalled_and_another_one_made_primary_in_the_save()
    {
        var save = CreateSave();
        var buggy = new VehicleWrapper(0);
        var hauler = new VehicleWrapper(1);
        Assert.True(hauler.IsDeployed);

        // Deletes the Hauler, which was the primary and deployed vehicle; the Buggy is then made
        // primary.
        hauler.Invalidate();
        buggy.SetAsPrimary();
        Global.Write();

        var written = Written(save);
        Assert.Equal(0, written["VehicleOwnership"]![1]!["Location"]!.Value<int>());
        Assert.Equal([0d, 0d, 0d, -1d], written["VehicleOwnership"]![1]!["Position"]!.Values<double>());
        Assert.Equal([0d, 0d, 0d, -1d], written["VehicleOwnership"]![1]!["Direction"]!.Values<double>());
        Assert.Equal(0, written["PrimaryVehicle"]!.Value<int>());
        Assert.False(hauler.IsDeployed);
        Assert.True(buggy.IsPrimary);
        Assert.Equal("Hauler", hauler.Name);
    }

    [Fact]
    public void The_freighter_class_reaches_every_inventory_and_its_home_seed_every_frigate()
    {
        var save = CreateSave();
        var freighter = new FreighterWrapper();

        // The class goes to both freighter inventories.
        freighter.Class = (int)InventoryClassEnum.S;
        // The seed is upper-cased: "0xabc" is written as "0xABC".
        freighter.HomeSeed = "0xabc";
        // Copies the freighter's home seed into every frigate, both of them here.
        freighter.SyncHomeSeedToFrigates();
        Global.Write();

        var written = Written(save);
        Assert.Equal("S", written["FreighterInventory"]!["Class"]!["InventoryClass"]!.Value<string>());
        Assert.Equal("S", written["FreighterInventory_TechOnly"]!["Class"]!["InventoryClass"]!.Value<string>());
        Assert.Equal("0xABC", written["CurrentFreighterHomeSystemSeed"]![1]!.Value<string>());
        Assert.Equal(["0xABC", "0xABC"], written["FleetFrigates"]!.Select(f => f["HomeSystemSeed"]![1]!.Value<string>()));
    }

    [Fact]
    public void The_worn_outfit_is_exported_and_imported_back_at_the_place_the_collection_knows()
    {
        var save = CreateSave();
        var json = save.Container.GetJsonObject();
        // Index -1 stands for the worn outfit at CharacterCustomisationData[0].CustomData, while 0
        // is the first saved outfit.
        var worn = new OutfitWrapper(json, -1);
        var saved = new OutfitWrapper(json, 0);

        Assert.Equal("BaseContext.PlayerStateData.CharacterCustomisationData[0].CustomData", worn.Data.JsonPath);
        Assert.Equal("BaseContext.PlayerStateData.Outfits[0]", saved.Data.JsonPath);
        Assert.Equal("Current outfit", worn.DisplayName);
        Assert.Equal("Saved outfit 1", saved.DisplayName);

        worn.Export(json, FormatEnum.Json, Global.PATH_COLLECTION_OUTFIT);
        // The worn palette changes after the export, so the import must bring "worn" back.
        save.PlayerStateData["CharacterCustomisationData"]![0]!["CustomData"]!["PaletteID"] = "changed";

        // The suit section opens the collection with the selected outfit's index.
        var dialog = new CollectionDialogViewModel();
        // The parameters carry the collection type and the outfit index. Index -1 sends the import
        // to the worn outfit.
        dialog.OnDialogOpened(new DialogParameters($"type={CollectionTypeEnum.Outfit}&index={worn.Index}"));
        dialog.SelectedItem = Assert.Single(dialog.Collection);
        // Okay imports the chosen item at that index, leaving the saved outfit as it was.
        dialog.CommandOkay.Execute();

        Assert.Equal("worn", save.PlayerStateData["CharacterCustomisationData"]![0]!["CustomData"]!["PaletteID"]!.Value<string>());
        Assert.Equal("saved", save.PlayerStateData["Outfits"]![0]!["PaletteID"]!.Value<string>());
    }
}
