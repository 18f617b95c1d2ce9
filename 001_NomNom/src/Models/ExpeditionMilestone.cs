using Newtonsoft.Json.Linq;

namespace NomNom.Models;

/// <summary>
/// One milestone of the expedition (season) in the save. Its goal is the "Amount" and its name the "Title" of the
/// index-th of all Stages[*].Milestones[*] in CommonStateData.SeasonData (older saves: PlayerStateData.SeasonalData);
/// its progress and claim are the index-th entries of CommonStateData.SeasonState.MilestoneValues and RewardCollected.
/// </summary>
public class ExpeditionMilestone : ModelsBase
{
    private readonly int _index;
    private string _displayName = string.Empty;

    public ExpeditionMilestone(int index, int stageIndex, int milestoneIndex)
    {
        _index = index;
        StageIndex = stageIndex;
        MilestoneIndex = milestoneIndex;
        SetInternationalizationProperties();
    }

    public int StageIndex { get; }

    public int MilestoneIndex { get; }

    public string DisplayName { get => _displayName; private set => SetProperty(ref _displayName, value); }

    public double NeededAmount => Milestone?["Amount"]?.Value<double>() ?? 0;

    public double CurrentValue
    {
        get => JObject.SelectToken($"CommonStateData.SeasonState.MilestoneValues[{_index}]")?.Value<double>() ?? 0;
        set
        {
            JObject.SelectToken($"CommonStateData.SeasonState.MilestoneValues[{_index}]")?.Replace(value);
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    public bool IsRewardCollected
    {
        get => JObject.SelectToken($"CommonStateData.SeasonState.RewardCollected[{_index}]")?.Value<bool>() ?? false;
        set
        {
            JObject.SelectToken($"CommonStateData.SeasonState.RewardCollected[{_index}]")?.Replace(value);
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    private JToken? Milestone => (JObject.SelectToken("CommonStateData.SeasonData") ?? JObject.SelectToken("PlayerStateData.SeasonalData"))?.SelectTokens("Stages[*].Milestones[*]").ElementAtOrDefault(_index);

    public override void SetInternationalizationProperties()
    {
        DisplayName = StaticI18N.GetTranslation(Milestone?["Title"]?.Value<string>()?.TrimStart('^') ?? string.Empty);
    }
}
