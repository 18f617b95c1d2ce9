/*
 * Builds a save that holds the player, freighter and Nexus addresses, three teleport endpoints and
 * one base building object, then opens the discovery editor on it with autosave on. The tests
 * cover space battle counters, travel to a typed portal code with the fleet, in-system
 * comparisons, jump distance, and renaming and deleting endpoints. Each test makes a fresh save.
 * The editor gets no reference to it, so it works on the current save through shared state, and
 * the collection keeps these tests apart from others that change that state.
 */
using Newtonsoft.Json.Linq;
using NomNom.Models;
using NomNom.ViewModels;
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class DiscoveryTests
{
    // The player is on planet 2 of system 0x1AB in galaxy 3, the freighter in the same system, the Nexus elsewhere;
    // 10000 s played and 5000 warps made. Endpoints A and C lie in the player's system (C at planet 5).
    private static SampleSave CreateSave() => new("""
        {
          "UniverseAddress": { "RealityIndex": 3, "GalacticAddress": { "VoxelX": 100, "VoxelY": -5, "VoxelZ": -200, "SolarSystemIndex": 427, "PlanetIndex": 2 } },
          "FreighterUniverseAddress": { "RealityIndex": 3, "GalacticAddress": { "VoxelX": 100, "VoxelY": -5, "VoxelZ": -200, "SolarSystemIndex": 427, "PlanetIndex": 0 } },
          "NexusUniverseAddress": { "RealityIndex": 0, "GalacticAddress": { "VoxelX": 0, "VoxelY": 0, "VoxelZ": 0, "SolarSystemIndex": 1, "PlanetIndex": 0 } },
          "TimeLastSpaceBattle": 0,
          "WarpsLastSpaceBattle": 0,
          "Stats": [ { "GroupId": "^GLOBAL_STATS", "Stats": [ { "Id": "^DIST_WARP", "Value": { "IntValue": 5000 } } ] } ],
          "PrimaryShip": 0,
          "ShipOwnership": [ { "Inventory": { "BaseStatValues": [ { "BaseStatID": "^SHIP_HYPERDRIVE", "Value": 37.46 } ] } } ],
          "TeleportEndpoints": [
            { "Name": "A", "TeleporterType": "Base", "Position": [ 1.0, 2.0, 3.0 ], "Facing": [ 0.0, 0.0, 1.0 ], "UniverseAddress": { "RealityIndex": 3, "GalacticAddress": { "VoxelX": 100, "VoxelY": -5, "VoxelZ": -200, "SolarSystemIndex": 427, "PlanetIndex": 2 } } },
            { "Name": "B", "TeleporterType": "Base", "Position": [ 4.0, 5.0, 6.0 ], "Facing": [ 1.0, 0.0, 0.0 ], "UniverseAddress": { "RealityIndex": 0, "GalacticAddress": { "VoxelX": 1, "VoxelY": 2, "VoxelZ": 3, "SolarSystemIndex": 4, "PlanetIndex": 1 } } },
            { "Name": "C", "TeleporterType": "Base", "Position": [ 7.0, 8.0, 9.0 ], "Facing": [ 0.0, 1.0, 0.0 ], "UniverseAddress": { "RealityIndex": 3, "GalacticAddress": { "VoxelX": 100, "VoxelY": -5, "VoxelZ": -200, "SolarSystemIndex": 427, "PlanetIndex": 5 } } }
          ],
          "BaseBuildingObjects": [ { "ObjectID": "^NOT_IN_DATA", "GalacticAddress": "0x01AB03FBF38064", "Position": [ 0.0, 0.0, 0.0 ], "At": [ 0.0, 0.0, 1.0 ] } ]
        }
        """, root: """
        { "CommonStateData": { "TotalPlayTime": 10000 }, "BaseContext": { "SpawnStateData": { "LastKnownPlayerState": "OnFoot" } } }
        """);

    // With autosave on, every edit that is reported reaches the file at once.
    private static EditorSaveDiscoveryViewModel Open(SampleSave save)
    {
        // The save argument is not passed on, and the constructor's only parameter gets null!.
        // Autosave is static, so it stays on for later tests until one of them changes it.
        Settings.ModeAutosave = true;
        return new EditorSaveDiscoveryViewModel(null!);
    }

    [Fact]
    public void Space_battle_setters_store_what_the_getters_read_back()
    {
        var save = CreateSave();
        var vm = Open(save);

        // The interval is 3600 s and 5 warps: 1000 s left puts the last battle at 10000 - 2600 s of play.
        vm.TimeToNextSpaceBattle = TimeSpan.FromSeconds(1000);
        // With 5000 warps made and an interval of 5, having 3 warps left puts the last battle at
        // 5000 - 2 = 4998 warps.
        vm.WarpsToNextSpaceBattle = 3;

        Assert.Equal(TimeSpan.FromSeconds(1000), vm.TimeToNextSpaceBattle);
        Assert.Equal(3, vm.WarpsToNextSpaceBattle);
        // The edits appear both in the in-memory state and, through autosave, in the file on disk.
        Assert.Equal(7400, save.PlayerStateData["TimeLastSpaceBattle"]!.Value<int>());
        Assert.Equal(4998, save.PlayerStateData["WarpsLastSpaceBattle"]!.Value<int>());
        Assert.Equal(7400, save.ReadFile().SelectToken("BaseContext.PlayerStateData.TimeLastSpaceBattle")!.Value<int>());
        Assert.Equal(4998, save.ReadFile().SelectToken("BaseContext.PlayerStateData.WarpsLastSpaceBattle")!.Value<int>());

        // After the trigger both counters read zero, so the next battle is due at once.
        vm.TriggerSpaceBattleCommand.Execute();

        Assert.Equal((TimeSpan.Zero, 0), (vm.TimeToNextSpaceBattle, vm.WarpsToNextSpaceBattle));
    }

    [Fact]
    public void Travel_to_a_portal_code_moves_the_player_and_the_fleet()
    {
        var save = CreateSave();
        var vm = Open(save);
        // With this flag set, the freighter address moves along with the player's.
        vm.TravelWithFleet = true;

        Assert.False(vm.IsDestinationPortalCodeLengthReached);
        var raised = new List<string?>();
        // Records property names raised from here on, to show that the display updates per glyph
        // and not only when the code is complete.
        vm.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        vm.AddGlyphToDestinationCommand.Execute("0");
        // The first glyph shows before the code is complete.
        Assert.Contains(nameof(vm.DestinationPortalGlyph00), raised);
        // Eleven more glyphs after the first make the twelve that complete a code.
        foreach (var glyph in "02A0C159FF9")
            vm.AddGlyphToDestinationCommand.Execute(glyph.ToString());
        Assert.True(vm.IsDestinationPortalCodeLengthReached);
        vm.TravelToSystemCommand.Execute("Custom");

        // Portal code 0 02A 0C 159 FF9: system 42, Y 12, Z 345, X -7, in the destination's galaxy 0.
        foreach (var address in new[] { "UniverseAddress", "FreighterUniverseAddress" })
        {
            var galactic = save.PlayerStateData[address]!["GalacticAddress"]!;
            Assert.Equal((0, -7, 12, 345, 42, 0), (save.PlayerStateData[address]!["RealityIndex"]!.Value<int>(), galactic["VoxelX"]!.Value<int>(), galactic["VoxelY"]!.Value<int>(), galactic["VoxelZ"]!.Value<int>(), galactic["SolarSystemIndex"]!.Value<int>(), galactic["PlanetIndex"]!.Value<int>()));
        }
        // Arrival changes the root spawn state from OnFoot to InShip.
        Assert.Equal("InShip", save.Container.GetJsonObject().SelectToken("BaseContext.SpawnStateData.LastKnownPlayerState")!.Value<string>());
        Assert.True(vm.IsPlayerInDestinationSystem);
        // The freighter move is also on disk, written by autosave.
        Assert.Equal(345, save.ReadFile().SelectToken("BaseContext.PlayerStateData.FreighterUniverseAddress.GalacticAddress.VoxelZ")!.Value<int>());
    }

    [Fact]
    public void In_system_checks_compare_systems_whatever_the_planet()
    {
        var vm = Open(CreateSave());
        // C differs from the player's address only in planet, 5 against 2, so the player counts as
        // being in the selected system.
        vm.SelectedTeleportEndpoint = vm.TeleportEndpoints.Single(e => e.Name == "C");
        vm.DestinationRealityIndex = 3;
        vm.DestinationGalacticAddress = "0x01ABFBF38064";

        // The freighter sits in the player's system at planet 0. The Nexus is in another galaxy
        // and system.
        Assert.True(vm.IsFreighterInCurrentSystem);
        Assert.True(vm.IsPlayerInSelectedSystem);
        Assert.True(vm.IsFreighterInSelectedSystem);
        Assert.True(vm.IsPlayerInDestinationSystem);
        Assert.False(vm.IsNexusInCurrentSystem);
        // The ship's hyperdrive adds to the default range of 100.
        Assert.Equal(137.5, vm.DistancePerJump);
    }

    [Fact]
    public void Endpoints_are_listed_with_their_places_renamed_and_deleted_in_the_save()
    {
        var save = CreateSave();
        var vm = Open(save);

        // Base building objects are listed too. Filtering them out leaves the save's three
        // endpoints in save order, and PlaceCollection holds one place for each of them.
        Assert.Equal(["A", "B", "C"], vm.TeleportEndpoints.Where(e => !e.IsBaseBuildingObject).Select(e => e.Name));
        Assert.Equal(3, vm.PlaceCollection.Count);
        Assert.True(vm.HasPlace);

        // A base building object has no name to write.
        var baseObject = vm.TeleportEndpoints.Single(e => e.IsBaseBuildingObject);
        baseObject.Name = "X";
        Assert.Equal(["A", "B", "C"], save.PlayerStateData["TeleportEndpoints"]!.Select(t => t["Name"]!.Value<string>()));

        vm.SelectedTeleportEndpoint = vm.TeleportEndpoints.Single(e => e.Name == "B");
        // Deleting B removes its entry from the save and from the list, and the base building
        // object stays in the save.
        vm.DeleteTeleportEndpointCommand.Execute();

        Assert.Equal(["A", "C"], save.PlayerStateData["TeleportEndpoints"]!.Select(t => t["Name"]!.Value<string>()));
        Assert.Equal(["A", "C"], vm.TeleportEndpoints.Where(e => !e.IsBaseBuildingObject).Select(e => e.Name));
        Assert.Single(save.PlayerStateData["BaseBuildingObjects"]!);
        // The places are rebuilt with paths to the new indices, so none still points at index 2.
        Assert.Equal(["BaseContext.PlayerStateData.TeleportEndpoints[0]", "BaseContext.PlayerStateData.TeleportEndpoints[1]"], vm.PlaceCollection.Select(p => p.JsonPath));

        // C moved up to index 1: renaming it writes its own entry.
        vm.TeleportEndpoints.Single(e => e.Name == "C").Name = "D";
        Assert.Equal(["A", "D"], save.PlayerStateData["TeleportEndpoints"]!.Select(t => t["Name"]!.Value<string>()));
    }
}
