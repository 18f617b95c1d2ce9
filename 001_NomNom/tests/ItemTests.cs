/*
 * Checks that item flags add and remove entries in the save's lists of known products,
 * technologies, portal glyphs and redeemed season rewards. It also checks that item rules read
 * from the raw data decide whether an item is learnable, has a wiki page or can be installed more
 * than once. CreateSave turns autosave off, so the edits stay in memory and leave the container
 * unsynced.
 */
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class ItemTests
{
    private static SampleSave CreateSave()
    {
        Settings.ModeAutosave = false;

        return new("""
            { "KnownProducts": [], "KnownSpecials": [], "KnownTech": [], "KnownPortalRunes": 0, "RedeemedSeasonRewards": [] }
            """);
    }

    [Fact]
    public void Learning_a_product_a_technology_and_a_glyph_writes_their_place_in_the_save()
    {
        var save = CreateSave();

        Global.GetItem("^METAL_PLATE")!.IsKnown = true;
        Global.GetItem("^JET1")!.IsKnown = true;
        // Glyphs are not listed by id but kept as bits of the KnownPortalRunes mask.
        Global.GetItem("^MAINT_PORTAL3")!.IsKnown = true;

        // The edits are marked for the next write.
        Assert.False(save.Container.IsSynced);

        // A plain product is not technology, and glyph 3 is bit 2.
        Assert.Equal(["^METAL_PLATE"], save.PlayerStateData["KnownProducts"]!.Values<string>());
        Assert.Equal(["^JET1"], save.PlayerStateData["KnownTech"]!.Values<string>());
        // 1 << 2 = 4.
        Assert.Equal(4, save.PlayerStateData["KnownPortalRunes"]!.ToObject<int>());
        Assert.True(Global.GetItem("^MAINT_PORTAL3")!.IsKnown);

        // Clearing the glyph clears its bit, from 4 back to 0, and clearing the technology removes
        // its id from KnownTech.
        Global.GetItem("^MAINT_PORTAL3")!.IsKnown = false;
        Global.GetItem("^JET1")!.IsKnown = false;

        Assert.Equal(0, save.PlayerStateData["KnownPortalRunes"]!.ToObject<int>());
        Assert.Empty(save.PlayerStateData["KnownTech"]!);
    }

    [Fact]
    public void Redeeming_a_season_reward_records_it_once()
    {
        var save = CreateSave();

        Global.GetItem("^PIRATE_BEACON")!.IsSeasonRewardRedeemed = true;

        Assert.Equal(["^PIRATE_BEACON"], save.PlayerStateData["RedeemedSeasonRewards"]!.Values<string>());
    }

    [Fact]
    public void Item_rules_read_the_raw_data()
    {
        // A maintenance technology is not learnable; a product whose wiki category is disabled has no wiki page.
        Assert.False(Global.GetItem("^MAINT_PANEL")!.IsLearnable);
        Assert.True(Global.GetItem("^JET1")!.IsLearnable);
        Assert.True(Global.GetItem("^METAL_PLATE")!.IsWiki);
        // At least one product in the data has no wiki page.
        Assert.Contains(Global.GetItems()!.Values, i => i.IsProduct && !i.IsWiki);

        // Only procedural or unspecified-stat technology repeats.
        Assert.False(Global.GetItem("^JET1")!.CanInstallMultiple);
        Assert.True(Global.GetItem("^UP_JET_PROC")!.CanInstallMultiple);
    }
}
