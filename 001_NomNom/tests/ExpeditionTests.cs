/*
 * Opens the expedition editor on a season with two stages and three milestones. With autosave off,
 * the final reward flag reaches the file on a manual Global.Write. A milestone's value and claim
 * land at its flat index in the SeasonState arrays.
 */
using Newtonsoft.Json.Linq;
using NomNom.ViewModels;
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class ExpeditionTests
{
    [Fact]
    public void A_milestone_edit_writes_its_progress_and_claim_in_the_season_state()
    {
        var save = new SampleSave("{}", root: """
            {
              "CommonStateData": {
                "SeasonData": { "SeasonNumber": 7, "Stages": [
                  { "Milestones": [ { "StageIndex": 0, "MilestoneIndex": 0, "Amount": 1 }, { "StageIndex": 0, "MilestoneIndex": 1, "Amount": 3 } ] },
                  { "Milestones": [ { "StageIndex": 1, "MilestoneIndex": 0, "Amount": 50 } ] }
                ] },
                "SeasonState": { "MilestoneValues": [ 1.0, 0.0, 0.0 ], "RewardCollected": [ true, false, false ], "HasCollectedFinalReward": false }
              }
            }
            """);
        var vm = new EditorSaveExpeditionViewModel();
        // Autosave is turned off after the view model is built, so the file changes only through
        // Global.Write.
        Settings.ModeAutosave = false;

        // The final reward, edited alone, is written with the save.
        vm.HasCollectedFinalReward = true;
        Global.Write();
        Assert.True(save.ReadFile().SelectToken("CommonStateData.SeasonState.HasCollectedFinalReward")!.Value<bool>());

        // Milestones are flattened in stage order, so the third entry belongs to stage 1 and needs
        // that stage's Amount of 50.
        Assert.Equal([0, 0, 1], vm.Collection.Select(m => m.StageIndex));
        var last = vm.Collection[2];
        Assert.Equal(50, last.NeededAmount);

        last.CurrentValue = 20;
        last.IsRewardCollected = true;

        // The milestone at flat index 2 writes index 2 of MilestoneValues and of RewardCollected,
        // and indices 0 and 1 keep 1.0/true and 0.0/false.
        var state = save.Container.GetJsonObject().SelectToken("CommonStateData.SeasonState")!;
        Assert.Equal([1.0, 0.0, 20.0], state["MilestoneValues"]!.Values<double>());
        Assert.Equal([true, false, true], state["RewardCollected"]!.Values<bool>());
        Assert.True(state["HasCollectedFinalReward"]!.Value<bool>());
        Assert.Equal((20, true), (last.CurrentValue, last.IsRewardCollected));
    }
}
