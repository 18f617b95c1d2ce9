/*
 * Loads the shipped database and checks four things: that each enum converter filled its values,
 * that the database of a game version shares its Globals with the default record, that every
 * sharing link key built from enum names has a resource string, and that an older game version's
 * items leave out later ones. All of this reads the static Global state.
 */
using libNOM.io.Enums;
using NomNom.Enums;
using NomNom.Models.Database;
using Xunit;

namespace NomNom.Tests;

/// <summary>
/// Joining the SettingsTests collection makes xUnit run these tests one at a time with the other
/// classes that change the static Settings and Global state.
/// </summary>
[Collection(nameof(SettingsTests))]
public class DatabaseTests
{
    [Fact]
    public void The_shipped_data_loads_with_every_converter()
    {
        var database = Assert.IsType<NomNom.Models.Database.Record>(Global.GetDatabase());

        // Each converter fills its enum from the names in the document.
        Assert.Contains(database.Technologies.Values, t => t.Category == TechnologyCategoryEnum.Ship);
        Assert.Contains(database.Technologies.Values, t => t.BaseStat != StatsTypeEnum.Unspecified);
        Assert.Contains(database.Technologies.Values, t => t.Rarity == TechnologyRarityEnum.Rare);
        Assert.Contains(database.Products.Values, p => p.WikiCategory == WikiCategoryEnum.Specials);
        Assert.Contains(database.Speech.Values, w => w.Race == AlienRaceEnum.Warriors);
        Assert.Contains(SettlementStatTypeEnum.Alert, database.Globals.Settlements.Stats.Keys);
        Assert.Contains(database.Globals.Settlements.Perks.Values, p => p.StatChanges.Any(c => c.Strength == SettlementStatStrengthEnum.NegativeLarge));
        Assert.Contains(FrigateStatTypeEnum.FuelCapacity, database.Globals.Frigates.Stats.Keys);
        Assert.Contains(database.Globals.Frigates.Traits.Values, t => t.Strength == FrigateTraitStrengthEnum.Large);

        // Record is what GetDatabase() returns, so both routes give the same data.
        Assert.Same(database.Globals, Global.GetDatabase(GameVersionEnum.XenoArena).Globals);
    }

    [Fact]
    public void Every_sharing_link_that_a_section_builds_from_an_enum_value_has_its_address()
    {
        // Builds one key per enum name as UriDiscordSharing, then the section, then the name; for
        // section Ship and a name N the key is UriDiscordSharingShipN.
        static IEnumerable<string> Keys<TEnum>(string section) where TEnum : struct, Enum => Enum.GetNames<TEnum>().Select(n => $"UriDiscordSharing{section}{n}");

        // Frigates of the Normandy and deep space types share the "All" link.
        var keys = Keys<PersistentBaseTypesEnum>("Base").Concat(Keys<libNOM.collect.Enums.PlaceTypeEnum>("Place")).Concat(Keys<ShipClassEnum>("Ship"))
            .Concat(Keys<WeaponStatClassEnum>("Weapon")).Concat(Keys<FreighterSizeEnum>("Freighter")).Concat(Keys<CreatureTypeEnum>("Pet"))
            .Concat(Keys<FrigateClassEnum>("Frigate").Where(k => !k.EndsWith("Normandy") && !k.EndsWith("DeepSpace")));

        // GetString gives null for a key that the resources lack, so any enum value without a link
        // fails here.
        Assert.All(keys, key => Assert.NotNull(Properties.Resources.ResourceManager.GetString(key)));
    }

    [Fact]
    public void Items_of_a_game_version_leave_out_later_ones()
    {
        var older = Global.GetItems(GameVersionEnum.Omega)!;
        var newest = Global.GetItems(GameVersionEnum.XenoArena)!;

        Assert.DoesNotContain("^S8_BEACON", older.Keys);
        Assert.Contains("^PIRATE_BEACON", older.Keys);
        Assert.Contains("^S8_BEACON", newest.Keys);
        // The newest version keeps every item, so its count equals the unfiltered list.
        Assert.Equal(Global.GetItems()!.Count, newest.Count);
        // An id that is not in the data still yields an item, and that item is not familiar.
        Assert.False(Global.GetItem("^NOT_IN_DATA")!.IsFamiliar);
    }
}
