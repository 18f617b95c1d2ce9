/*
 * Writes an HTML crash report for an unhandled exception and backs the commands of the crash
 * window. The constructor fixes the report path and timestamp, logs the crash and writes the
 * report at once. Closing the window, opening the report folder and opening a link each rewrite
 * the report, so the latest UserMessage is included. CreateHtmlReport fills a page template with
 * environment details, the user's comment from GetUserMessage and one nested block per exception
 * from GetExceptionDetails, and every inserted value is HTML-encoded first. The displayed
 * timestamp is reformatted whenever the culture switches.
 */
using Humanizer;
using NomNom.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace NomNom.ViewModels;

public class CrashWindowViewModel : BindableBase, IInternationalization
{
    /// <summary>
    /// Translation key for the mail body. The translated text is passed to string.Format with the
    /// report path, so its {0} receives _path.
    /// </summary>
    private const string I18N_EMAIL_BODY = "EMAIL_BODY";

    private readonly Exception _exception;
    private readonly string _path;
    /// <summary>
    /// Captured once, so the file name and the displayed time both come from the same moment.
    /// </summary>
    private readonly DateTimeOffset _timestamp;
    private DelegateCommand<Window> _commandCloseWindow;
    private DelegateCommand<CancelEventArgs> _eventClosing;
    private DelegateCommand _commandOpenExplorer;
    private DelegateCommand<string> _commandOpenWeb;

    /// <summary>
    /// Message of the innermost exception in the chain, or an empty string.
    /// </summary>
    public string ExceptionMessage { get; }

    /// <summary>
    /// Localized form of _timestamp; it is set only by SetInternationalizationProperties.
    /// </summary>
    public string Timestamp { get; private set; }

    public string Version { get; } = Global.AssemblyInformationalVersion;

    /// <summary>
    /// Comment typed by the user; it starts empty and is read again on every rewrite of the report.
    /// </summary>
    public string UserMessage { get; set; } = string.Empty;

    public CrashWindowViewModel(Exception exception)
    {
        _exception = exception;
        _timestamp = DateTimeOffset.Now;
        // The report goes in a "crash" folder resolved against the current directory. Its name
        // carries the UTC time as 14 digits (year through second), for example "report.<14
        // digits>.html".
        _path = System.IO.Path.Combine(Path.GetFullPath("crash"), $"report.{_timestamp.ToUniversalTime():yyyyMMddHHmmss}.html");

        ExceptionMessage = GetInnerException(_exception)?.Message ?? string.Empty;

        // Logged before the first write, so the report path appears in the log even if writing
        // throws.
        Serilog.Log.Fatal("Unexpected crash! The data are stored in " + _path + ".");
        WriteHtmlReport();

        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;

        SetInternationalizationProperties();
    }

    public DelegateCommand<Window> CommandCloseWindow => _commandCloseWindow ?? (_commandCloseWindow = new DelegateCommand<Window>(CloseWindow));
    private void CloseWindow(Window window)
    {
        window.Close();
    }

    public DelegateCommand<CancelEventArgs> EventClosing => _eventClosing ?? (_eventClosing = new DelegateCommand<CancelEventArgs>(Closing));
    /// <summary>
    /// The event arguments are not used and closing is never cancelled; rewriting here saves the
    /// comment as it stands when the window closes.
    /// </summary>
    private void Closing(CancelEventArgs e)
    {
        WriteHtmlReport();
    }

    public DelegateCommand CommandOpenExplorer => _commandOpenExplorer ?? (_commandOpenExplorer = new DelegateCommand(OpenInFileExplorer));
    private void OpenInFileExplorer()
    {
        // Writing first ensures the file exists and holds the current comment before the folder is
        // shown.
        WriteHtmlReport();
        Global.OpenInFileExplorer(_path);
    }

