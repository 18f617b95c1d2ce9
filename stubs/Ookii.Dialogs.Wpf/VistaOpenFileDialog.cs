// Stand-in for Ookii.Dialogs.Wpf's open-file dialog (the package is not served here).
namespace Ookii.Dialogs.Wpf;

/// <summary>Lets the user pick one existing file; hands on to WPF's <see cref="Microsoft.Win32.OpenFileDialog"/>.</summary>
public class VistaOpenFileDialog
{
    /// <summary>Folder the dialog opens in; empty or null lets the system choose.</summary>
    public string InitialDirectory { get; set; } = string.Empty;

    /// <summary>Filter in the "Text files|*.txt|All files|*.*" form; empty shows every file.</summary>
    public string Filter { get; set; } = string.Empty;

    /// <summary>Full path of the chosen file after <see cref="ShowDialog"/> returned true (also the preset name).</summary>
    public string FileName { get; set; } = string.Empty;

    /// <summary>Shows the dialog modally over the active window; true when a file was chosen, false or null otherwise.</summary>
    public bool? ShowDialog()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            CheckFileExists = true,
            FileName = FileName ?? string.Empty,
            InitialDirectory = InitialDirectory ?? string.Empty,
        };
        if (!string.IsNullOrEmpty(Filter))
        {
            dialog.Filter = Filter;
        }
        bool? result = dialog.ShowDialog();
        if (result == true)
        {
            FileName = dialog.FileName;
        }
        return result;
    }
}
