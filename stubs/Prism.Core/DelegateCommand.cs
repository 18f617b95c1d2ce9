// Stand-in for Prism.Core's Prism.Commands.DelegateCommand and DelegateCommand<T> (the package is not served here).
using System;
using System.Windows.Input;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    public event EventHandler? CanExecuteChanged;

    public void RaiseCanExecuteChanged()
    {
        // Raised on the calling thread, whereas Prism posts it to the context captured when the
        // command was made.
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    bool ICommand.CanExecute(object? parameter) => CanExecute(parameter);

    void ICommand.Execute(object? parameter) => Execute(parameter);

    protected abstract bool CanExecute(object? parameter);

    protected abstract void Execute(object? parameter);
}

public class DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : DelegateCommandBase
{
    public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
    {
    }

    public bool CanExecute() => canExecuteMethod();

    public void Execute() => executeMethod();

    protected override bool CanExecute(object? parameter) => CanExecute();

    protected override void Execute(object? parameter) => Execute();
}

public class DelegateCommand<T>(Action<T> executeMethod, Func<T, bool> canExecuteMethod) : DelegateCommandBase
{
    public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
    {
    }

    public bool CanExecute(T parameter) => canExecuteMethod(parameter);

    public void Execute(T parameter) => executeMethod(parameter);

    protected override bool CanExecute(object? parameter) => CanExecute(Convert(parameter));

    protected override void Execute(object? parameter) => Execute(Convert(parameter));

    // A command parameter from XAML arrives as a string; it is converted to T where T is not a string.
    private static T Convert(object? parameter)
    {
        // Prism only casts the parameter to T; this stub converts other values too, and enums by
        // name.
        if (parameter is null or T)
            return (T)parameter!;

        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)(type.IsEnum ? Enum.Parse(type, parameter.ToString()!) : System.Convert.ChangeType(parameter, type, System.Globalization.CultureInfo.InvariantCulture));
    }
}
