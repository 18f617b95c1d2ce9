/*
 * Builds saves with small inventories and checks how the inventory and slot models write edits
 * back to the save JSON. The tests cover adding from the add window, replacing and deleting,
 * settlement production slots, repair, resizing, enabling and supercharging, drag and drop, and
 * the slot count of every inventory kind. Store and Item build the JSON shapes, and CreateSuit
 * puts two of them into a save and opens a Suit on it. At finds a slot by grid position, and Json
 * reads a saved inventory by name, so each check can compare the model with the save.
 */
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using LazyCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Models;
using NomNom.ViewModels;
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class InventoryTests
{
    /// <summary>An inventory of the save: every position inside width x height is enabled.</summary>
    private static JObject Store(int width, int height, params JObject[] slots) => new()
    {
        ["Slots"] = new JArray(slots),
        ["ValidSlotIndices"] = new JArray(Enumerable.Range(0, width * height).Select(i => new JObject { ["X"] = i % width, ["Y"] = i / width })),
        ["SpecialSlots"] = new JArray(),
        ["Width"] = width,
        ["Height"] = height,
        ["Class"] = new JObject { ["InventoryClass"] = "C" },
        ["BaseStatValues"] = new JArray(),
        ["Name"] = "",
    };

    /// <summary>
    /// Amount 1 of at most 100, fully installed, placed at (x, y). Damage defaults to 0.
    /// </summary>
    private static JObject Item(string type, string id, int x, int y, double damage = 0) => new()
    {
        ["Type"] = new JObject { ["InventoryType"] = type },
        ["Id"] = id,
        ["Amount"] = 1,
        ["MaxAmount"] = 100,
        ["DamageFactor"] = damage,
        ["FullyInstalled"] = true,
        ["Index"] = new JObject { ["X"] = x, ["Y"] = y },
    };

    /// <summary>A 4.50 save whose suit holds a cargo inventory (3 x 2) and a technology inventory (3 x 2).</summary>
    private static (SampleSave Save, Inventory Cargo, Inventory Tech) CreateSuit(params JObject[] tech)
    {
        // The cargo starts with one plate at (0, 0), and the technology inventory holds whatever
        // items are passed in.
        var save = new SampleSave(new JObject
        {
            ["Inventory"] = Store(3, 2, Item("Product", "^METAL_PLATE", 0, 0)),
            ["Inventory_TechOnly"] = Store(3, 2, tech),
        }.ToString());
        // Suit takes no argument, so it is created after the save that it reads.
        var suit = new Suit();

        return (save, suit.Inventories[0], suit.Inventories[1]);
    }

    /// <summary>
    /// Single throws unless exactly one slot sits at (x, y).
    /// </summary>
    private static InventorySlot At(Inventory inventory, int x, int y) => inventory.Slots.Single(s => s!.X == x && s.Y == y)!;

    private static JToken Json(SampleSave save, string inventory) => save.PlayerStateData[inventory]!;

    [Fact]
    public void An_item_picked_in_the_add_window_is_written_to_the_slot_in_the_save()
    {
        var (save, _, tech) = CreateSuit();
        // Autosave is reset in finally, so a failing assertion does not leave it on for later
        // tests in the collection.
        Settings.ModeAutosave = true;
        try
        {
            // The window keeps the last added item; the next one opens on it.
            Global.Cache.Add(ItemAddWindowViewModel.CACHE_LAST_ITEM, "^PROTECT");
            // Setting Inventory limits the types to what the technology inventory takes, which
            // here is only Technology.
            var picker = new ItemAddWindowViewModel { Inventory = tech };

            Assert.Equal(["Technology"], picker.Types);
            Assert.Equal("^PROTECT", picker.SelectedItem!.Id);
            Assert.True(picker.NeedsInstallation);

            // The technology Slots array starts empty, so this item becomes entry 0, which is read
            // back below.
            At(tech, 1, 0).AddItem(picker.SelectedItem, picker.SelectedAmount, picker.IsFullyInstalledSelected);
        }
        finally
        {
            Settings.ModeAutosave = false;
        }

        // ReadFile shows what autosave wrote to disk.
        var slot = (JObject)save.ReadFile()["BaseContext"]!["PlayerStateData"]!["Inventory_TechOnly"]!["Slots"]![0]!;
        Assert.Equal("^PROTECT", slot["Id"]!.Value<string>());
        Assert.Equal("Technology", slot["Type"]!["InventoryType"]!.Value<string>());
        Assert.Equal("""{"X":1,"Y":0}""", slot["Index"]!.ToString(Formatting.None));
        Assert.True(slot["FullyInstalled"]!.Value<bool>());
        Assert.Equal(0, slot["DamageFactor"]!.Value<int>());
        Assert.Equal(Global.GetItem("^PROTECT")!.Name, At(tech, 1, 0).DisplayName);
    }

    [Fact]
    public void Replacing_and_deleting_an_item_keep_the_other_slots_on_their_entries()
    {
        var (save, cargo, _) = CreateSuit();
        var slot = At(cargo, 2, 1);

        // (2, 1) is empty, so the coil becomes the second Slots entry after the plate. The
        // replacement keeps its amount of 7.
        slot.AddItem(Global.GetItem("^WIRE_COIL")!, 7, true);
        slot.ReplaceItem("^RED_ORE");

        // A product replaced by a substance is saved as a substance.
        Assert.Equal("^RED_ORE", Json(save, "Inventory")["Slots"]![1]!["Id"]!.Value<string>());
        Assert.Equal("Substance", Json(save, "Inventory")["Slots"]![1]!["Type"]!["InventoryType"]!.Value<string>());
        Assert.Equal(7, Json(save, "Inventory")["Slots"]![1]!["Amount"]!.Value<int>());
        Assert.Equal(Global.GetItem("^RED_ORE")!.Name, slot.DisplayName);

        // Deleting the first entry shifts the second down; its slot follows it. The emptied cell is refreshed whole.
        var changed = new List<string?>();
        // A null property name in PropertyChanged means every property changed.
        At(cargo, 0, 0).PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        At(cargo, 0, 0).DeleteItem();

        Assert.Equal(string.Empty, At(cargo, 0, 0).DisplayName);
        Assert.Contains(null, changed);
        Assert.False(At(cargo, 0, 0).IsOccupied);
        Assert.Equal("^RED_ORE", Assert.Single(Json(save, "Inventory")["Slots"]!)["Id"]!.Value<string>());
        // The slot taken before the delete still reads 7 from the entry, which is now at index 0.
        Assert.Equal(7, slot.Amount);
    }

    [Fact]
    public void A_production_slot_is_emptied_and_filled_on_its_own_entry()
    {
        var save = new SampleSave(new JObject
        {
            ["SettlementStatesV2"] = new JArray(new JObject { ["ProductionState"] = new JArray(
                new JObject { ["ElementId"] = "^METAL_PLATE", ["Amount"] = 5 }, new JObject { ["ElementId"] = "^RED_ORE", ["Amount"] = 3 }) }),
        }.ToString());
        // The two production entries show as the slots (0, 0) and (1, 0), as the edits below use
        // them.
        var production = new InventorySettlement(0);

        At(production, 0, 0).DeleteItem();
        // A freshly built model also sees (0, 0) empty, so the delete is in the save and not only
        // in this model.
        Assert.False(At(new InventorySettlement(0), 0, 0).IsOccupied);
        At(production, 1, 0).Amount = 4;
        // Refilling (0, 0) writes the first entry again instead of appending, so the order stays
        // WIRE_COIL, RED_ORE.
        At(production, 0, 0).AddItem(Global.GetItem("^WIRE_COIL")!, 2, true);

        var entries = save.PlayerStateData["SettlementStatesV2"]![0]!["ProductionState"]!;
        Assert.Equal(["^WIRE_COIL", "^RED_ORE"], entries.Select(e => e["ElementId"]!.Value<string>()));
        Assert.Equal([2, 4], entries.Select(e => e["Amount"]!.Value<int>()));
    }

    [Fact]
    public void Repairing_clears_a_partial_damage()
    {
        var (save, _, tech) = CreateSuit(Item("Technology", "^JET1", 0, 0, damage: 0.3));
        var slot = At(tech, 0, 0);

        // A damage factor below 1 is still damage.
        Assert.False(slot.IsFullyRepaired);

        // Repair sets the saved DamageFactor back to 0.
        slot.Repair();

        Assert.True(slot.IsFullyRepaired);
        Assert.Equal(0, Json(save, "Inventory_TechOnly")["Slots"]![0]!["DamageFactor"]!.Value<double>());
    }

    [Fact]
    public void Resizing_disables_every_slot_outside_and_brings_the_inside_into_view()
    {
        var (save, cargo, _) = CreateSuit();
        // The coil lands at (2, 0), two columns right of the plate.
        At(cargo, 2, 0).AddItem(Global.GetItem("^WIRE_COIL")!, 1, true);

        // Two columns at once: both leave, with the item in them.
        cargo.Width = 1;
        cargo.Height = 1;

        // Shrinking to 1 x 1 leaves only (0, 0) valid and drops the coil's entry from Slots.
        Assert.Equal("""[{"X":0,"Y":0}]""", Json(save, "Inventory")["ValidSlotIndices"]!.ToString(Formatting.None));
        Assert.Equal("^METAL_PLATE", Assert.Single(Json(save, "Inventory")["Slots"]!)["Id"]!.Value<string>());
        Assert.Equal(InventorySlotStateEnum.Hidden, At(cargo, 2, 0).State);

        // Widening to 4 brings (3, 0) into view as Disabled, because it is not in
        // ValidSlotIndices. Row 1 stays hidden because the height is still 1.
        cargo.Width = 4;

        Assert.Equal(InventorySlotStateEnum.Disabled, At(cargo, 3, 0).State);
        Assert.Equal(InventorySlotStateEnum.Hidden, At(cargo, 3, 1).State);
    }

    [Fact]
    public void Enabling_and_supercharging_a_slot_list_it_once_and_can_be_undone()
    {
        var (save, cargo, tech) = CreateSuit();
        var slot = At(cargo, 1, 1);

        // Enabling an enabled slot (as adding an item does) must not list it twice, or disabling would not stick.
        slot.IsEnabled = true;
        slot.IsEnabled = false;

        Assert.False(slot.IsEnabled);
        // The 3 x 2 grid lists 6 positions, and (1, 1) disabled leaves 5.
        Assert.Equal(5, Json(save, "Inventory")["ValidSlotIndices"]!.Count());

        slot.Enable();

        Assert.Equal(6, Json(save, "Inventory")["ValidSlotIndices"]!.Count());

        var charged = At(tech, 2, 1);
        // Supercharging writes a TechBonus special slot, and clearing it removes that entry again.
        Assert.True(charged.CanSupercharge);

        charged.IsSupercharged = true;

        Assert.Equal("TechBonus", Json(save, "Inventory_TechOnly")["SpecialSlots"]![0]!["Type"]!["InventorySpecialSlotType"]!.Value<string>());
        Assert.True(charged.IsSupercharged);

        charged.IsSupercharged = false;

        Assert.Empty(Json(save, "Inventory_TechOnly")["SpecialSlots"]!);
    }

    /// <summary>
    /// A minimal IDropInfo for Inventory.Drop: the dragged slot as Data, the target slot as
    /// TargetItem, and the keys held during the drop.
    /// </summary>
    private sealed class Drag(InventorySlot source, InventorySlot target, DragDropKeyStates keys = DragDropKeyStates.None) : IDropInfo
    {
        public object Data => source;

        public object TargetItem => target;

        public Type DropTargetAdorner { get; set; } = null!;

        public DragDropEffects Effects { get; set; }

        public DragDropKeyStates KeyStates => keys;
    }

    [Fact]
    public void Dropping_a_slot_moves_its_item_and_ctrl_drops_a_copy()
    {
        // The jetpack starts at (0, 0) and the procedural upgrade, whose id carries the #123
        // suffix, at (2, 0).
        var (save, cargo, tech) = CreateSuit(Item("Technology", "^JET1", 0, 0), Item("Technology", "^UP_JET_PROC#123", 2, 0));
        var jet = At(tech, 0, 0);
        var upgrade = At(tech, 2, 0);

        // The move puts the jetpack at (1, 0), next to the upgrade at (2, 0).
        tech.Drop(new Drag(jet, At(tech, 1, 0)));

        // The item, its place in the grid and in the shown order move together.
        Assert.Equal("""{"X":1,"Y":0}""", Json(save, "Inventory_TechOnly")["Slots"]![0]!["Index"]!.ToString(Formatting.None));
        Assert.Same(jet, At(tech, 1, 0));
        Assert.Same(jet, tech.Slots[1]);
        // The cell that the jetpack left is an enabled, empty slot.
        Assert.Equal(InventorySlotStateEnum.Enabled, At(tech, 0, 0).State);
        Assert.True(tech.HasSameTechGroupAdjacent(upgrade));

        // Holding Ctrl copies instead of moving. The copy's id has no #123 suffix, and the two
        // upgrades together count 2 in the SuitJetpack group.
        tech.Drop(new Drag(upgrade, At(tech, 0, 1), DragDropKeyStates.ControlKey));

        Assert.Equal("^UP_JET_PROC", At(tech, 0, 1).ItemId);
        Assert.Equal(2, tech.GetCountForProceduralTechGroup("SuitJetpack"));

        // A slot of another inventory is not moved into this one.
        tech.Drop(new Drag(At(cargo, 0, 0), At(tech, 2, 1)));

        Assert.Equal("""{"X":0,"Y":0}""", Json(save, "Inventory")["Slots"]![0]!["Index"]!.ToString(Formatting.None));
        // The target cell stays empty, and the cargo plate keeps its index.
        Assert.False(At(tech, 2, 1).IsOccupied);
    }

    [Fact]
    public void Every_kind_of_inventory_loads_its_slots_once()
    {
        // The same 2 x 1 store JObject is used under several keys. Newtonsoft clones a token that
        // already has a parent when it is added again, so each key holds its own copy.
        var store = Store(2, 1, Item("Product", "^METAL_PLATE", 0, 0));
        _ = new SampleSave(new JObject
        {
            ["Chest1Inventory"] = store,
            ["FreighterInventory"] = store,
            ["Inventory"] = store,
            ["ShipOwnership"] = new JArray(new JObject { ["Inventory"] = store }),
            ["VehicleOwnership"] = new JArray(new JObject { ["Inventory"] = store }),
            ["Multitools"] = new JArray(new JObject { ["Store"] = store }),
            ["SettlementStatesV2"] = new JArray(new JObject { ["ProductionState"] = new JArray(new JObject { ["ElementId"] = "^METAL_PLATE", ["Amount"] = 1 }) }),
        }.ToString());

        Inventory[] inventories =
        [
            new InventoryChest("Chest1Inventory", 0), new InventoryFreighter("FreighterInventory"), new InventorySuit("Inventory"),
            new InventoryStarship("Inventory", 0), new InventoryStarshipCorvette("Inventory", 0), new InventoryStarshipLiving("Inventory", 0),
            new InventoryStarshipRobot("Inventory", 0), new InventoryStarshipUnknown("Inventory", 0),
            new InventoryVehicle("Inventory", 0), new InventoryVehicleMech("Inventory", 0), new InventoryVehicleSubmarine("Inventory", 0),
            new InventoryVehicleTruck("Inventory", 0), new InventoryVehicleUnknown("Inventory", 0),
            new InventoryWeapon(0), new InventorySettlement(0),
        ];

        // Each kind creates a slot for every cell of its maximum grid, WidthMax * HeightMax,
        // however small the saved 2 x 1 store is.
        Assert.All(inventories, inventory => Assert.Equal(inventory.WidthMax * inventory.HeightMax, inventory.Slots.Count));
    }
}
