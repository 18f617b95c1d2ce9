// Stand-in for Prism.Wpf's dialog service (Prism.Services.Dialogs): modal windows around views registered with RegisterDialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;

namespace Prism.Services.Dialogs;

public enum ButtonResult
{
    Abort,
    Cancel,
    Ignore,
    No,
    None,
    OK,
    Retry,
    Yes,
}

public interface IDialogParameters
{
    void Add(string key, object value);

    bool ContainsKey(string key);

    // The first value under key converted to T, or default(T) when absent.
    T GetValue<T>(string key);
}

public class DialogParameters : IDialogParameters
{
    private readonly List<KeyValuePair<string, object>> _entries = [];

    public DialogParameters()
    {
    }

    // Parses "a=b&c=d" (a leading '?' is ignored); values are URL-decoded and kept as strings.
    public DialogParameters(string? query)
    {
        foreach (var pair in (query ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var equals = pair.IndexOf('=');
            var key = equals < 0 ? pair : pair[..equals];
            var value = equals < 0 ? string.Empty : pair[(equals + 1)..];
            Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
        }
    }

    public void Add(string key, object value) => _entries.Add(new(key, value));

    public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

    public T GetValue<T>(string key)
    {
        foreach (var (entryKey, value) in _entries)
        {
            if (entryKey == key)
                return Convert<T>(value);
        }

        return default!;
    }

    // Strings (as parsed from a query) become enums by name, ignoring case, or numbers and bools, invariantly.
    private static T Convert<T>(object? value)
    {
        if (value is null)
            return default!;
        if (value is T same)
            return same;

        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)(type.IsEnum
            ? value is string name ? Enum.Parse(type, name, ignoreCase: true) : Enum.ToObject(type, value)
            : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
    }
}

public interface IDialogResult
{
    ButtonResult Result { get; }

    IDialogParameters Parameters { get; }
}

public class DialogResult(ButtonResult result, IDialogParameters parameters) : IDialogResult
{
    public DialogResult(ButtonResult result) : this(result, new DialogParameters())
    {
    }

    public ButtonResult Result { get; } = result;

    public IDialogParameters Parameters { get; } = parameters;
}

// Implemented by a dialog's view model.
public interface IDialogAware
{
    string Title { get; }

    // Raised by the view model to close its dialog with a result.
    event Action<IDialogResult>? RequestClose;

    // Asked when the user closes the window; false keeps it open.
    bool CanCloseDialog();

    void OnDialogClosed();

    void OnDialogOpened(IDialogParameters parameters);
}

public interface IDialogService
{
    // Modal: returns after the dialog has closed and callback has run.
    void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult>? callback);
}

public static class DialogServiceExtensions
{
    public static void ShowDialog(this IDialogService dialogService, string name, IDialogParameters parameters)
        => dialogService.ShowDialog(name, parameters, null);
}

internal sealed class DialogService(ServiceContainer container) : IDialogService
{
    public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult>? callback)
    {
        var registration = container.ResolveAll<DialogRegistration>().LastOrDefault(r => r.Name == name)
            ?? throw new InvalidOperationException($"No dialog is registered under '{name}'.");

        var view = (FrameworkElement)container.Resolve(registration.ViewType);
        // A view model the view already auto-wired is kept rather than made twice.
        var viewModel = registration.ViewModelType.IsInstanceOfType(view.DataContext)
            ? (IDialogAware)view.DataContext
            : (IDialogAware)container.Resolve(registration.ViewModelType);
        view.DataContext = viewModel;

        var owner = Application.Current?.MainWindow is { IsVisible: true } mainWindow ? mainWindow : null;
        var window = new Window
        {
            Content = view,
            DataContext = viewModel,
            Owner = owner,
            ShowInTaskbar = owner is null,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = owner is null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
        };
        window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));

        IDialogResult? result = null;
        bool shown = false, closed = false;

        void OnRequestClose(IDialogResult requested)
        {
            if (result is not null)
                return;

            result = requested;
            if (shown)
                window.Close();
        }

        void OnClosing(object? sender, CancelEventArgs e)
        {
            if (result is null && !viewModel.CanCloseDialog())
                e.Cancel = true;
        }

        void OnClosed()
        {
            if (closed)
                return;

            closed = true;
            viewModel.RequestClose -= OnRequestClose;
            window.Closing -= OnClosing;
            viewModel.OnDialogClosed();
            window.Content = null;
            callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
        }

        viewModel.RequestClose += OnRequestClose;
        window.Closing += OnClosing;
        window.Closed += (_, _) => OnClosed();

        viewModel.OnDialogOpened(parameters);
        if (result is not null)
        {
            // Closed while opening: the window is never shown.
            OnClosed();
            return;
        }

        shown = true;
        window.ShowDialog();
    }
}
