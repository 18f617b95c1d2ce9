/*
 * Each test builds a small player state from the factory helpers below and writes it to disk
 * through SampleSave. CreateSave then points the settings at that save and builds the base,
 * companion, frigate, settlement and squadron collections before a view model is made. The test
 * drives a command or property of that view model and checks the JSON in memory
 * (save.PlayerStateData) or, after Global.Write, on disk (save.ReadFile), together with the view
 * model's wrappers. Settings and Global are static state shared by every test, so the class joins
 * the SettingsTests collection, whose members xUnit does not run in parallel with each other.
 */
using System.Windows;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Models;
using NomNom.ViewModels;
using Prism.Services.Dialogs;
using Xunit;

namespace NomNom.Tests;

// The save editor's frigate, squadron, companion, base and settlement sections, driven through their view models.
[Collection(nameof(SettingsTests))]
public class SaveSectionTests
{
    /// <summary>
    /// Dialog service that shows nothing and never invokes the callback, so a command that opens a
    /// dialog returns at once with no dialog result.
    /// </summary>
    private sealed class NoDialogs : IDialogService
    {
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult>? callback = null) { }
    }

    /// <summary>
    /// NoDialogs keeps no state, so one instance serves every view model in the class.
    /// </summary>
    private static readonly IDialogService Dialogs = new NoDialogs();

    /// <summary>
    /// Builds the two-element seed array the save uses, a flag followed by the seed text:
    /// Seed("0x1") gives [true, "0x1"].
    /// </summary>
    private static JArray Seed(string seed) => new(true, seed);

    /// <summary>
    /// Frigate entry with the fields the frigate wrapper reads. It has five trait slots, where "^"
    /// marks an empty one, and eleven zero stats. The damage value goes into both DamageTaken and
    /// RepairsMade. With damage 3 the frigate counts as damaged, which is how frigate A is built in
    /// CreateFleet.
    /// </summary>
    private static JObject Frigate(string name, int damage = 0) => new()
    {
        ["CustomName"] = name,
        ["FrigateClass"] = new JObject { ["FrigateClass"] = "Combat" },
        ["Race"] = new JObject { ["AlienRace"] = "Traders" },
        ["InventoryClass"] = new JObject { ["InventoryClass"] = "C" },
        ["HomeSystemSeed"] = Seed("0x1"),
        ["ResourceSeed"] = Seed("0x2"),
        ["TraitIDs"] = new JArray("^FT_COMBAT_PRI", "^FT_COMBAT_SML", "^FT_COMBAT_MED", "^", "^"),
        ["Stats"] = new JArray(Enumerable.Repeat(0, 11)),
        ["TotalNumberOfExpeditions"] = 0,
        ["DamageTaken"] = damage,
        ["RepairsMade"] = damage,
    };

    /// <summary>
    /// Pads the perks with "^" to six slots, so one perk gives that perk followed by five "^". The
    /// population is the first of seven stats.
    /// </summary>
    private static JObject Settlement(string name, int population, params string[] perks) => new()
    {
        ["Name"] = name,
        ["SeedValue"] = "0x5",
        ["Perks"] = new JArray(perks.Concat(Enumerable.Repeat("^", 6 - perks.Length))),
        ["Stats"] = new JArray(population, 0, 0, 0, 0, 0, 0),
        ["PendingJudgementType"] = new JObject { ["SettlementJudgementType"] = "None" },
        ["LastJudgementTime"] = 0,
        ["ProductionState"] = new JArray(),
    };

    /// <summary>
    /// The address is the name length in hex followed by "00". "Home" (length 4) gives "0x400", the
    /// BaseUA the summon test expects, and "Freighter" (length 9) gives "0x900". Each base carries
    /// two placeholder objects, which TotalObjectCount counts.
    /// </summary>
    private static JObject Base(string name, string type) => new()
    {
        ["Name"] = name,
        ["BaseType"] = new JObject { ["PersistentBaseTypes"] = type },
        ["GalacticAddress"] = $"0x{name.Length:X}00",
        ["Objects"] = new JArray(new JObject(), new JObject()),
    };

    /// <summary>
    /// Empty 1×1 class C inventory, just enough for the base editor to list it among its chests.
    /// </summary>
    private static JObject Chest() => new()
    {
        ["Slots"] = new JArray(),
        ["ValidSlotIndices"] = new JArray(),
        ["SpecialSlots"] = new JArray(),
        ["Width"] = 1,
        ["Height"] = 1,
        ["Class"] = new JObject { ["InventoryClass"] = "C" },
        ["BaseStatValues"] = new JArray(),
        ["Name"] = "",
    };

    /// <summary>
    /// The order matters. The save is written and loaded first, settings are applied next, and each
    /// collection is built only after PathCollection points into this save's own folder.
    /// </summary>
    private static SampleSave CreateSave(JObject playerStateData)
    {
        var save = new SampleSave(playerStateData.ToString());
        Global.SaveContainerWrapper = new ContainerWrapper(save.Container);

        // Autosave is turned off; the tests that check the file call Global.Write themselves.
        Settings.ApplyProvider();
        Settings.ModeAutosave = false;
        Settings.PathCollection = Path.Combine(save.Folder, "collection");
        Global.BuildBaseCollection();
        Global.BuildCompanionCollection();
        Global.BuildFrigateCollection();
        Global.BuildSettlementCollection();
        Global.BuildSquadronPilotCollection();
        // Message boxes answer OK, so a command that asks for confirmation, such as a delete, goes
        // ahead.
        MessageBox.Result = MessageBoxResult.OK;
        return save;
    }

    /// <summary>Frigates A (damaged), B and C, where B and C are out on an expedition in which C took damage.</summary>
    private static SampleSave CreateFleet() => CreateSave(new JObject
    {
        ["FleetFrigates"] = new JArray(Frigate("A", damage: 3), Frigate("B"), Frigate("C")),
        ["FleetExpeditions"] = new JArray(new JObject
        {
            ["AllFrigateIndices"] = new JArray(1, 2),
            ["ActiveFrigateIndices"] = new JArray(1, 2),
            ["DamagedFrigateIndices"] = new JArray(2),
            ["DestroyedFrigateIndices"] = new JArray(),
            ["Events"] = new JArray(new JObject { ["AffectedFrigateIndices"] = new JArray(2), ["AffectedFrigateResponses"] = new JArray(), ["RepairingFrigateIndices"] = new JArray(), ["Success"] = false }),
            ["NextEventToTrigger"] = 0,
            ["StartTime"] = 0,
        }),
    });

    [Fact]
    public void Deleting_a_frigate_removes_it_from_the_save_and_the_expedition_follows_the_frigates_behind_it()
    {
        var save = CreateFleet();
        // Index 1 is frigate B, which is out on the expedition together with C.
        var editor = new EditorSaveFrigateViewModel(Dialogs) { SelectedFrigateIndex = 1 };

        editor.DeleteCommand.Execute();
        // Write puts the edit on disk, so the checks below read the file rather than the in-memory
        // JSON.
        Global.Write();

        var written = save.ReadFile()["BaseContext"]!["PlayerStateData"]!;
        Assert.Equal(["A", "C"], written["FleetFrigates"]!.Select(f => f["CustomName"]!.Value<string>()));
        var expedition = written["FleetExpeditions"]![0]!;
        // Trace: B at index 1 drops out and C moves from index 2 to index 1. The lists [1, 2] and
        // [2] therefore both end up as [1].
        Assert.Equal([1], expedition["AllFrigateIndices"]!.Values<int>());
        Assert.Equal([1], expedition["DamagedFrigateIndices"]!.Values<int>());
        Assert.Equal([1], expedition["Events"]![0]!["AffectedFrigateIndices"]!.Values<int>());

        // The wrapper of C follows its entry, including its collection item.
        var c = editor.FrigateCollection[1];
        Assert.Equal(["A", "C"], editor.FrigateCollection.Select(f => f.Name));
        Assert.True(c.IsOnExpeditionDamaged);
        Assert.False(c.IsOnExpeditionDestroyed);
        // A, on no expedition, is neither damaged nor destroyed on one.
        Assert.False(editor.FrigateCollection[0].IsOnExpeditionDamaged || editor.FrigateCollection[0].IsOnExpeditionDestroyed);
        // The collection item's JSON path is renewed with the new index, so it ends in
        // FleetFrigates[1] and not [2].
        Assert.EndsWith("FleetFrigates[1]", c.CollectionData!.JsonPath);
    }

    [Fact]
    public void Repairing_a_frigate_clears_its_damage_and_marks_the_save_for_writing()
    {
        var save = CreateFleet();
        var editor = new EditorSaveFrigateViewModel(Dialogs);

        // The first frigate, A, is selected by default; it was built with damage 3.
        Assert.True(editor.SelectedFrigate.IsDamaged);
        editor.RepairCommand.Execute();

        Assert.False(editor.SelectedFrigate.IsDamaged);
        // Repair changes only the JSON in memory, with no Global.Write. IsSynced being false shows
        // the container now differs from the file.
        Assert.Equal(0, save.PlayerStateData["FleetFrigates"]![0]!["RepairsMade"]!.Value<int>());
        Assert.False(save.Container.IsSynced);
    }

    [Fact]
    public void A_removed_trait_is_emptied_and_a_single_frigate_can_be_copied()
    {
        var save = CreateSave(new JObject { ["FleetFrigates"] = new JArray(Frigate("A")) });
        var editor = new EditorSaveFrigateViewModel(Dialogs);

        // The argument names the property of the slot. The third trait becomes "^" while the list
        // stays five long, and the wrapper's Trait3 reads null.
        editor.RemoveTraitCommand.Execute("Trait3");
        // Copying the only frigate appends a second one, both in the save and in the editor's
        // collection.
        editor.CopyCommand.Execute();

        Assert.Equal(["^FT_COMBAT_PRI", "^FT_COMBAT_SML", "^", "^", "^"], save.PlayerStateData["FleetFrigates"]![0]!["TraitIDs"]!.Values<string>());
        Assert.Null(editor.SelectedFrigate.Trait3);
        Assert.Equal(2, save.PlayerStateData["FleetFrigates"]!.Count());
        Assert.Equal(2, editor.FrigateCollection.Count);
    }

    [Fact]
    public void A_frigate_changed_to_a_deep_space_one_offers_and_shows_the_deep_space_traits()
    {
        var save = CreateSave(new JObject { ["FleetFrigates"] = new JArray(Frigate("A")) });
        var editor = new EditorSaveFrigateViewModel(Dialogs);

        // Changing the class rewrites the FrigateClass text and swaps the offered traits. The
        // second slot now shows ^FT_DEEP_2 instead of the combat trait it held.
        editor.SelectedTypeIndex = (int)FrigateClassEnum.DeepSpace;

        Assert.Equal(["^FT_DEEP_1", "^FT_DEEP_2", "^FT_DEEP_3", "^FT_DEEP_4", "^FT_DEEP_5"], editor.SelectedFrigate.Traits.Select(t => t.Id));
        Assert.Equal("^FT_DEEP_2", editor.SelectedFrigate.Trait2!.Id);
        Assert.Equal("DeepSpace", save.PlayerStateData["FleetFrigates"]![0]!["FrigateClass"]!["FrigateClass"]!.Value<string>());
    }

    /// <summary>
    /// North sits at 0 with one perk, Unused at 1 with population 0, and South at 2. The deletion
    /// test shows the population-0 entry is not listed by the editor.
    /// </summary>
    private static SampleSave CreateSettlements() => CreateSave(new JObject
    {
        ["SettlementStatesV2"] = new JArray(Settlement("North", 10, "^SP_MARKET"), Settlement("Unused", 0), Settlement("South", 20)),
    });

    [Fact]
    public void A_perk_is_set_with_its_seed_and_removed_in_any_slot()
    {
        var save = CreateSettlements();
        var editor = new EditorSaveSettlementViewModel(Dialogs);
        // The first listed settlement, North, is selected by default.
        var settlement = editor.SelectedSettlement;

        settlement.Perk2Id = settlement.Perks.Single(p => p.Id == "^SP_FESTIVAL");
        settlement.Perk2Seed = 42;
        // The seed is appended to the perk id after "#": ^SP_FESTIVAL with seed 42 becomes
        // "^SP_FESTIVAL#42".
        Assert.Equal(["^SP_MARKET", "^SP_FESTIVAL#42"], save.PlayerStateData["SettlementStatesV2"]![0]!["Perks"]!.Values<string>().Take(2));

        // The argument names the slot, here the second perk, which is set back to "^".
        editor.RemovePerkCommand.Execute("Perk2");
        // A perk box that loses its list on a change of settlement sends null: it removes nothing.
        settlement.Perk1Id = null;

        // Perk1 still holds ^SP_MARKET after the null assignment, and only slot 2 was emptied.
        Assert.Equal(["^SP_MARKET", "^"], save.PlayerStateData["SettlementStatesV2"]![0]!["Perks"]!.Values<string>().Take(2));
        Assert.Null(settlement.Perk2Id);
    }

    [Fact]
    public void Perk_texts_name_the_sentinel_and_alert_stats_they_change()
    {
        CreateSettlements();
        var perks = new EditorSaveSettlementViewModel(Dialogs).SelectedSettlement.Perks;

        // The display name joins the perk text with each changed stat key, its sign and its range.
        Assert.Equal("Watchful guardians (UI_SETTLEMENT_STAT_SENTINELS+ 20..30, UI_SETTLEMENT_STAT_ALERT+ 5..15)", perks.Single(p => p.Id == "^SP_WATCHERS").DisplayName);
    }

    [Fact]
    public void Deleting_a_settlement_leaves_the_others_on_their_own_entries()
    {
        var save = CreateSettlements();
        var editor = new EditorSaveSettlementViewModel(Dialogs);

        // Deletes the selected North, so Unused shifts to index 0 and South from 2 to 1.
        editor.DeleteSettlementCommand.Execute();

        Assert.Equal(["Unused", "South"], save.PlayerStateData["SettlementStatesV2"]!.Select(s => s["Name"]!.Value<string>()));
        var south = Assert.Single(editor.SettlementCollection);
        // South's index was renewed to 1, so the happiness edit (stat 1) lands on entry [1] and
        // not on the stale [2].
        Assert.Equal(1, south.Index);
        south.StatsHappiness = 5;
        Assert.Equal(5, save.PlayerStateData["SettlementStatesV2"]![1]!["Stats"]![1]!.Value<int>());
        Assert.False(save.Container.IsSynced);
    }

    private static JObject Pet(string creature) => new()
    {
        ["CreatureID"] = creature,
        ["Biome"] = new JObject { ["Biome"] = "Lush" },
        ["CreatureSeed"] = Seed("0x1"),
    };

    [Fact]
    public void A_companion_type_and_biome_are_written_and_read_back_as_picked()
    {
        var save = CreateSave(new JObject { ["Pets"] = new JArray(Pet("^ANTELOPE"), Pet("^")), ["PetAccessoryCustomisation"] = new JArray(new JObject(), new JObject()) });
        var editor = new EditorSaveCompanionViewModel(Dialogs);

        // "^ANTELOPE" is read back as the Antelope index.
        Assert.Equal((int)CreatureTypeEnum.Antelope, editor.SelectedTypeIndex);
        editor.SelectedTypeIndex = (int)CreatureTypeEnum.Cat;
        editor.SelectedBiomeIndex = (int)BiomeEnum.Radioactive;

        var pet = save.PlayerStateData["Pets"]![0]!;
        // The picked type is written with a caret and upper case, "^CAT", and the biome by its
        // name.
        Assert.Equal("^CAT", pet["CreatureID"]!.Value<string>());
        Assert.Equal("Radioactive", pet["Biome"]!["Biome"]!.Value<string>());
        Assert.Equal((int)CreatureTypeEnum.Cat, editor.SelectedTypeIndex);
        Assert.Equal((int)BiomeEnum.Radioactive, editor.SelectedBiomeIndex);
        // A pet slot holding only "^" has no type and reads -1.
        Assert.Equal(-1, editor.CompanionCollection[1].Type);

        // Biomes whose climate key differs from the biome name get their own key.
        Assert.Equal("UI_PET_CLIMATE_RADIO (Radioactive)", editor.Biomes[(int)BiomeEnum.Radioactive]);
        Assert.Equal("UI_PET_CLIMATE_HOT (Scorched)", editor.Biomes[(int)BiomeEnum.Scorched]);
        Assert.Equal("UI_PET_CLIMATE_LUSH (Lush)", editor.Biomes[(int)BiomeEnum.Lush]);
    }

    [Fact]
    public void A_deleted_companion_empties_its_slot_and_its_accessories_are_reset()
    {
        var save = CreateSave(new JObject { ["Pets"] = new JArray(Pet("^CAT"), Pet("^BIRD")), ["PetAccessoryCustomisation"] = new JArray(new JObject { ["Data"] = new JArray(1) }, new JObject { ["Data"] = new JArray(2) }) });
        var editor = new EditorSaveCompanionViewModel(Dialogs);

        // Only the selected first companion is reset: its Data becomes [] while the second keeps
        // [2].
        editor.ResetCompanionAccessoryCustomisationCommand.Execute();
        // Deleting empties the slot to "^" rather than removing it, so both the array and the
        // collection keep two entries.
        editor.DeleteCompanionCommand.Execute();

        Assert.Equal(["^", "^BIRD"], save.PlayerStateData["Pets"]!.Select(p => p["CreatureID"]!.Value<string>()));
        Assert.Equal("""[{"Data":[]},{"Data":[2]}]""", save.PlayerStateData["PetAccessoryCustomisation"]!.ToString(Newtonsoft.Json.Formatting.None));
        Assert.Equal(2, editor.CompanionCollection.Count);
    }

    private static SampleSave CreateBases()
    {
        // Five unhired workers with seed 0x0, so a test can check that an edit reaches only its
        // own worker. There are also two unnumbered chests.
        var playerState = new JObject
        {
            ["PersistentPlayerBases"] = new JArray(Base("Visited", "ExternalPlanetBase"), Base("Home", "HomePlanetBase"), Base("Visited too", "ExternalPlanetBase"), Base("Freighter", "FreighterBase")),
            ["NPCWorkers"] = new JArray(Enumerable.Range(0, 5).Select(_ => new JObject { ["HiredWorker"] = false, ["ResourceElement"] = new JObject { ["Seed"] = Seed("0x0") } })),
            ["ChestMagicInventory"] = Chest(),
            ["CookingIngredientsInventory"] = Chest(),
        };
        // Adds Chest1Inventory through Chest10Inventory.
        for (var i = 1; i <= 10; i++)
        {
            playerState[$"Chest{i}Inventory"] = Chest();
        }
        return CreateSave(playerState);
    }

    [Fact]
    public void A_worker_seed_is_written_to_its_worker_and_a_generated_one_is_valid()
    {
        var save = CreateBases();
        var editor = new EditorSaveBaseViewModel(Dialogs);

        // The input is trimmed and upper-cased: " 0xabc " becomes "0xABC". The invalid "no seed"
        // that follows is not written, so the farmer keeps 0xABC.
        editor.FarmerSeed = " 0xabc ";
        editor.FarmerSeed = "no seed";
        // Takes the property name and writes a generated seed: "0x" followed by sixteen upper-case
        // hex digits.
        editor.GenerateSeedCommand.Execute(nameof(editor.ScientistSeed));

        var workers = save.PlayerStateData["NPCWorkers"]!;
        Assert.Equal("0xABC", workers[(int)NPCHabitationTypeEnum.Farmer]!["ResourceElement"]!["Seed"]![1]!.Value<string>());
        Assert.Matches("^0x[0-9A-F]{16}$", workers[(int)NPCHabitationTypeEnum.Scientist]!["ResourceElement"]!["Seed"]![1]!.Value<string>());
        // The builder was never edited and keeps its original 0x0.
        Assert.Equal("0x0", workers[(int)NPCHabitationTypeEnum.Builder]!["ResourceElement"]!["Seed"]![1]!.Value<string>());

        // The base chests are there, the ten numbered ones first.
        Assert.Equal(12, editor.Inventories.Count);
        Assert.Equal([0, 0], editor.Inventories.Skip(10).Select(i => i.JsonIndex));
    }

    [Fact]
    public void Clearing_visited_bases_keeps_the_own_bases_on_their_entries()
    {
        var save = CreateBases();
        var editor = new EditorSaveBaseViewModel(Dialogs);

        editor.ClearExternalPlanetBasesCommand.Execute();
        // The farmer is sent to Home, so its BaseUA becomes Home's address, "0x400".
        editor.SummonAlienWorkerToBaseCommand.Execute(nameof(NPCHabitationTypeEnum.Farmer));

        // Both ExternalPlanetBase entries go. Home moves from 1 to 0 and Freighter from 3 to 1.
        Assert.Equal(["Home", "Freighter"], save.PlayerStateData["PersistentPlayerBases"]!.Select(b => b["Name"]!.Value<string>()));
        Assert.Equal([0, 1], editor.BaseCollection.Select(b => b.Index));
        Assert.Equal(["[0] Home", "[1] Freighter"], editor.BaseCollection.Select(b => b.DisplayName));
        Assert.Equal("0x400", save.PlayerStateData["NPCWorkers"]![(int)NPCHabitationTypeEnum.Farmer]!["BaseUA"]!.Value<string>());
        // Two bases are left with two objects each, giving 4.
        Assert.Equal(4, editor.TotalObjectCount);
    }

    private static JObject Pilot(string seed) => new()
    {
        ["NPCResource"] = new JObject { ["Filename"] = "NPC", ["Seed"] = Seed(seed) },
        ["ShipResource"] = new JObject { ["Filename"] = "SHIP", ["Seed"] = Seed(seed) },
        ["TraitsSeed"] = Seed(seed),
    };

    [Fact]
    public void A_deleted_pilot_empties_its_slot_and_stays_listed()
    {
        var save = CreateSave(new JObject { ["SquadronPilots"] = new JArray(Pilot("0x1"), Pilot("0x2")) });
        var editor = new EditorSaveSquadronViewModel(Dialogs);
        // Selects the second pilot, seeded 0x2.
        editor.SelectedPilot = editor.PilotCollection[1];

        editor.DeletePilotCommand.Execute();

        var pilots = save.PlayerStateData["SquadronPilots"]!;
        // The deleted pilot keeps its entry with empty resource filenames; the first pilot is
        // untouched.
        Assert.Equal(["NPC", ""], pilots.Select(p => p["NPCResource"]!["Filename"]!.Value<string>()));
        Assert.Equal(["SHIP", ""], pilots.Select(p => p["ShipResource"]!["Filename"]!.Value<string>()));
        // The emptied pilot stays in the collection, marked as empty.
        Assert.Equal([false, true], editor.PilotCollection.Select(p => p.IsEmpty));
        Assert.False(save.Container.IsSynced);
    }
}
