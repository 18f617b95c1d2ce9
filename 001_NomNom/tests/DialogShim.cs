// Test helper: the dialog, message box, timer and file dialog types that the linked dialog view models name, so that their
// WPF-free code runs here. Nothing is shown: the message box keeps its last text and answers OK, the file dialog "chooses" ChosenFile.
using System.Globalization;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Only the results the linked view models compare against are present.
    /// </summary>
    public enum ButtonResult { None, OK, Cancel }

    public interface IDialogParameters
    {
        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    public class DialogParameters(string query) : IDialogParameters
    {
        /// <summary>
        /// Parses "a=1&amp;b=x" into a → "1" and b → "x". A part without '=' throws at p[1], and a
        /// repeated key throws in ToDictionary.
        /// </summary>
        private readonly Dictionary<string, string> _values = query.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        /// <summary>
        /// Conversion uses the invariant culture, so "1.5" read as double gives 1.5 on any machine.
        /// A missing key gives default(T), such as 0 or null.
        /// </summary>
        public T GetValue<T>(string key) => _values.TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : default!;
    }

    public interface IDialogResult;

    public class DialogResult(ButtonResult result) : IDialogResult
    {
        public ButtonResult Result { get; } = result;
    }

    public interface IDialogAware;

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult>? callback = null);
    }
}

namespace System.Windows
{
    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxImage { Error, Warning }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        /// <summary>
        /// Static, so it keeps the text of the last Show call, even from an earlier test, until it
        /// is set again.
        /// </summary>
        public static string? LastText { get; set; }

        /// <summary>The button the user "presses".</summary>
        public static MessageBoxResult Result { get; set; } = MessageBoxResult.OK;

        /// <summary>
        /// Caption, buttons and image are ignored. Only the text is kept, and the preset Result is
        /// returned.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            LastText = text;
            return Result;
        }
    }

    public class Application
    {
        /// <summary>
        /// One shared instance, whose Dispatcher is only handed on to timers.
        /// </summary>
        public static Application Current { get; } = new();

        public Threading.Dispatcher Dispatcher { get; } = new();
    }
}

namespace System.Windows.Threading
{
    public enum DispatcherPriority { Normal }

    public class Dispatcher;

    public class DispatcherTimer
    {
        /// <summary>
        /// Every argument is dropped and the callback is never invoked, so timer-driven code does
        /// not run here.
        /// </summary>
        public DispatcherTimer(TimeSpan interval, DispatcherPriority priority, EventHandler callback, Dispatcher dispatcher) { }

        public void Start() { }

        public void Stop() { }
    }
}

namespace Ookii.Dialogs.Wpf
{
    public class VistaOpenFileDialog
    {
        public static string? ChosenFile { get; set; }

        public string InitialDirectory { get; set; } = string.Empty;

        public string Filter { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        public bool? ShowDialog()
        {
            // A null ChosenFile acts as a cancelled dialog: FileName becomes empty and the result
            // is false.
            FileName = ChosenFile ?? string.Empty;
            return ChosenFile is not null;
        }
    }
}