    public DelegateCommand<string> CommandOpenWeb => _commandOpenWeb ?? (_commandOpenWeb = new DelegateCommand<string>(OpenInWebBrowser));
    private void OpenInWebBrowser(string resource)
    {
        // The key "UriCrashEmail" is turned into a mailto URI; any other value is opened as given.
        if (resource == "UriCrashEmail")
        {
            var recipient = Properties.Resources.UriCrashEmail;
            var subject = Uri.EscapeDataString("[NomNom] Crash Report");
            // EscapeDataString percent-encodes the subject and body, so spaces, "&" or "?" in the
            // text or the path cannot break the query string.
            var body = Uri.EscapeDataString(string.Format(StaticI18N.GetTranslation(I18N_EMAIL_BODY), _path));

            resource = $"mailto:{recipient}?subject={subject}&body={body}";
        }

        // Rewritten before opening, so a mail that refers to the report points at the latest
        // content.
        WriteHtmlReport();
        Global.OpenInWebBrowser(resource);
    }

    /// <summary>
    /// Follows InnerException recursively and returns the last exception in the chain; for example,
    /// A wrapping B wrapping C gives C. A null input gives null.
    /// </summary>
    private Exception? GetInnerException(Exception? exception)
    {
        if (exception == null)
            return null;

        if (exception.InnerException != null)
            return GetInnerException(exception.InnerException);

        return exception;
    }

    private string CreateHtmlReport()
    {
        // Placeholders {0} to {7}; the CSS braces are doubled because string.Format treats a
        // single brace as a placeholder. {6} (comment) and {7} (exceptions) may both be empty
        // strings.
        const string HTML_TEMPLATE_MAIN = """
            <!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
            <html xmlns="http://www.w3.org/1999/xhtml">
                <head>
                    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
                    <title>{0} {1} Crash Report</title>
                    <style type="text/css">
                        .content
                        {{
                            border-style: dashed;
                            border-width: 1px;
                        }}

                        .message 
                        {{
                            padding-left: 15px;
                            padding-top: 5px;
                            padding-right: 15px;
                            padding-bottom: 5px;
                        }}

                        .title
                        {{
                            padding-top:1px;
                            padding-bottom:1px;
                            padding-right:10px;
                            padding-left:10px;
                        }}
                    </style>
                </head>
                <body style="font-family: Arial, Helvetica, sans-serif;">
                    <div class="content">
                        <div class="title" style="background-color: #f2a691">
                            <h2>{0} {1} Crash Report</h2>
                        </div>
                        <div class="message">
                            <br />
                            <div class="content">
                                <div class="title" style="background-color: #ffdb80;">
                                    <h3>Environment</h3>
                                </div>
                                <div class="message">
                                    <br />
                                    <div class="content">
                                        <div class="title" style="background-color: #ffdb80;">
                                            <h3>Operating System</h3>
                                        </div>
                                        <div class="message">
                                            <p>{2}</p>
                                        </div>
                                    </div>
                                    <br />
                                    <div class="content">
                                        <div class="title" style="background-color: #ffdb80;">
                                            <h3>.NET</h3>
                                        </div>
                                        <div class="message">
                                            <p>{3}</p>
                                        </div>
                                    </div>
                                    <br />
                                    <div class="content">
                                        <div class="title" style="background-color: #ffdb80;">
                                            <h3>Save Path</h3>
                                        </div>
                                        <div class="message">
                                            <p>{4}</p>
                                        </div>
                                    </div>
                                    <br />
                                    <div class="content">
                                        <div class="title" style="background-color: #ffdb80;">
                                            <h3>Platform</h3>
                                        </div>
                                        <div class="message">
                                            <p>{5}</p>
                                        </div>
                                    </div>
                                </div>
                            </div>
                            {6}
                            {7}
                        </div>
                    </div>
                </body>
            </html>
        """;

        // Each value is encoded so that characters such as "<" or "&" in titles, paths or
        // descriptions do not break the markup.
        var title = System.Web.HttpUtility.HtmlEncode(Global.AssemblyTitle);
        var version = System.Web.HttpUtility.HtmlEncode(Version);
        var os = System.Web.HttpUtility.HtmlEncode(RuntimeInformation.OSDescription);
        var framework = System.Web.HttpUtility.HtmlEncode(RuntimeInformation.FrameworkDescription);
        var savePath = System.Web.HttpUtility.HtmlEncode(Settings.PathSave);
        // The platform is null-conditional and falls back to empty; Humanize turns the enum member
        // name into readable words.
        var platform = System.Web.HttpUtility.HtmlEncode(Global.Platform?.PlatformEnum.Humanize() ?? string.Empty);

        var comment = GetUserMessage();
        var exceptions = GetExceptionDetails(_exception);

        // Invariant culture keeps formatting independent of the user's culture.
        return string.Format
        (
            CultureInfo.InvariantCulture,
            HTML_TEMPLATE_MAIN,
            title,
            version,
            os,
            framework,
            savePath,
            platform,
            comment,
            exceptions
        );
    }

