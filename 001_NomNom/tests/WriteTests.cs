/*
 * Drives Global.Write against a sample save in a temporary folder. Each test turns autosave off so
 * edits stay unsynced, builds a save with its account, and wraps the save's container in
 * Global.SaveContainerWrapper. It then edits a model, calls Write and reads the files back. The
 * tests share the SettingsTests collection because settings and the event aggregator are
 * program-wide.
 */
using NomNom.Models;
using Xunit;

namespace NomNom.Tests;

// The shell's Write: the edits the models mark unsynced reach the files, and SavedEvent announces them.
[Collection(nameof(SettingsTests))]
public class WriteTests
{
    private static SampleSave CreateSave()
    {
        // Energy 100 is the value the tests change to 42. The empty Slots arrays and the
        // SeenProducts list give the suit and account models data to read and write.
        var save = new SampleSave("""{ "Energy": 100, "Inventory": { "Slots": [] }, "Inventory_TechOnly": { "Slots": [] } }""", account: """{ "SeenProducts": [] }""");
        Global.SaveContainerWrapper = new ContainerWrapper(save.Container);
        return save;
    }

    private static string ReadAccountFile(SampleSave save) => File.ReadAllText(Path.Combine(save.Folder, "account.sav"));

    [Fact]
    public void Writing_stores_the_edited_save_and_account_and_announces_it()
    {
        Settings.ModeAutosave = false;
        var save = CreateSave();
        var saved = 0;
        Action onSaved = () => saved++;
        // Subscribe is called without keepSubscriberReferenceAlive, so the aggregator holds the
        // delegate weakly. The local onSaved keeps it reachable until the assert.
        Global.EventAggregator.GetEvent<SavedEvent>().Subscribe(onSaved);

        new Suit().Energy = 42;
        Global.GetItem("^METAL_PLATE")!.IsAccountSeen = true;

        // Before Write the container is unsynced while the file still holds 100, so the edit
        // exists only in memory.
        Assert.False(save.Container.IsSynced);
        Assert.Equal(100, save.ReadFile()["BaseContext"]!["PlayerStateData"]!["Energy"]!.ToObject<int>());

        Global.Write();

        Assert.Equal(42, save.ReadFile()["BaseContext"]!["PlayerStateData"]!["Energy"]!.ToObject<int>());
        Assert.Contains("^METAL_PLATE", ReadAccountFile(save));
        Assert.True(save.Container.IsSynced);
        Assert.True(Global.AccountContainer!.IsSynced);
        // One Write must sync both containers and raise SavedEvent exactly once.
        Assert.Equal(1, saved);
    }

    [Fact]
    public void The_loaded_save_shows_unsynced_and_is_written_to_its_own_file_after_another_open()
    {
        Settings.ModeAutosave = false;
        var save = CreateSave();
        var raised = new List<string?>();
        Global.SaveContainerWrapper!.PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        new Suit().Energy = 42;
        // The wrapper must raise an IsSynced change as soon as the model is edited.
        Assert.Contains(nameof(ContainerWrapper.IsSynced), raised);

        // The manager's Open on the same folder replaces the platform.
        Global.Platform = new libNOM.io.PlatformFolder(save.Folder, libNOM.io.Enums.PlatformEnum.Steam);
        // Write must still reach the loaded save's file after Global.Platform has been replaced by
        // a new PlatformFolder on the same folder.
        Global.Write();

        Assert.Equal(42, save.ReadFile()["BaseContext"]!["PlayerStateData"]!["Energy"]!.ToObject<int>());
    }

    [Fact]
    public void Writing_leaves_the_unedited_file_alone()
    {
        Settings.ModeAutosave = false;
        var save = CreateSave();
        var saveFile = save.Container.DataFile.FullName;
        // A fixed old timestamp reveals any rewrite of the save file.
        File.SetLastWriteTimeUtc(saveFile, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));

        // Only the account is edited, so only account.sav may change.
        Global.GetItem("^METAL_PLATE")!.IsAccountSeen = true;
        Global.Write();

        Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), File.GetLastWriteTimeUtc(saveFile));
        Assert.Contains("^METAL_PLATE", ReadAccountFile(save));
    }
}
