// Stand-in for libNOM.collect's item types (the library is not served here).
using System;
using libNOM.collect.Enums;
using Newtonsoft.Json.Linq;

namespace libNOM.collect;

/// <summary>An outfit: PlayerStateData.Outfits[index]; index -1 is the outfit being worn (see <see cref="CURRENT"/>).</summary>
public sealed class Outfit : CollectionItem
{
    /// <summary>Where the worn outfit lives below PlayerStateData (index -1).</summary>
    internal const string CURRENT = "CharacterCustomisationData[0].CustomData";

    internal Outfit() { }

    internal override string Kind => "Outfit";
    internal override string[] Extensions => [".ott"];
    private protected override string ArrayName => "Outfits";

    internal override string RelativePath(int index) => index == -1 ? CURRENT : base.RelativePath(index);

    internal override JToken? Find(JObject playerState, int index) => index == -1 ? playerState.SelectToken(CURRENT) : base.Find(playerState, index);

    private protected override JToken Write(JObject playerState, int index, JObject data)
    {
        if (index != -1)
            return base.Write(playerState, index, data);

        var current = playerState.SelectToken(CURRENT) ?? throw new InvalidOperationException($"The save has no PlayerStateData.{CURRENT}.");
        current.Replace(data);
        return data;
    }
}

/// <summary>A starship: PlayerStateData.ShipOwnership[index].</summary>
public sealed class Starship : CollectionItem
{
    internal Starship() { }

    internal override string Kind => "Starship";
    internal override string[] Extensions => [".shp", ".sh0"];
    private protected override string ArrayName => "ShipOwnership";
}

/// <summary>A squadron pilot: PlayerStateData.SquadronPilots[index].</summary>
public sealed class SquadronPilot : CollectionItem
{
    internal SquadronPilot() { }

    internal override string Kind => "SquadronPilot";
    internal override string[] Extensions => [".sqd"];
    private protected override string ArrayName => "SquadronPilots";
}

/// <summary>A multi-tool: PlayerStateData.Multitools[index], with its type kept in the file.</summary>
public sealed class Weapon : CollectionItem
{
    internal Weapon() { }

    /// <summary>The multi-tool type; null while unknown.</summary>
    public WeaponTypeEnum? Type { get; set; }

    internal override string Kind => "Weapon";
    internal override string[] Extensions => [".mlt", ".wp0"];
    private protected override string ArrayName => "Multitools";

    internal override void CopyMeta(CollectionItem source)
    {
        base.CopyMeta(source);
        if (source is Weapon weapon) Type = weapon.Type;
    }

    private protected override void WriteMeta(JObject document)
    {
        if (Type is { } type && Enum.IsDefined(type)) document["Type"] = type.ToString();
    }

    private protected override void ReadMeta(JObject document) => Type = ReadEnum<WeaponTypeEnum>(document["Type"]);
}

/// <summary>An exocraft: PlayerStateData.VehicleOwnership[index].</summary>
public sealed class Vehicle : CollectionItem
{
    internal Vehicle() { }

    internal override string Kind => "Vehicle";
    internal override string[] Extensions => [".exo"];
    private protected override string ArrayName => "VehicleOwnership";
}

/// <summary>A companion: PlayerStateData.Pets[index].</summary>
public sealed class Companion : CollectionItem
{
    internal Companion() { }

    internal override string Kind => "Companion";
    internal override string[] Extensions => [".cmp", ".pet"];
    private protected override string ArrayName => "Pets";
}

/// <summary>
/// The freighter. It has no index (callers pass -1, which is ignored): its object is
/// PlayerStateData.CurrentFreighter (that is the JsonPath), and its data also carries the other
/// freighter keys of PlayerStateData listed in <see cref="KEYS"/>, each present one written back.
/// </summary>
public sealed class Freighter : CollectionItem
{
    internal static readonly string[] KEYS =
    [
        "CurrentFreighter",
        "CurrentFreighterNPC",
        "CurrentFreighterHomeSystemSeed",
        "PlayerFreighterName",
        "FreighterInventory",
        "FreighterInventory_TechOnly",
        "FreighterInventory_Cargo",
    ];

    internal Freighter() { }

    internal override string Kind => "Freighter";
    internal override string[] Extensions => [".frt"];
    private protected override string ArrayName => KEYS[0];

    internal override string RelativePath(int index) => KEYS[0];

    internal override JToken? Find(JObject playerState, int index) => playerState[KEYS[0]] as JObject;

    private protected override JObject? Read(JObject playerState, int index)
    {
        if (Find(playerState, index) is null) return null;

        var data = new JObject();
        foreach (var key in KEYS)
            if (playerState[key] is { } token) data[key] = token.DeepClone();
        return data;
    }

    private protected override JToken Write(JObject playerState, int index, JObject data)
    {
        if (data[KEYS[0]] is not JObject)
            throw new InvalidOperationException($"The freighter data has no {KEYS[0]} object.");

        foreach (var key in KEYS)
            if (data[key] is { } token) playerState[key] = token.DeepClone();
        return playerState[KEYS[0]]!;
    }

    private protected override string? DisplayName(JObject data) =>
        data["PlayerFreighterName"] is JValue { Type: JTokenType.String } name && !string.IsNullOrWhiteSpace((string?)name) ? ((string)name!).TrimStart('^') : null;
}

/// <summary>A frigate: PlayerStateData.FleetFrigates[index].</summary>
public sealed class Frigate : CollectionItem
{
    internal Frigate() { }

    internal override string Kind => "Frigate";
    internal override string[] Extensions => [".flt"];
    private protected override string ArrayName => "FleetFrigates";
}

/// <summary>A settlement: PlayerStateData.SettlementStatesV2[index].</summary>
public sealed class Settlement : CollectionItem
{
    internal Settlement() { }

    internal override string Kind => "Settlement";
    internal override string[] Extensions => [".stl"];
    private protected override string ArrayName => "SettlementStatesV2";
}

/// <summary>A base: PlayerStateData.PersistentPlayerBases[index].</summary>
public sealed class Base : CollectionItem
{
    internal Base() { }

    internal override string Kind => "Base";
    internal override string[] Extensions => [".bse"];
    private protected override string ArrayName => "PersistentPlayerBases";
}

/// <summary>
/// A place: a teleport endpoint, PlayerStateData.TeleportEndpoints[index], with a type chosen by
/// the user and kept in the file.
/// </summary>
public sealed class Place : CollectionItem
{
    internal Place() { }

    public PlaceTypeEnum Type { get; set; }

    internal override string Kind => "Place";
    internal override string[] Extensions => [".plc"];
    private protected override string ArrayName => "TeleportEndpoints";

    internal override void CopyMeta(CollectionItem source)
    {
        base.CopyMeta(source);
        if (source is Place place) Type = place.Type;
    }

    private protected override void WriteMeta(JObject document) => document["Type"] = Type.ToString();

    private protected override void ReadMeta(JObject document) => Type = ReadEnum<PlaceTypeEnum>(document["Type"]) ?? default;
}
