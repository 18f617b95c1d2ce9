/*
 * Opens the milestone editor on a save with four global stats. Stat edits must be written back and
 * ranked against the shipped levels, and hardcore saves below a version use harder levels. Arena
 * stats rank only on later saves, and learning a race's words marks them in the save. Open builds
 * the save at a chosen version and difficulty, sets it as the global save and initialises the
 * localized assets, all before the view model is created.
 */
using Newtonsoft.Json.Linq;
using NomNom.Models;
using NomNom.ViewModels;
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class MilestoneTests
{
    // LONGEST_LIFE_EX is saved times the survival factor 4: 402 reads 100.5.
    private const string PLAYER_STATE = """
        {
          "Stats": [ { "GroupId": "^GLOBAL_STATS", "Stats": [
            { "Id": "^ALIENS_MET", "Value": { "IntValue": 0 } },
            { "Id": "^MONEY", "Value": { "IntValue": 0 } },
            { "Id": "^LONGEST_LIFE_EX", "Value": { "FloatValue": 402.0 } },
            { "Id": "^PB_WINS", "Value": { "IntValue": 0 } }
          ] } ]
        }
        """;

    private static EditorSaveMilestoneViewModel Open(int version = 450, string? difficulty = null)
    {
        // A given difficulty goes into the root as Difficulty. The version defaults to 450.
        var save = new SampleSave(PLAYER_STATE, version, root: difficulty is null ? null : $$"""{ "Difficulty": "{{difficulty}}" }""");
        Global.SaveContainerWrapper = new ContainerWrapper(save.Container);
        StaticI18N.InitializeAssets();
        return new EditorSaveMilestoneViewModel();
    }

    /// <summary>
    /// Finds the stat's Value object in the first stats group with a JSONPath filter on Id.
    /// </summary>
    private static JToken Stat(string id) => Global.SaveContainer.GetJsonObject().SelectToken($"BaseContext.PlayerStateData.Stats[0].Stats[?(@.Id=='{id}')].Value")!;

    [Fact]
    public void A_stat_edit_is_written_and_ranked_by_the_shipped_levels()
    {
        var vm = Open();

        // ALIENS_MET levels 0, 10, 50, 200, 1000.
        vm.AliensMet = 30;

        Assert.Equal(30, Stat("^ALIENS_MET")["IntValue"]!.Value<long>());
        // 30 is past level 10 but short of 50, so it is rank 1 of 4 with 50 - 30 = 20 to go.
        Assert.Equal("Rank 1 of 4", vm.AliensMetProgress);
        Assert.Equal(20, vm.AliensMetNextRankIn);
        Assert.False(vm.IsAliensMetMax);

        vm.AliensMet = 1000;

        Assert.Equal("Rank 4 of 4", vm.AliensMetProgress);
        // At or above the top level there is no next rank, and that is shown as -1.
        Assert.Equal(-1, vm.AliensMetNextRankIn);
        Assert.True(vm.IsAliensMetMax);
    }

    [Fact]
    public void A_hardcore_save_before_waypoint_ranks_by_the_hard_levels()
    {
        // Hard levels 0, 20, 100, 400, 2000.
        var vm = Open(399, "HARDCORE");
        vm.AliensMet = 30;

        Assert.Equal("Rank 1 of 4", vm.AliensMetProgress);
        // With the hard levels, 30 lies between 20 and 100, so 100 - 30 = 70 remain. At version
        // 450 the normal levels apply again, giving 50 - 30 = 20.
        Assert.Equal(70, vm.AliensMetNextRankIn);

        vm = Open(450, "HARDCORE");
        vm.AliensMet = 30;

        Assert.Equal(20, vm.AliensMetNextRankIn);
    }

    [Fact]
    public void Large_fractional_and_negative_values_keep_their_size_and_rank()
    {
        var vm = Open();

        vm.Money = 5_000_000_000;
        Assert.Equal(5_000_000_000, Stat("^MONEY")["IntValue"]!.Value<long>());
        // 5,000,000,000 is beyond the int range, yet it is saved and read back whole as a long.
        Assert.True(vm.IsMoneyMax);

        // 402 saved is 100.5 shown and 2000 - 402 = 1598 saved, 399.5 shown, to the next level.
        Assert.Equal(100.5, vm.LongestLifeEx);
        Assert.Equal(399.5, vm.LongestLifeExNextRankIn);

        // Below the lowest level the lowest is the next target, not the end.
        vm.AliensMet = -5;
        // -5 is below the lowest level 0, so 0 - (-5) = 5 remain.
        Assert.Equal(5, vm.AliensMetNextRankIn);
        Assert.False(vm.IsAliensMetMax);
    }

    [Fact]
    public void Arena_stats_rank_only_on_saves_that_have_them()
    {
        var vm = Open(450);

        // At version 450 the arena stat has no levels, so its progress is empty and it counts as
        // maximal.
        Assert.Equal("", vm.PbWinsProgress);
        Assert.True(vm.IsPbWinsMax);

        vm = Open(630);
        vm.PbWins = 10;

        Assert.Equal("Rank 1 of 4", vm.PbWinsProgress);
        Assert.False(vm.IsPbWinsMax);
    }

    [Fact]
    public void Learning_all_words_of_a_race_marks_them_known_for_that_race()
    {
        var vm = Open();

        vm.LearnAllCommand.Execute("Traders");

        var groups = Global.SaveContainer.GetJsonObject().SelectToken("BaseContext.PlayerStateData.KnownWordGroups")!;
        Assert.Equal(14, groups.Count());
        // Each group's Races holds nine flags, and only the first is set for Traders.
        Assert.All(groups, g => Assert.Equal([true, false, false, false, false, false, false, false, false], g["Races"]!.Values<bool>()));
        Assert.All(vm.GekWordsViewSource.Cast<WordGroup>(), w => Assert.True(w.Unlocked));
        Assert.DoesNotContain(vm.KorvaxWordsViewSource.Cast<WordGroup>(), w => w.Unlocked);
        Assert.EndsWith("(2 / 2)", vm.WordsTradersAnyProgress);
    }
}
