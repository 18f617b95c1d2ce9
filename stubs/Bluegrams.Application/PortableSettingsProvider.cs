// Stand-in for Bluegrams.Application's portable settings providers (the package is not served here):
// every setting of an ApplicationSettingsBase is stored in one file in SettingsDirectory, as XML or as JSON.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace Bluegrams.Application;

public abstract class PortableSettingsProviderBase : SettingsProvider
{
    /// <summary>The folder that holds the settings file; the program's own folder unless set.</summary>
    public static string SettingsDirectory { get; set; } = AppContext.BaseDirectory;

    public override string ApplicationName { get; set; } = AppDomain.CurrentDomain.FriendlyName;

    public override string Name => GetType().Name;

    protected abstract string FileName { get; }

    private string FilePath => Path.Combine(SettingsDirectory, FileName);

    protected abstract Dictionary<string, string> Read(string path);

    protected abstract void Write(string path, Dictionary<string, string> values);

    public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
    {
        var stored = File.Exists(FilePath) ? Read(FilePath) : [];
        var values = new SettingsPropertyValueCollection();

        foreach (SettingsProperty property in collection)
        {
            // A setting missing from the file keeps its default value.
            var value = new SettingsPropertyValue(property);
            if (stored.TryGetValue(property.Name, out var serialized))
                value.SerializedValue = serialized;
            value.IsDirty = false;
            values.Add(value);
        }

        return values;
    }

    public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
    {
        var stored = File.Exists(FilePath) ? Read(FilePath) : [];

        foreach (SettingsPropertyValue value in collection)
        {
            if (value.SerializedValue is string serialized)
                stored[value.Name] = serialized;
            else
                stored.Remove(value.Name);
        }

        Directory.CreateDirectory(SettingsDirectory);
        Write(FilePath, stored);
    }

    /// <summary>Makes provider the store of every setting and reloads their values from its file.</summary>
    protected static void ApplyProvider(ApplicationSettingsBase settings, PortableSettingsProviderBase provider)
    {
        if (settings.Providers[provider.Name] is { } previous)
            settings.Providers.Remove(previous.Name);
        settings.Providers.Add(provider);

        foreach (SettingsProperty property in settings.Properties)
            property.Provider = provider;

        settings.Reload();
    }
}

/// <summary>Stores the settings as XML: &lt;settings&gt;&lt;setting name="..."&gt;value&lt;/setting&gt;...&lt;/settings&gt;.</summary>
public class PortableSettingsProvider : PortableSettingsProviderBase
{
    public static string SettingsFileName { get; set; } = "portable.config";

    protected override string FileName => SettingsFileName;

    public static void ApplyProvider(ApplicationSettingsBase settings) => ApplyProvider(settings, new PortableSettingsProvider());

    protected override Dictionary<string, string> Read(string path) =>
        XDocument.Load(path).Root!.Elements("setting").ToDictionary(e => (string)e.Attribute("name")!, e => e.Value);

    protected override void Write(string path, Dictionary<string, string> values) =>
        new XDocument(new XElement("settings", values.Select(v => new XElement("setting", new XAttribute("name", v.Key), v.Value)))).Save(path);
}

/// <summary>Stores the settings as one JSON object of name and serialized value.</summary>
public class PortableJsonSettingsProvider : PortableSettingsProviderBase
{
    public static string SettingsFileName { get; set; } = "portable.json";

    protected override string FileName => SettingsFileName;

    public static void ApplyProvider(ApplicationSettingsBase settings) => ApplyProvider(settings, new PortableJsonSettingsProvider());

    protected override Dictionary<string, string> Read(string path) =>
        JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? [];

    protected override void Write(string path, Dictionary<string, string> values) =>
        File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
}
