using libNOM.io;
using libNOM.io.Enums;
using libNOM.io.Interfaces;
using Newtonsoft.Json.Linq;

namespace NomNom.Tests;

/// <summary>
/// A platform folder of this test run holding one save (and an account) written from the given JSON, loaded as the
/// program loads it: Global.Platform, Global.SaveContainerWrapper (with Global.SaveContainer) and Global.AccountContainer
/// point at it. Root holds more
/// top-level fields, merged into the save (e.g. "Difficulty", "CommonStateData", or the context's "SpawnStateData").
/// </summary>
internal sealed class SampleSave
{
    public SampleSave(string playerStateData, int version = 450, string? account = null, string? root = null)
    {
        Folder = Path.Combine(TestEnvironment.Folder, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);

        var save = new JObject
        {
            ["Version"] = version,
            ["ActiveContext"] = "Main",
            ["BaseContext"] = new JObject { ["PlayerStateData"] = JObject.Parse(playerStateData) },
        };
        if (root is not null)
            save.Merge(JObject.Parse(root));
        File.WriteAllText(Path.Combine(Folder, "save1.manual.sav"), save.ToString());
        File.WriteAllText(Path.Combine(Folder, "account.sav"), new JObject { ["UserSettingsData"] = JObject.Parse(account ?? "{}") }.ToString());

        Platform = new PlatformFolder(Folder, PlatformEnum.Steam);
        Container = Platform.GetSaveContainers().First(c => c.Exists);
        Platform.Load(Container);

        Global.Platform = Platform;
        Global.SaveContainerWrapper = new Models.ContainerWrapper(Container);
        Global.AccountContainer = Platform.GetAccountContainer();
        Platform.Load(Global.AccountContainer!);
    }

    public string Folder { get; }

    public IPlatform Platform { get; }

    public IContainer Container { get; }

    public JToken PlayerStateData => Container.GetJsonObject()["BaseContext"]!["PlayerStateData"]!;

    public JToken Account => Global.AccountContainer!.GetJsonObject()["UserSettingsData"]!;

    /// <summary>The save as it is on disk now.</summary>
    public JObject ReadFile() => JObject.Parse(File.ReadAllText(Container.DataFile.FullName));
}
