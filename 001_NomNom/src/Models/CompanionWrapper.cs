using System.Runtime.CompilerServices;
using Humanizer;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using libNOM.collect;
using libNOM.collect.Enums;
using static libNOM.io.Enums.SaveContextQueryEnum;

namespace NomNom.Models;

/// <summary>
/// This wraps one entry of PlayerStateData.Pets, addressed by _index, and its entry of
/// PlayerStateData.PetAccessoryCustomisation. A slot whose CreatureID is "^" holds no companion.
/// </summary>
public class CompanionWrapper : ModelsBase
{
    private readonly int _index;

    public CompanionWrapper(int index)
    {
        _index = index;

        // As for frigates, CollectionData stays null outside the Main context.
        if (Global.SaveContainer.ActiveContext == Main)
        {
            CollectionData = Global.CompanionCollection.GetOrAdd(JObject, index);
        }
    }

    private static JObject JObject => Global.SaveContainer.GetJsonObject();

    private JToken Pet => JObject[Global.SaveContainerContext]!["PlayerStateData"]!["Pets"]![_index]!;

    public CollectionItem? CollectionData { get; }

    public int Index => _index;

    /// <summary>
    /// The species without the leading "^", e.g. "ANTELOPE"; empty for an empty slot.
    /// </summary>
    public string CreatureID => Pet["CreatureID"]?.Value<string>()?.TrimStart('^') ?? string.Empty;

    public string DisplayName => $"[{_index}] {CreatureID}";

    public int Biome
    {
        // -1 when the biome is missing or names no BiomeEnum member.
        get => Pet.SelectToken("Biome.Biome")?.Value<string>()?.DehumanizeToString(typeof(BiomeEnum), OnNoMatch.ReturnsNull)?.Numerate() ?? -1;
        set
        {
            // Negative values, such as -1 from an empty selection, are ignored.
            if (value < 0) return;

            var biome = value.DenumerateTo<BiomeEnum>();
            Pet["Biome"]!["Biome"] = biome.ToString();
            OnSetSaveProperty(biome);
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The species as a CreatureTypeEnum value, written back as the CreatureID; -1 when the
    /// CreatureID names none, as in an empty slot.
    /// </summary>
    public int Type
    {
        get => CreatureID.DehumanizeToString(typeof(CreatureTypeEnum), OnNoMatch.ReturnsNull)?.Numerate() ?? -1;
        set
        {
            if (value < 0) return;

            var type = value.DenumerateTo<CreatureTypeEnum>();
            Pet["CreatureID"] = $"^{type.ToString().ToUpperInvariant()}";
            OnSetSaveProperty(type);
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(CreatureID));
            RaisePropertyChanged(nameof(DisplayName));
        }
    }

    // Each seed is position 1 of its [flag, seed] array.

    public string SeedBoneScale { get => GetSeed("BoneScaleSeed"); set => SetSeed("BoneScaleSeed", value); }

    public string SeedColourBase { get => GetSeed("ColourBaseSeed"); set => SetSeed("ColourBaseSeed", value); }

    public string SeedCreature { get => GetSeed("CreatureSeed"); set => SetSeed("CreatureSeed", value); }

    public string SeedCreatureSecondary { get => GetSeed("CreatureSecondarySeed"); set => SetSeed("CreatureSecondarySeed", value); }

    public string SeedGenus { get => GetSeed("GenusSeed"); set => SetSeed("GenusSeed", value); }

    public string SeedSpecies { get => GetSeed("SpeciesSeed"); set => SetSeed("SpeciesSeed", value); }

    private string GetSeed(string key) => Pet[key]?[1]?.Value<string>() ?? string.Empty;

    private void SetSeed(string key, string value, [CallerMemberName] string? name = null)
    {
        // Normalised as the other seeds, so " 0xabc" becomes "0xABC"; anything but a hex seed is
        // dropped without a write.
        value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
        if (!value.IsValidHexSeed())
        {
            return;
        }

        Pet[key]![1] = value;
        OnSetSaveProperty(value, name);
        RaisePropertyChanged(name);
    }

    /// <summary>
    /// Empties the slot. The entry stays in Pets, so the other companions keep their positions.
    /// </summary>
    public void Invalidate()
    {
        Pet["CreatureID"] = "^";
        OnSetSaveProperty("^");
        RaisePropertyChanged(string.Empty);
    }

    /// <summary>
    /// Puts the default (no accessories) in place of this companion's accessory customisation.
    /// </summary>
    public void InvalidateAccessoryCustomisation()
    {
        var token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["PetAccessoryCustomisation"]![_index] =
            JObject.Parse(Properties.Resources.DefaultPetAccessoryCustomisation);
        OnSetSaveProperty(token);
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        CollectionData?.Export(json, format, path);
    }

    public override string ToString()
    {
        return $"Companion [{_index}]";
    }
}
