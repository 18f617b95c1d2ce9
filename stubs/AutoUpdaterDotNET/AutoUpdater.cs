// Stand-in for AutoUpdaterDotNET's update check (the package is not served here).
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AutoUpdaterDotNET;

/// <summary>
/// Checks an XML feed for a newer version of the running program and reports it through
/// <see cref="CheckForUpdateEvent"/>. It never downloads or installs anything and shows no UI.
/// </summary>
public static class AutoUpdater
{
    private static readonly HttpClient s_http = new() { Timeout = TimeSpan.FromSeconds(30) };

    /// <summary>Kept for callers (App sets it); this stand-in installs nothing, so it has no effect.</summary>
    public static bool RunUpdateAsAdmin { get; set; } = true;

    /// <summary>Raised once per <see cref="Start"/>, on the caller's synchronization context (the UI thread when
    /// started from it).</summary>
    public static event Action<UpdateInfoEventArgs>? CheckForUpdateEvent;

    /// <summary>
    /// Starts reading the feed at <paramref name="feedUrl"/>, the first &lt;item&gt; of which holds
    /// &lt;version&gt;1.2.3.4&lt;/version&gt;, &lt;url&gt; (download) and &lt;changelog&gt;, and compares its
    /// version with the entry assembly's. Returns at once; failures arrive as <see cref="UpdateInfoEventArgs.Error"/>.
    /// </summary>
    public static void Start(string feedUrl)
    {
        _ = CheckAsync(feedUrl);
    }

    private static async Task CheckAsync(string feedUrl)
    {
        var args = new UpdateInfoEventArgs
        {
            InstalledVersion = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0, 0, 0),
        };
        try
        {
            string xml = await s_http.GetStringAsync(feedUrl);
            XElement root = XDocument.Parse(xml).Root ?? throw new FormatException("The update feed is empty.");
            XElement item = root.Name.LocalName == "item" ? root : root.Element("item")
                ?? throw new FormatException("The update feed has no <item>.");
            args.CurrentVersion = item.Element("version")?.Value.Trim()
                ?? throw new FormatException("The update feed has no <version>.");
            args.DownloadURL = item.Element("url")?.Value.Trim();
            args.ChangelogURL = item.Element("changelog")?.Value.Trim();
            args.IsUpdateAvailable = Version.Parse(args.CurrentVersion) > args.InstalledVersion;
        }
        catch (Exception exception)
        {
            args.IsUpdateAvailable = false;
            args.Error = exception;
        }
        CheckForUpdateEvent?.Invoke(args);
    }
}

/// <summary>Result of one update check.</summary>
public class UpdateInfoEventArgs : EventArgs
{
    /// <summary>True when the feed's version is newer than <see cref="InstalledVersion"/>.</summary>
    public bool IsUpdateAvailable { get; set; }

    /// <summary>The newest version as the feed writes it; null when the feed could not be read.</summary>
    public string? CurrentVersion { get; set; }

    /// <summary>Version of the running program (its entry assembly).</summary>
    public Version InstalledVersion { get; set; } = new(0, 0, 0, 0);

    /// <summary>Where the feed says the new version can be downloaded.</summary>
    public string? DownloadURL { get; set; }

    /// <summary>Where the feed says the changes are described.</summary>
    public string? ChangelogURL { get; set; }

    /// <summary>Why the check failed (network, HTTP status, malformed feed or version); null on success.</summary>
    public Exception? Error { get; set; }
}
