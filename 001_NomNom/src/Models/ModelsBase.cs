using System.Runtime.CompilerServices;
using Prism.Mvvm;
using Serilog;

namespace NomNom.Models;

/// <summary>
/// The base of every model: it translates itself again on each culture switch, and reports every edit of the loaded save
/// or account.
/// </summary>
public abstract class ModelsBase : BindableBase
{
    protected ModelsBase()
    {
        // Held weakly, so that the program-wide event keeps no model alive.
        var self = new WeakReference<ModelsBase>(this);

        void OnCultureSwitch()
        {
            if (self.TryGetTarget(out var model))
                model.SetInternationalizationProperties();
            else
                StaticI18N.OnCultureSwitch -= OnCultureSwitch;
        }

        StaticI18N.OnCultureSwitch += OnCultureSwitch;
    }

    public virtual void SetInternationalizationProperties()
    {
    }

    /// <summary>
    /// Marks the loaded save as changed and, with autosave on, writes it at once.
    /// </summary>
    public static void OnSetSaveProperty(object? value, [CallerMemberName] string? name = null)
    {
        OnSetProperty(Global.SaveContainer, "save", value, name);
    }

    /// <summary>
    /// Marks the loaded account data as changed and, with autosave on, writes it at once.
    /// </summary>
    protected static void OnSetAccountProperty(object? value, [CallerMemberName] string? name = null)
    {
        OnSetProperty(Global.AccountContainer, "account", value, name);
    }

    private static void OnSetProperty(libNOM.io.Interfaces.IContainer? container, string kind, object? value, string? name)
    {
        if (container is null)
            return;

        Log.Information($"Set {name} of the {kind} to {value ?? "null"}.");

        container.IsSynced = false;

        // The loaded save goes through its wrapper: the manager shows it unsynced, and it is
        // written to the platform it came from.
        ContainerWrapper? save = container == Global.SaveContainerWrapper?.Data ? Global.SaveContainerWrapper : null;
        save?.Unsynchronize();

        if (Settings.ModeAutosave)
        {
            if (save is not null)
                save.Write();
            else
                Global.Platform?.Write(container);
        }
    }
}
