/*
 * Tests that account flags set through the title, wiki and item wrappers end up in the right list
 * of the account data. They reach account.sav either at once under autosave or on Global.Write.
 * Each test builds a fresh SampleSave, flips flags, then reads back the in-memory account or the
 * file. The shared collection keeps these tests from running alongside others that change the
 * static Settings and Global state.
 */
using Newtonsoft.Json.Linq;
using NomNom.Models;
using Xunit;

namespace NomNom.Tests;

// The account editor: titles, wiki topics and the items the account has seen or unlocked, written to the account file.
[Collection(nameof(SettingsTests))]
public class AccountTests
{
    /// <summary>
    /// Every list starts empty, so each test sees exactly the ids it adds.
    /// </summary>
    private const string ACCOUNT = """
        {
            "UnlockedTitles": [], "SeenWikiTopics": [], "UnlockedWikiTopics": [],
            "SeenProducts": [], "SeenSubstances": [], "SeenTechnologies": [],
            "UnlockedSpecials": [], "UnlockedSeasonRewards": [], "UnlockedTwitchRewards": []
        }
        """;

    /// <summary>
    /// Autosave is switched off before the save is built, so nothing reaches the file until a test
    /// calls Global.Write or turns autosave on itself.
    /// </summary>
    private static SampleSave CreateSave(string account = ACCOUNT)
    {
        Settings.ModeAutosave = false;
        return new SampleSave("{}", account: account);
    }

    /// <summary>
    /// Reads the file as written on disk, not the in-memory account, and returns its
    /// UserSettingsData node.
    /// </summary>
    private static JToken ReadAccountFile(SampleSave save) => JObject.Parse(File.ReadAllText(Path.Combine(save.Folder, "account.sav")))["UserSettingsData"]!;

    [Fact]
    public void Unlocking_a_title_is_written_to_the_account_file_at_once_with_autosave()
    {
        var save = CreateSave();
        var title = new TitleWrapper(Global.GetDatabase().Titles["TITLE_WANDERER"]);
        Assert.Equal("Walk 100,000 units", title.Description);

        Settings.ModeAutosave = true;
        try
        {
            title.IsTitleUnlocked = true;
        }
        finally
        {
            // Restored in finally because Settings is static and shared with the other tests in
            // the collection.
            Settings.ModeAutosave = false;
        }

        // Ids are stored with their leading caret, and the account container counts as synced
        // after the immediate write.
        Assert.Equal(["^TITLE_WANDERER"], ReadAccountFile(save)["UnlockedTitles"]!.Values<string>());
        Assert.True(Global.AccountContainer!.IsSynced);
        // The description tells what was done once the title is unlocked.
        Assert.Equal("Walked 100,000 units", title.Description);
    }

    [Fact]
    public void Marking_a_wiki_topic_seen_is_written_to_the_account_file_by_write()
    {
        var save = CreateSave();
        var topic = new WikiWrapper(Global.GetDatabase().Wiki["WIKI_CRAFTING"]);

        topic.IsTopicSeen = true;
        // Without autosave the flag is held in memory only.
        Assert.Empty(ReadAccountFile(save)["SeenWikiTopics"]!);

        Global.Write();

        Assert.Equal(["^WIKI_CRAFTING"], ReadAccountFile(save)["SeenWikiTopics"]!.Values<string>());
        Assert.Empty(ReadAccountFile(save)["UnlockedWikiTopics"]!);
        Assert.True(topic.IsTopicSeen);
        Assert.False(topic.IsTopicUnlocked);
    }

    [Fact]
    public void Marking_items_seen_writes_each_to_the_list_of_its_type()
    {
        var save = CreateSave();

        // A product, a substance and a technology: each id lands in the list for its own type
        // only.
        Global.GetItem("^METAL_PLATE")!.IsAccountSeen = true;
        Global.GetItem("^RED_ORE")!.IsAccountSeen = true;
        Global.GetItem("^JET1")!.IsAccountSeen = true;
        Global.Write();

        var account = ReadAccountFile(save);
        Assert.Equal(["^METAL_PLATE"], account["SeenProducts"]!.Values<string>());
        Assert.Equal(["^RED_ORE"], account["SeenSubstances"]!.Values<string>());
        Assert.Equal(["^JET1"], account["SeenTechnologies"]!.Values<string>());

        // With no account loaded the flag is not stored, and nothing throws.
        Global.AccountContainer = null;
        Global.GetItem("^RED_ORE")!.IsAccountSeen = false;
        Assert.False(Global.GetItem("^RED_ORE")!.IsAccountSeen);
    }

