// Stand-in for Prism.DryIoc's PrismApplication: builds the container, then creates and shows the shell.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.DryIoc;

/// <summary>
/// Registers the built-in services and RegisterTypes, builds the container, then shows the shell
/// directly; unlike Prism, there are no InitializeShell or OnInitialized steps to override.
/// </summary>
public abstract class PrismApplication : Application
{
    private readonly ServiceContainer _container = new();

    protected IContainerProvider Container => _container;

    // The built container of the running application, or null (no PrismApplication, or before OnStartup).
    internal static ServiceContainer? CurrentContainer => Current is PrismApplication { _container: { IsBuilt: true } container } ? container : null;

    protected abstract Window CreateShell();

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        _container.RegisterInstance<IContainerProvider>(_container);
        _container.RegisterInstance<IEventAggregator>(new EventAggregator());
        _container.RegisterSingleton<IDialogService>(() => new DialogService(_container));
        _container.RegisterSingleton<IRegionManager>(() => new RegionManager(_container));
        RegisterTypes(_container);
        _container.Build();

        var shell = CreateShell();
        if (shell is null)
            return;

        MainWindow = shell;
        shell.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        base.OnExit(e);
        _container.Dispose();
    }
}
