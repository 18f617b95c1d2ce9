using Newtonsoft.Json.Linq;

namespace NomNom.Models;

/// <summary>
/// One word of the game data, known to its race or not. The save keeps the known words in
/// PlayerStateData.KnownWordGroups as {"Group": id, "Races": [one bool per AlienRaceEnum value]}.
/// </summary>
public class WordGroup : ModelsBase
{
    private readonly Database.WordGroup _data;
    private string _category = string.Empty;

    public WordGroup(Database.WordGroup data)
    {
        _data = data;
        SetInternationalizationProperties();
    }

    /// <summary>
    /// The category as shown; CategoryRaw is the data's (LORE, MISC, DIRECTIONS, HELP, TECH, THREAT, TRADE).
    /// </summary>
    public string Category { get => _category; private set => SetProperty(ref _category, value); }

    public string CategoryRaw => _data.Category;

    public string Word => _data.Text;

    public bool Unlocked
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.KnownWordGroups[?(@.Group=='{_data.Id}')].Races[{(int)_data.Race}]")?.Value<bool>() ?? false;
        set
        {
            var playerState = (JObject)JObject[Global.SaveContainerContext]!["PlayerStateData"]!;
            if (playerState["KnownWordGroups"] is not JArray groups)
                playerState["KnownWordGroups"] = groups = [];

            var group = groups.FirstOrDefault(g => g["Group"]?.Value<string>() == _data.Id);
            if (group is null)
                groups.Add(group = new JObject { ["Group"] = _data.Id, ["Races"] = new JArray(Enum.GetValues<Enums.AlienRaceEnum>().Select(_ => false)) });

            group["Races"]![(int)_data.Race] = value;

            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    public override void SetInternationalizationProperties()
    {
        Category = StaticI18N.GetTranslation(CategoryRaw);
    }
}
