using Humanizer;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using libNOM.collect;
using libNOM.collect.Enums;
using static libNOM.io.Enums.SaveContextQueryEnum;

namespace NomNom.Models;

/// <summary>
/// This wraps one entry of PlayerStateData.PersistentPlayerBases, addressed by _index.
/// </summary>
public class BaseWrapper : ModelsBase
{
    private readonly int _index;

    public BaseWrapper(int index)
    {
        _index = index;

        // As for frigates, CollectionData stays null outside the Main context.
        if (Global.SaveContainer.ActiveContext == Main)
        {
            CollectionData = Global.BaseCollection.GetOrAdd(JObject, index);
        }
    }

    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    private static JToken PlayerState => JObject[Global.SaveContainerContext]!["PlayerStateData"]!;

    private JToken Base => PlayerState["PersistentPlayerBases"]![_index]!;

    public CollectionItem? CollectionData { get; }

    public int Index => _index;

    public string Name => Base["Name"]?.Value<string>() ?? string.Empty;

    public string DisplayName => $"[{_index}] {Name}";

    /// <summary>
    /// The PersistentBaseTypesEnum value of BaseType.PersistentBaseTypes; -1 for any other type.
    /// </summary>
    public int Type => Base.SelectToken("BaseType.PersistentBaseTypes")?.Value<string>()?.DehumanizeToString(typeof(PersistentBaseTypesEnum), OnNoMatch.ReturnsNull)?.Numerate() ?? -1;

    public int ObjectCount => Base["Objects"]?.Count() ?? 0;

    /// <summary>
    /// Undoes the terrain edits made at this base (its TerrainEdits list).
    /// </summary>
    public void ClearTerrainEdit()
    {
        var token = Base["TerrainEdits"] = new JArray();
        OnSetSaveProperty(token);
    }

    /// <summary>
    /// Moves the worker of the given NPCHabitationTypeEnum name (e.g. "Farmer") to this base: its
    /// BaseUA becomes the base's GalacticAddress.
    /// </summary>
    public void SummonAlienWorker(string name)
    {
        var worker = PlayerState["NPCWorkers"]![name.DehumanizeToString<NPCHabitationTypeEnum>().Numerate()]!;
        var token = worker["BaseUA"] = Base["GalacticAddress"]!.DeepClone();
        OnSetSaveProperty(token, $"{name} summoned to base {_index}");
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        CollectionData?.Export(json, format, path);
    }

    public override string ToString()
    {
        return $"Base [{_index}]";
    }
}
