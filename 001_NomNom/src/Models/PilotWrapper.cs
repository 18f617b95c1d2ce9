using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using NomNom.Extensions;
using libNOM.collect;
using libNOM.collect.Enums;
using static libNOM.io.Enums.SaveContextQueryEnum;

namespace NomNom.Models;

/// <summary>
/// This wraps one entry of PlayerStateData.SquadronPilots, addressed by _index. A slot whose
/// NPCResource.Filename is empty holds no pilot.
/// </summary>
public class PilotWrapper : ModelsBase
{
    private readonly int _index;

    public PilotWrapper(int index)
    {
        _index = index;

        // As for frigates, CollectionData stays null outside the Main context.
        if (Global.SaveContainer.ActiveContext == Main)
        {
            CollectionData = Global.SquadronPilotCollection.GetOrAdd(JObject, index);
        }
    }

    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    private JToken Pilot => JObject[Global.SaveContainerContext]!["PlayerStateData"]!["SquadronPilots"]![_index]!;

    public CollectionItem? CollectionData { get; }

    public int Index => _index;

    public bool IsEmpty => string.IsNullOrEmpty(Pilot.SelectToken("NPCResource.Filename")?.Value<string>());

    public string DisplayName => IsEmpty ? $"[{_index}]" : $"[{_index}] {SeedCharacter}";

    // Each seed is position 1 of its [flag, seed] array.

    public string SeedCharacter { get => GetSeed("NPCResource.Seed"); set => SetSeed("NPCResource.Seed", value); }

    public string SeedShip { get => GetSeed("ShipResource.Seed"); set => SetSeed("ShipResource.Seed", value); }

    public string SeedTraits { get => GetSeed("TraitsSeed"); set => SetSeed("TraitsSeed", value); }

    private string GetSeed(string path) => Pilot.SelectToken(path)?[1]?.Value<string>() ?? string.Empty;

    private void SetSeed(string path, string value, [CallerMemberName] string? name = null)
    {
        // Normalised as the other seeds, so " 0xabc" becomes "0xABC"; anything but a hex seed is
        // dropped without a write.
        value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
        if (!value.IsValidHexSeed())
        {
            return;
        }

        Pilot.SelectToken(path)![1] = value;
        OnSetSaveProperty(value, name);
        RaisePropertyChanged(name);
        RaisePropertyChanged(nameof(DisplayName));
    }

    /// <summary>
    /// Empties the slot: no character and no ship. The entry stays in SquadronPilots, so the other
    /// pilots keep their positions.
    /// </summary>
    public void Invalidate()
    {
        Pilot["NPCResource"]!["Filename"] = string.Empty;
        Pilot["ShipResource"]!["Filename"] = string.Empty;
        OnSetSaveProperty(string.Empty);
        RaisePropertyChanged(string.Empty);
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        CollectionData?.Export(json, format, path);
    }

    public override string ToString()
    {
        return $"Pilot [{_index}]";
    }
}
