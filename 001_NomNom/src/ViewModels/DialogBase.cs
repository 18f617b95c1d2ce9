using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// The base of the dialogs' view models: the translated window title, and closing with a result.
/// </summary>
public abstract class DialogBase : BindableBase, IDialogAware
{
    protected abstract string I18N_WINDOW_TITLE { get; }

    public string Title
    {
        get;
        private set => SetProperty(ref field, value);
    } = string.Empty;

    public event Action<IDialogResult>? RequestClose;

    public virtual void SetInternationalizationProperties()
    {
        Title = StaticI18N.GetTranslation(I18N_WINDOW_TITLE);
    }

    public virtual bool CanCloseDialog() => true;

    public virtual void OnDialogClosed()
    {
    }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
    }

    protected void CloseDialog(ButtonResult result)
    {
        RequestClose?.Invoke(new DialogResult(result));
    }
}
