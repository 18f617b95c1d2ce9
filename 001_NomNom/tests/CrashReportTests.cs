/*
 * Builds the crash window view model from an exception that wraps an inner one, then checks the
 * single report file it writes into a fresh crash folder. The report must name the save folder and
 * the Steam platform and list the inner exception, and the view model shows the inner message.
 */
using NomNom.ViewModels;
using Xunit;

namespace NomNom.Tests;

[Collection(nameof(SettingsTests))]
public class CrashReportTests
{
    [Fact]
    public void The_crash_report_shows_the_save_folder_and_the_platform()
    {
        Settings.ApplyProvider();
        var save = new SampleSave("{}");
        Settings.PathSave = save.Folder;
        var folder = Path.GetFullPath("crash");
        // The folder is removed first, so Single() finds only the report that this view model
        // writes.
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);

        var viewModel = new CrashWindowViewModel(new InvalidOperationException("outer", new ArgumentException("inner")));

        var report = File.ReadAllText(Directory.GetFiles(folder).Single());
        Directory.Delete(folder, true);
        Assert.Equal("inner", viewModel.ExceptionMessage);
        Assert.Contains(save.Folder, report);
        Assert.Contains("<p>Steam</p>", report);
        Assert.Contains("InnerException (1)", report);
    }
}
