/*
 * Tests the dialog that gathers a save's inventories for the companion app and sends them to its
 * server. CreateSave writes a save with a few filled exosuit, exocraft and chest inventories. The
 * first test checks which inventories are offered and how they serialize. The second runs three
 * send attempts against a local HTTP listener and then disables sending.
 */
using System.Net;
using System.Text;
using Newtonsoft.Json;
using NomNom.Enums;
using NomNom.ViewModels;
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class AssistantTransferTests
{
    /// <summary>
    /// Local helpers build inventories, slots and exocraft as JSON text; only the filled ones are
    /// expected in the dialog.
    /// </summary>
    private static SampleSave CreateSave()
    {
        static string Inventory(string slots = "") => $$"""{ "Name": "BLD_STORAGE_NAME", "Slots": [ {{slots}} ] }""";
        static string Slot(string id, int amount, int x, int y) => $$"""{ "Id": "{{id}}", "Amount": {{amount}}, "Index": { "X": {{x}}, "Y": {{y}} } }""";
        static string Vehicle(string slots = "") => $$"""{ "Name": "", "Inventory": {{Inventory(slots)}}, "Inventory_TechOnly": {{Inventory()}} }""";

        // Ten chest inventories, of which only the one built for i == 2 holds an item.
        var chests = string.Join(", ", Enumerable.Range(1, 10).Select(i => $"\"Chest{i}Inventory\": {Inventory(i == 2 ? Slot("^CIRCUIT_BOARD", 7, 0, 0) : "")}"));

        // The technology slot's id carries a '#' suffix and amount 100, yet it is offered as JET1
        // with quantity 1.
        return new SampleSave($$"""
            {
              "Inventory": {{Inventory($"{Slot("^RED_ORE", 250, 0, 1)}, {Slot("^METAL_PLATE", 5, 1, 0)}, {Slot("^FUEL_CELL", 2, 0, 0)}")}},
              "Inventory_TechOnly": {{Inventory(Slot("^JET1#12345", 100, 0, 0))}},
              "ShipOwnership": [ { "Name": "", "Inventory": {{Inventory()}}, "Inventory_TechOnly": {{Inventory()}} } ],
              "Multitools": [ { "Name": "", "Store": {{Inventory()}} } ],
              "VehicleOwnership": [ {{Vehicle()}}, {{Vehicle(Slot("^WIRE_COIL", 3, 0, 0))}}, {{Vehicle()}}, {{Vehicle()}}, {{Vehicle(Slot("^LIGHT_GAS", 1, 0, 0))}}, {{Vehicle()}}, {{Vehicle(Slot("^PLANT_FIBRE", 2, 0, 0))}} ],
              "FreighterInventory": {{Inventory()}},
              "FreighterInventory_TechOnly": {{Inventory()}},
              "CookingIngredientsInventory": {{Inventory()}},
              {{chests}}
            }
            """);
    }

    [Fact]
    public void The_inventories_of_a_save_are_offered_with_their_items_and_amounts()
    {
        CreateSave();
        var dialog = new AssistantTransferDialogViewModel();

        dialog.OnDialogOpened(null!);

        // Empty inventories and the hovercraft (the fifth exocraft) are left out; slots go row by row; technology counts once.
        Assert.Equal(
        [
            ("SUIT_INVENTORY_LABEL", AssistantInventoryTypeEnum.Exosuit, AssistantSubInventoryTypeEnum.Cargo, "FUEL_CELL 2, METAL_PLATE 5, RED_ORE 250"),
            ("SUIT_TECH_INVENTORY_LABEL", AssistantInventoryTypeEnum.Exosuit, AssistantSubInventoryTypeEnum.Tech, "JET1 1"),
            ("Bike", AssistantInventoryTypeEnum.Nomad, AssistantSubInventoryTypeEnum.Cargo, "WIRE_COIL 3"),
            ("Mech", AssistantInventoryTypeEnum.Minotaur, AssistantSubInventoryTypeEnum.Cargo, "PLANT_FIBRE 2"),
            ("BLD_STORAGE_NAME_L", AssistantInventoryTypeEnum.StorageContainer1, AssistantSubInventoryTypeEnum.Cargo, "CIRCUIT_BOARD 7"),
        ], dialog.Inventories.Select(i => (i.Name, i.Type, i.SubType, string.Join(", ", i.Slots.Select(s => $"{s.GameId} {s.Quantity}")))));

        // Properties serialize in camelCase and the enums as numbers: here Nomad as 4 and Cargo as
        // 2.
        Assert.Equal("""{"name":"Bike","type":4,"subType":2,"slots":[{"gameId":"WIRE_COIL","quantity":3}]}""", JsonConvert.SerializeObject(dialog.Inventories[2]));
    }

    [Fact]
    public async Task Sending_shows_the_code_the_server_answers_and_nothing_can_be_sent_once_every_inventory_is_unticked()
    {
        CreateSave();
        var dialog = new AssistantTransferDialogViewModel();
        dialog.OnDialogOpened(null!);
        var changes = 0;
        // Counts CanExecuteChanged raises for the last check.
        dialog.SendRequestCommand.CanExecuteChanged += (_, _) => changes++;

        // The companion app's server refuses the first request and answers a code to the next two.
        var received = new List<string>();
        using var listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:5180/");
        listener.Start();
        // The listener answers the three requests in turn, with a 500 and no body and then with
        // two codes as JSON strings, and keeps each request body.
        var server = Task.Run(async () =>
        {
            foreach (var (status, answer) in new[] { (500, ""), (200, "\"AB12CD\""), (200, "\"EF34GH\"") })
            {
                var context = await listener.GetContextAsync();
                received.Add(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                context.Response.StatusCode = status;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer));
                context.Response.Close();
            }
        });

        // Cleared so the check below sees only the message from this send.
        System.Windows.MessageBox.LastText = null;
        // Unticking the exosuit technology inventory keeps it out of the request bodies.
        dialog.Inventories[1].IsSelected = false;
        dialog.SendRequestCommand.Execute();
        Assert.Equal(StaticI18N.GetTranslation("REQUEST_ERROR_MESSAGE"), System.Windows.MessageBox.LastText);
        // After the 500 answer the error message is shown and the dialog stays in the selection
        // state.
        Assert.True(dialog.IsStateSelection);

        // The second send gets AB12CD and the third EF34GH; the shown code is the last one,
        // without its JSON quotes.
        dialog.SendRequestCommand.Execute();
        dialog.SendRequestCommand.Execute();
        await server;

        Assert.Equal("EF34GH", dialog.ReturnedCode);
        Assert.True(dialog.IsStateReturn);
        Assert.False(dialog.IsStateSelection);
        // The third body lists the four ticked inventories by name.
        Assert.Equal(["SUIT_INVENTORY_LABEL", "Bike", "Mech", "BLD_STORAGE_NAME_L"], JsonConvert.DeserializeObject<Assistant.Inventory[]>(received[2])!.Select(i => i.Name));

        changes = 0;
        // Once no inventory is ticked the command cannot run, and unticking raised
        // CanExecuteChanged at least once.
        foreach (var inventory in dialog.Inventories) inventory.IsSelected = false;
        Assert.False(dialog.SendRequestCommand.CanExecute());
        Assert.True(changes > 0);
    }
}
