// Stand-in for Prism's container abstraction (Prism.Ioc), backed by Microsoft.Extensions.DependencyInjection in place of DryIoc.
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Prism.Services.Dialogs;

namespace Prism.Ioc;

public interface IContainerRegistry
{
    // A new TTo for each resolve of TFrom.
    IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

    IContainerRegistry RegisterSingleton<T>();

    IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

    // The last registration of a type wins, so this replaces a service the application registered before.
    IContainerRegistry RegisterInstance<T>(T instance);
}

public interface IContainerProvider
{
    T Resolve<T>();

    // A registered type is resolved as registered; an unregistered concrete class is created with its
    // constructor parameters resolved from the container.
    object Resolve(Type type);
}

public static class ContainerRegistryExtensions
{
    // The dialog is opened with IDialogService.ShowDialog(typeof(TView).Name, ...).
    public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry)
        where TView : FrameworkElement
        where TViewModel : IDialogAware
        => registry.RegisterInstance(new DialogRegistration(typeof(TView).Name, typeof(TView), typeof(TViewModel)));

    // The view is navigated to with IRegionManager.RequestNavigate(region, typeof(TView).Name).
    public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry)
        => registry.RegisterInstance(new NavigationRegistration(typeof(TView).Name, typeof(TView)));
}

internal sealed record DialogRegistration(string Name, Type ViewType, Type ViewModelType);

internal sealed record NavigationRegistration(string Name, Type ViewType);

// Collects registrations until Build, then resolves from the built service provider.
internal sealed class ServiceContainer : IContainerRegistry, IContainerProvider, IDisposable
{
    private readonly ServiceCollection _services = [];
    private ServiceProvider? _provider;

    public bool IsBuilt => _provider is not null;

    private ServiceCollection Services => _provider is null
        ? _services
        : throw new InvalidOperationException("The container is already built: register types in RegisterTypes.");

    public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
    {
        Services.AddTransient(typeof(TFrom), typeof(TTo));
        return this;
    }

    public IContainerRegistry RegisterSingleton<T>()
    {
        Services.AddSingleton(typeof(T));
        return this;
    }

    public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
    {
        Services.AddSingleton(typeof(TFrom), typeof(TTo));
        return this;
    }

    public IContainerRegistry RegisterInstance<T>(T instance)
    {
        Services.AddSingleton(typeof(T), instance ?? throw new ArgumentNullException(nameof(instance)));
        return this;
    }

    public void RegisterSingleton<T>(Func<T> factory) where T : class
    {
        Services.AddSingleton(typeof(T), _ => factory());
    }

    public void Build()
    {
        _provider = _services.BuildServiceProvider();
    }

    public T Resolve<T>() => (T)Resolve(typeof(T));

    public object Resolve(Type type)
    {
        var provider = _provider ?? throw new InvalidOperationException("The container is built in PrismApplication.OnStartup; nothing can be resolved before.");
        if (provider.GetService(type) is { } service)
            return service;
        if (type.IsAbstract || type.IsInterface)
            throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");

        return ActivatorUtilities.CreateInstance(provider, type);
    }

    public IEnumerable<T> ResolveAll<T>() => (IEnumerable<T>)Resolve(typeof(IEnumerable<T>));

    public void Dispose() => _provider?.Dispose();
}