    [Fact]
    public void Unlocks_are_stored_once_and_removed_again()
    {
        var save = CreateSave();
        var title = new TitleWrapper(Global.GetDatabase().Titles["TITLE_TRADER"]);
        var topic = new WikiWrapper(Global.GetDatabase().Wiki["WIKI_TRADING"]);
        var special = Global.GetItem("^SPEC_BANNER1")!;

        title.IsTitleUnlocked = true;
        // Each setter is called twice to show that a second unlock adds no duplicate id.
        title.IsTitleUnlocked = true;
        topic.IsTopicUnlocked = true;
        topic.IsTopicUnlocked = true;
        special.IsAccountPurchaseableSpecialUnlocked = true;
        special.IsAccountPurchaseableSpecialUnlocked = true;

        Assert.Equal(["^TITLE_TRADER"], save.Account["UnlockedTitles"]!.Values<string>());
        Assert.Equal(["^WIKI_TRADING"], save.Account["UnlockedWikiTopics"]!.Values<string>());
        Assert.Equal(["^SPEC_BANNER1"], save.Account["UnlockedSpecials"]!.Values<string>());

        title.IsTitleUnlocked = false;
        topic.IsTopicUnlocked = false;
        special.IsAccountPurchaseableSpecialUnlocked = false;

        // Clearing a flag removes the id again, leaving each list empty.
        Assert.Empty(save.Account["UnlockedTitles"]!);
        Assert.Empty(save.Account["UnlockedWikiTopics"]!);
        Assert.Empty(save.Account["UnlockedSpecials"]!);
        Assert.False(title.IsTitleUnlocked);
    }

    [Fact]
    public void Rewards_are_stored_by_their_own_ids_and_only_for_items_of_their_kind()
    {
        var save = CreateSave();

        // A twitch reward is stored by its twitch id, a season reward by its item id.
        Global.GetItem("^TWITCH_POSTER1")!.IsAccountTwitchRewardUnlocked = true;
        Global.GetItem("^PIRATE_BEACON")!.IsAccountSeasonRewardUnlocked = true;
        // A plain product is no reward or special: setting those flags changes nothing.
        Global.GetItem("^METAL_PLATE")!.IsAccountSeasonRewardUnlocked = true;
        Global.GetItem("^METAL_PLATE")!.IsAccountPurchaseableSpecialUnlocked = true;

        // The twitch poster is stored as STREAM_REWARD_1 rather than its item id, and neither of
        // the metal plate's flags reaches a list.
        Assert.Equal(["STREAM_REWARD_1"], save.Account["UnlockedTwitchRewards"]!.Values<string>());
        Assert.True(Global.GetItem("^TWITCH_POSTER1")!.IsAccountTwitchRewardUnlocked);
        Assert.Equal(["^PIRATE_BEACON"], save.Account["UnlockedSeasonRewards"]!.Values<string>());
        Assert.Empty(save.Account["UnlockedSpecials"]!);
    }

    [Fact]
    public void An_account_without_the_list_is_left_as_it_is()
    {
        // An account of just {} has none of the lists: setting flags adds nothing, the JSON stays
        // {} and the title still reads as locked.
        var save = CreateSave("{}");
        var title = new TitleWrapper(Global.GetDatabase().Titles["TITLE_WANDERER"]);

        title.IsTitleUnlocked = true;
        new WikiWrapper(Global.GetDatabase().Wiki["WIKI_CRAFTING"]).IsTopicSeen = true;

        Assert.Equal("{}", save.Account.ToString(Newtonsoft.Json.Formatting.None));
        Assert.False(title.IsTitleUnlocked);
    }
}
