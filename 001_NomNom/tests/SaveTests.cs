/*
 * Each test writes save files into a folder of its own and opens that folder as a Steam platform
 * through Open, which also sets the global platform, platform wrapper and account container.
 * Manual picks the manual-save container of a slot, and Load loads it and makes it the global save
 * container. The tests then compare the in-memory JSON with UnitsOnDisk to tell written edits from
 * unwritten ones. They cover writing, reloading, backups, export, compatibility checks, slot file
 * operations, refreshing and edits made through the JSON tree.
 */
using libNOM.io;
using libNOM.io.Enums;
using NomNom.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NomNom.Tests;

/// <summary>
/// The manager's jobs, run as its view models run them: a platform folder opened through PlatformWrapper, containers
/// through ContainerWrapper, slots through SlotWrapper, the JSON dialog through TreeNode.
/// </summary>
[Collection(nameof(SettingsTests))]
public class SaveTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for every test, so each test gets its own folder
    /// name; Open creates the folder.
    /// </summary>
    private readonly string _folder = Path.Combine(TestEnvironment.Folder, Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Smallest save the tests need: a version, Units and one ship named "A". Version 300 gives an
    /// older save.
    /// </summary>
    private static string Save(int units, int version = 450) => new JObject
    {
        ["Version"] = version,
        ["BaseContext"] = new JObject { ["PlayerStateData"] = new JObject { ["Units"] = units, ["Ships"] = new JArray(new JObject { ["Name"] = "A" }) } },
    }.ToString();

    /// <summary>Writes the files (name, content) into the folder and opens it as the manager does.</summary>
    private PlatformWrapper Open(params (string Name, string Content)[] files)
    {
        Directory.CreateDirectory(_folder);
        foreach (var (name, content) in files)
            File.WriteAllText(Path.Combine(_folder, name), content);

        Global.Platform = new PlatformFolder(_folder, PlatformEnum.Steam);
        // The platform's backup limit is taken from the settings when the folder opens. The backup
        // test then changes the setting and expects the platform to follow.
        PlatformFolder.MaxBackupCount = Settings.MaxBackupCount;
        Global.PlatformWrapper = new PlatformWrapper(Global.Platform);
        Global.AccountContainer = Global.Platform.GetAccountContainer();
        return Global.PlatformWrapper;
    }

    /// <summary>
    /// A slot holds both manual and auto containers; these tests work on the manual one.
    /// </summary>
    private static ContainerWrapper Manual(SlotWrapper slot) => slot.Containers.First(c => c.SaveType == SaveTypeEnum.ManualSave);

    private static JToken Units(ContainerWrapper container) => container.Data.GetJsonObject()["BaseContext"]!["PlayerStateData"]!["Units"]!;

    /// <summary>
    /// Returns null for a missing file, so the slot tests can tell an absent auto save from a
    /// present one.
    /// </summary>
    private int? UnitsOnDisk(string file) => File.Exists(Path.Combine(_folder, file))
        ? JObject.Parse(File.ReadAllText(Path.Combine(_folder, file)))["BaseContext"]!["PlayerStateData"]!["Units"]!.Value<int>()
        : null;

    private static ContainerWrapper Load(ContainerWrapper container)
    {
        container.Load();
        // Set after loading, so Global.SaveContainer and its context refer to this loaded
        // container.
        Global.SaveContainerWrapper = container;
        return container;
    }

    [Fact]
    public void A_loaded_save_is_edited_written_and_read_back()
    {
        var container = Load(Manual(Open(("save1.manual.sav", Save(10)), ("account.sav", "{}")).Slots[0]));

        // Edits through the global container and its context key, then marks the container as
        // changed. Write clears the mark and puts 99 on disk.
        Global.SaveContainer.GetJsonObject()[Global.SaveContainerContext]!["PlayerStateData"]!["Units"] = 99;
        container.Unsynchronize();
        Assert.False(container.IsSynced);
        container.Write();

        Assert.True(container.IsSynced);
        Assert.Equal(99, UnitsOnDisk("save1.manual.sav"));
        Assert.NotNull(Global.AccountContainer);
    }

    [Fact]
    public void Reload_drops_an_unwritten_edit()
    {
        var container = Load(Manual(Open(("save1.manual.sav", Save(10))).Slots[0]));
        container.Data.GetJsonObject()["BaseContext"]!["PlayerStateData"]!["Units"] = 99;

        // Reload reads the file again, so the unwritten 99 is lost and the container is back in
        // sync.
        container.Reload();

        Assert.Equal(10, Units(container).Value<int>());
        Assert.True(container.IsSynced);
    }

    [Fact]
    public void Backups_keep_the_set_count_and_a_restored_backup_is_written_back()
    {
        // The limit 5 is set before Open so that Open copies it. Lowering it to 2 afterwards must
        // still reach the platform.
        Settings.ApplyProvider();
        Settings.MaxBackupCount = 5;
        var container = Load(Manual(Open(("save1.manual.sav", Save(10))).Slots[0]));
        // The setting keeps the platform's count in step.
        Settings.MaxBackupCount = 2;

        // Trace: a backup of 10, the write of 20, then two backups of 20 make three. The limit of
        // 2 keeps only the two that hold 20.
        container.Backup();
        Units(container).Replace(20);
        container.Write();
        container.Backup();
        container.Backup();

        // The oldest backup (10) went; the newest two hold 20.
        Assert.Equal(2, container.Backups.Count());
        Units(container).Replace(30);
        container.Write();

        // Writing a wrapper around a backup restores it. The 30 on disk becomes 20 again, and so
        // does the loaded container.
        new ContainerWrapper(container.Backups.Last()).Write();

        Assert.Equal(20, UnitsOnDisk("save1.manual.sav"));
        Assert.Equal(20, Units(container).Value<int>());
    }

    [Fact]
    public void Export_writes_the_save_as_json_with_unwritten_edits()
    {
        var container = Load(Manual(Open(("save1.manual.sav", Save(10))).Slots[0]));
        Units(container).Replace(15);
        var current = Environment.CurrentDirectory;
        try
        {
            // Export writes into a "json" folder under the current directory. The directory is
            // switched to the test folder and restored in finally, even if Export throws.
            Environment.CurrentDirectory = _folder;
            container.Export();
        }
        finally
        {
            Environment.CurrentDirectory = current;
        }

        Assert.Equal(15, JObject.Parse(File.ReadAllText(Path.Combine(_folder, "json", "save1.manual.json")))["BaseContext"]!["PlayerStateData"]!["Units"]!.Value<int>());
        // Export wrote only the JSON copy, so the save file still holds 10.
        Assert.Equal(10, UnitsOnDisk("save1.manual.sav"));
    }

    [Fact]
    public void Older_saves_load_and_incompatible_files_do_not()
    {
        var slots = Open(("save1.manual.sav", Save(10, version: 300)), ("save2.manual.sav", """{ "Version": 450 }"""), ("save3.manual.sav", "not json")).Slots;

        Assert.True(Manual(slots[0]).IsCompatible);
        Assert.True(slots[0].IsValid);
        Assert.True(Load(Manual(slots[0])).Data.IsLoaded);

        // No BaseContext, or no JSON at all: Load leaves the file unread.
        foreach (var container in new[] { Manual(slots[1]), Manual(slots[2]) })
        {
            Assert.False(container.IsCompatible);
            container.Load();
            Assert.False(container.Data.IsLoaded);
        }
    }

    [Fact]
    public void Slot_copy_move_swap_and_delete_move_the_files_of_both_save_types()
    {
        // Slot 0 has a manual save (1) and an auto save (11); slot 1 has only a manual save (2).
        var slots = Open(("save1.manual.sav", Save(1)), ("save1.auto.sav", Save(11)), ("save2.manual.sav", Save(2))).Slots;

        slots[0].Copy(2);
        Assert.Equal((1, 11), (UnitsOnDisk("save3.manual.sav"), UnitsOnDisk("save3.auto.sav")));
        Assert.Equal((1, 11), (UnitsOnDisk("save1.manual.sav"), UnitsOnDisk("save1.auto.sav")));

        // Swap exchanges all files. Slot 0 now holds 2 and no auto save, while slot 1 holds 1 and
        // 11.
        slots[0].Swap(1);
        Assert.Equal((2, null), (UnitsOnDisk("save1.manual.sav"), UnitsOnDisk("save1.auto.sav")));
        Assert.Equal((1, 11), (UnitsOnDisk("save2.manual.sav"), UnitsOnDisk("save2.auto.sav")));

        // Move puts slot 1's files at save4 and leaves slot 1 empty.
        slots[1].Move(3);
        Assert.Equal((1, 11), (UnitsOnDisk("save4.manual.sav"), UnitsOnDisk("save4.auto.sav")));
        Assert.False(slots[1].Exists);

        slots[3].Delete();
        Assert.False(File.Exists(Path.Combine(_folder, "save4.manual.sav")) || File.Exists(Path.Combine(_folder, "save4.auto.sav")));
        Assert.False(slots[3].Exists);
        Assert.True(slots[0].Exists && slots[2].Exists);
    }

    [Fact]
    public void Refresh_keeps_one_wrapper_per_container_and_follows_the_files()
    {
        var slots = Open(("save1.manual.sav", Save(1))).Slots;
        // Slot 1 has no files yet; its wrappers are captured before the copy fills it.
        var wrappers = slots[1].Containers.ToList();

        slots[0].Copy(1);
        slots[1].Refresh();
        slots[1].Refresh();

        // Refreshing twice after the copy keeps the same wrappers rather than making new ones.
        Assert.Equal(wrappers, slots[1].Containers);
        Assert.NotEmpty(slots[1].DisplayModifiedTime);
    }

    [Fact]
    public void A_tree_edit_rebuilds_into_the_save_and_is_written()
    {
        var container = Load(Manual(Open(("save1.manual.sav", Save(10))).Slots[0]));
        // Builds the tree from the loaded JSON. Node paths use the JSON path form, such as
        // "BaseContext.PlayerStateData.Units".
        container.RebuildTree();
        var ship = container.Tree!.Descendants().Single(n => n.Path == "BaseContext.PlayerStateData.Ships[0]");

        // The argument is JSON text, so a string value needs its quotes: "\"B\"".
        ship.Children.Single(n => n.Name == "Name").RebuildTree("\"B\"");
        container.Tree.Descendants().Single(n => n.Path == "BaseContext.PlayerStateData.Units").RebuildTree("12");
        // Puts the edited tree root back into the container, which leaves it unsynchronized until
        // written.
        container.Rebuild((JObject)container.Tree.Value);

        Assert.False(container.IsSynced);
        container.Write();
        var file = JObject.Parse(File.ReadAllText(Path.Combine(_folder, "save1.manual.sav")));
        Assert.Equal("B", (string?)file.SelectToken("BaseContext.PlayerStateData.Ships[0].Name"));
        Assert.Equal(12, UnitsOnDisk("save1.manual.sav"));

        // A whole object is replaced the same way, and its node gets the new children.
        ship.RebuildTree("""{ "Name": "C", "Seed": 5 }""");
        Assert.Equal(["Name", "Seed"], ship.Children.Select(n => n.Name));
        Assert.Equal(5, (int)container.Data.GetJsonObject().SelectToken("BaseContext.PlayerStateData.Ships[0].Seed")!);

        // Kinship follows the tree, not the path text: "Ship" is no parent of the items of "Ships".
        var tree = TreeNode.CreateTree(JObject.Parse("""{ "Ship": 1, "Ships": [2] }"""), "x");
        var (single, item) = (tree.Children[0], tree.Children[1].Children[0]);
        Assert.Equal(("Ship", "Ships[0]"), (single.Path, item.Path));
        // A check on path text alone would link "Ship" to "Ships[0]", since one path starts with
        // the other.
        Assert.False(item.IsChildOf(single) || single.IsParentOf(item));
        Assert.True(item.IsChildOf(tree.Children[1]) && tree.Children[1].IsParentOf(item));
    }

    [Fact]
    public void A_tree_edit_that_is_no_json_leaves_the_save_unchanged()
    {
        var container = Load(Manual(Open(("save1.manual.sav", Save(10))).Slots[0]));
        container.RebuildTree();
        var units = container.Tree!.Descendants().Single(n => n.Path == "BaseContext.PlayerStateData.Units");

        // Text that is not JSON throws, and the node and the save both keep their old value.
        Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => units.RebuildTree("{ 12"));

        Assert.Equal(10, Units(container).Value<int>());
        // The node's tag shows the name and value, here "Units: 10".
        Assert.Equal("Units: 10", units.Tag);
    }
}
