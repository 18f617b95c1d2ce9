/*
 * Checks the program's own settings and translations. Setting values are written to the JSON store
 * under the test folder and come back after a reload. A legacy XML settings file is carried into
 * that store when the provider is applied again. Translations put their arguments into the text,
 * and a key they lack comes back unchanged. Each test starts with Settings.ApplyProvider before it
 * touches any value.
 */
using System.Collections.Specialized;
using Bluegrams.Application;
using libNOM.io.Enums;
using NomNom.Enums;
using Xunit;

namespace NomNom.Tests;

// Settings, the translations and the event aggregator are program-wide: these tests run one after another.
[Collection(nameof(SettingsTests))]
public class SettingsTests
{
    /// <summary>
    /// The store lies under TestEnvironment.Folder, which the module initializer sets as
    /// XDG_DATA_HOME, then under the assembly title and a config folder.
    /// </summary>
    private static string StoreFile => Path.Combine(TestEnvironment.Folder, Global.AssemblyTitle, "config", PortableJsonSettingsProvider.SettingsFileName);

    [Fact]
    public void Settings_are_stored_in_the_file_and_read_back()
    {
        Settings.ApplyProvider();
        var changed = new List<string?>();
        // keepSubscriberReferenceAlive holds the method-group delegate strongly, so the
        // subscription cannot be collected before the assert reads the list.
        Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(changed.Add, keepSubscriberReferenceAlive: true);

        Settings.ModeAdvanced = true;
        Settings.ModeDebug = true;
        Settings.ModeRestriction = RestrictionModeEnum.Modding;
        Settings.PreferredPlatform = PlatformEnum.Playstation;
        Settings.WindowPosition = new System.Drawing.Point(10, 20);
        Settings.PathDefaults = new StringCollection { "a", "b" };
        Settings.SessionCount = 5;

        // Only the three mode settings are expected to raise SettingsChangedEvent, in the order
        // they were set. Platform, window position, path defaults and session count are stored
        // without an announcement.
        Assert.Equal(["ModeAdvanced", "ModeDebug", "ModeRestriction"], changed);
        // The enum must appear in the JSON by its name, not as a number.
        Assert.Contains("\"ModeRestriction\": \"Modding\"", File.ReadAllText(StoreFile));

        // Reload drops the in-memory values and reads them from the store, so the asserts below
        // check what was persisted.
        Properties.Settings.Default.Reload();

        Assert.True(Settings.ModeAdvanced);
        Assert.Equal(RestrictionModeEnum.Modding, Settings.ModeRestriction);
        Assert.Equal(PlatformEnum.Playstation, Settings.PreferredPlatform);
        Assert.Equal(new System.Drawing.Point(10, 20), Settings.WindowPosition);
        Assert.Equal(["a", "b"], Settings.PathDefaults.Cast<string>());
        Assert.Equal(5U, Settings.SessionCount);
    }

    [Fact]
    public void A_legacy_settings_file_is_migrated_into_the_store()
    {
        // A store that has not migrated yet, as at the first start of this version.
        Settings.ApplyProvider();
        // The flag is written through the indexer and saved, so the second ApplyProvider reads it
        // from the store.
        Properties.Settings.Default["SettingsMigratedFlag"] = false;
        Properties.Settings.Default.Save();

        // The legacy XML file lies in the program's folder, where the XML provider looks by default.
        var legacyFile = Path.Combine(AppContext.BaseDirectory, PortableSettingsProvider.SettingsFileName);
        File.WriteAllText(legacyFile, """
            <settings>
              <setting name="ModeAutosave">True</setting>
              <setting name="PathSave">/saves/legacy</setting>
              <setting name="MaxBackupCount">7</setting>
              <setting name="LandingPage">About</setting>
            </settings>
            """);
        // The finally deletes the legacy file even if migration throws, so later tests that call
        // ApplyProvider do not find it.
        try
        {
            // This second call, with the flag false and the XML file present, is the one that
            // migrates.
            Settings.ApplyProvider();
        }
        finally
        {
            File.Delete(legacyFile);
        }

        // Read back from the new store alone.
        Properties.Settings.Default.Reload();

        Assert.True(Settings.ModeAutosave);
        Assert.Equal("/saves/legacy", Settings.PathSave);
        Assert.Equal(7, Settings.MaxBackupCount);
        // The migrated path must be in the JSON file itself, not only in memory.
        Assert.Contains("/saves/legacy", File.ReadAllText(StoreFile));
    }

    [Fact]
    public void Translations_format_their_arguments_and_a_missing_key_reads_as_itself()
    {
        StaticI18N.InitializeAssets();

        // The argument Dark must appear quoted inside the English text.
        Assert.Equal("No style was found under the resource key \"Dark\".", StaticI18N.GetTranslation("ExceptionNoStyleWithResourceKey", "Dark"));
        // An unknown key yields the key itself, not an exception or an empty string.
        Assert.Equal("NO_SUCH_KEY", StaticI18N.GetTranslation("NO_SUCH_KEY"));
    }
}