    /// <summary>
    /// Builds one block per exception and nests the block for the inner exception into {4} of its
    /// parent, so the chain renders as nested boxes. A null exception ends the recursion with an
    /// empty string.
    /// </summary>
    private static string GetExceptionDetails(Exception? exception, int depth = 0)
    {
        if (exception == null)
            return string.Empty;

        const string HTML_TEMPLATE_BLOCK = """
                            <br/>
                            <div class="content">
                                <div class="title" style="background-color: #7dcbf0;">
                                    <h3>{0}</h3>
                                </div>
                                <div class="message">
                                    <br/>
                                    <div class="content">
                                        <div class="title" style="background-color: #7dcbf0;">
                                            <h3>Type</h3>
                                        </div>
                                        <div class="message">
                                            <p>{1}</p>
                                        </div>
                                    </div>
                                    <br />
                                    <div class="content">
                                        <div class="title" style="background-color: #7dcbf0;">
                                            <h3>Message</h3>
                                        </div>
                                        <div class="message">
                                            <p>{2}</p>
                                        </div>
                                    </div>
                                    <br />
                                    <div class="content">
                                        <div class="title" style="background-color: #7dcbf0;">
                                            <h3>Stack Trace</h3>
                                        </div>
                                        <div class="message">
                                            <p>{3}</p>
                                        </div>
                                    </div>
                                    {4}
                                </div>
                            </div>
        """;

        // The header comes from depth: 0 gives "Exception", 1 gives "InnerException (1)", 2 gives
        // "InnerException (2)".
        var header = System.Web.HttpUtility.HtmlEncode(depth == 0 ? "Exception" : $"InnerException ({depth})");
        var type = System.Web.HttpUtility.HtmlEncode(exception.GetType().ToString());
        var message = System.Web.HttpUtility.HtmlEncode(exception.Message);
        // Encoding runs before the line breaks are replaced, so the inserted <br/> tags are not
        // escaped; only "\r\n" pairs are converted.
        var stackTrace = System.Web.HttpUtility.HtmlEncode(exception.StackTrace ?? string.Empty).Replace("\r\n", "<br/>");
        var innerException = GetExceptionDetails(exception.InnerException, depth + 1);
        return string.Format(CultureInfo.InvariantCulture, HTML_TEMPLATE_BLOCK, header, type, message, stackTrace, innerException);
    }

    private string GetUserMessage()
    {
        // After trimming, an empty or whitespace-only comment produces no block at all.
        var message = UserMessage.Trim();

        if (string.IsNullOrWhiteSpace(message))
            return string.Empty;

        const string HTML_TEMPLATE_BLOCK = """
                            <br />
                            <div class="content">
                                <div class="title" style="background-color: #9eba63;">
                                    <h3>User Comment</h3>
                                </div>
                                <div class="message">
                                    <p>{0}</p>
                                </div>
                            </div>
        """;

        // Same order as the stack trace: encode first, then turn "\r\n" into <br/>.
        var escaped = System.Web.HttpUtility.HtmlEncode(message).Replace("\r\n", "<br/>");
        return string.Format(CultureInfo.InvariantCulture, HTML_TEMPLATE_BLOCK, escaped);
    }

    private void WriteHtmlReport()
    {
        // CreateDirectory does nothing if the folder exists, and WriteAllText replaces the
        // previous report, so each call leaves one current file.
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_path));
        File.WriteAllText(_path, CreateHtmlReport());
    }

    public void SetInternationalizationProperties()
    {
        // "G" is the general date and time pattern in Settings.Culture. The setter does not
        // notify, so the change is raised by hand for the binding to refresh.
        Timestamp = _timestamp.ToString("G", Settings.Culture);
        RaisePropertyChanged(nameof(Timestamp));
    }
}
