// Stand-in for Prism.Wpf's regions (Prism.Regions): named ContentControls filled with registered views or by navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Prism.DryIoc;
using Prism.Ioc;

namespace Prism.Regions;

public interface IRegionManager
{
    IRegionCollection Regions { get; }

    // The view is created through the container and shown in the region's ContentControl when the
    // region exists and is empty, or when it appears later.
    IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

    // Shows the view registered with RegisterForNavigation under viewName; waits for the region if it does not exist yet.
    void RequestNavigate(string regionName, string viewName);
}

public interface IRegionCollection
{
    IRegion this[string regionName] { get; }

    bool ContainsRegionWithName(string regionName);

    bool Remove(string regionName);
}

public interface IRegion
{
    string Name { get; }

    // The view shown in the region, or null.
    object? ActiveView { get; }
}

public static class RegionManagerExtensions
{
    public static IRegionManager RegisterViewWithRegion<TView>(this IRegionManager regionManager, string regionName)
        => regionManager.RegisterViewWithRegion(regionName, typeof(TView));
}

// With KeepAlive = false on a view or its view model, the view is discarded when navigated away from.
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class RegionMemberLifetimeAttribute : Attribute
{
    public bool KeepAlive { get; set; } = true;
}

public sealed class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionAttachedPropertyChanged));

    public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
        "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, OnRegionAttachedPropertyChanged));

    // The region a control is currently registered as.
    private static readonly DependencyProperty RegisteredRegionProperty = DependencyProperty.RegisterAttached(
        "RegisteredRegion", typeof(Region), typeof(RegionManager), new PropertyMetadata(null));

    private readonly ServiceContainer _container;
    private readonly RegionCollection _regions = new();
    private readonly Dictionary<string, List<Type>> _registeredViews = [];
    private readonly Dictionary<string, string> _pendingNavigation = [];
    private Dictionary<string, Type>? _navigationViews;

    internal RegionManager(ServiceContainer container)
    {
        _container = container;
    }

    public IRegionCollection Regions => _regions;

    public static string? GetRegionName(DependencyObject element) => (string?)element.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject element, string? value) => element.SetValue(RegionNameProperty, value);

    public static IRegionManager? GetRegionManager(DependencyObject element) => (IRegionManager?)element.GetValue(RegionManagerProperty);

    public static void SetRegionManager(DependencyObject element, IRegionManager? value) => element.SetValue(RegionManagerProperty, value);

    public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
    {
        if (!_registeredViews.TryGetValue(regionName, out var types))
            _registeredViews[regionName] = types = [];
        if (!types.Contains(viewType))
            types.Add(viewType);

        if (_regions.Find(regionName) is { Host.Content: null } region)
            Show(region, viewType);
        return this;
    }

    public void RequestNavigate(string regionName, string viewName)
    {
        _navigationViews ??= _container.ResolveAll<NavigationRegistration>()
            .GroupBy(r => r.Name).ToDictionary(g => g.Key, g => g.Last().ViewType);
        var viewType = _navigationViews.GetValueOrDefault(viewName)
            ?? throw new InvalidOperationException($"No view is registered for navigation under '{viewName}'.");

        if (_regions.Find(regionName) is { } region)
            Navigate(region, viewType);
        else
            _pendingNavigation[regionName] = viewName;
    }

    private void Navigate(Region region, Type viewType)
    {
        // The view already shown stays, as it is.
        var current = region.Host.Content;
        if (current?.GetType() == viewType)
            return;
        if (current is not null && !IsKeptAlive(current))
            region.Views.Remove(current.GetType());

        Show(region, viewType);
    }

    // Reuses the instance the region made before, else creates the view through the container.
    private void Show(Region region, Type viewType)
    {
        if (!region.Views.TryGetValue(viewType, out var view))
            region.Views[viewType] = view = _container.Resolve(viewType);
        region.Host.Content = view;
    }

    // Looks at the view and at a DataContext set on the view itself (not one inherited from the region's host).
    private static bool IsKeptAlive(object view)
        => IsKeptAlive(view.GetType())
           && (view is not FrameworkElement { DataContext: { } viewModel } element
               || DependencyPropertyHelper.GetValueSource(element, FrameworkElement.DataContextProperty).BaseValueSource != BaseValueSource.Local
               || IsKeptAlive(viewModel.GetType()));

    private static bool IsKeptAlive(Type type) => type.GetCustomAttribute<RegionMemberLifetimeAttribute>()?.KeepAlive ?? true;

    // A control registered under a name already in use replaces the region of that name.
    private void Attach(Region region)
    {
        _regions.Set(region);
        if (_pendingNavigation.Remove(region.Name, out var viewName))
            RequestNavigate(region.Name, viewName);
        else if (region.Host.Content is null && _registeredViews.TryGetValue(region.Name, out var types))
            Show(region, types[0]);
    }

    // Either attached property may be set first: the control is (re)registered once it has a name and a manager.
    private static void OnRegionAttachedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var name = GetRegionName(d);
        var manager = GetRegionManager(d) ?? PrismApplication.CurrentContainer?.Resolve<IRegionManager>();
        var registered = (Region?)d.GetValue(RegisteredRegionProperty);
        if (registered is not null && registered.Name == name && registered.Manager == manager && registered.Manager._regions.Find(registered.Name) == registered)
            return;

        registered?.Manager._regions.RemoveIfHost(registered);
        d.ClearValue(RegisteredRegionProperty);
        if (string.IsNullOrEmpty(name) || manager is null)
            return;

        if (d is not ContentControl host)
            throw new NotSupportedException($"A region must be a ContentControl; '{name}' is set on a {d.GetType().Name}.");
        if (manager is not RegionManager regionManager)
            throw new NotSupportedException($"A region needs this stand-in's RegionManager, not {manager.GetType().Name}.");

        var region = new Region(name, host, regionManager);
        d.SetValue(RegisteredRegionProperty, region);
        regionManager.Attach(region);
    }

    private sealed class Region(string name, ContentControl host, RegionManager manager) : IRegion
    {
        public string Name { get; } = name;

        public ContentControl Host { get; } = host;

        public RegionManager Manager { get; } = manager;

        // The views this region created, by type, for reuse when navigating back.
        public Dictionary<Type, object> Views { get; } = [];

        public object? ActiveView => Host.Content;
    }

    private sealed class RegionCollection : IRegionCollection
    {
        private readonly Dictionary<string, Region> _regions = [];

        public IRegion this[string regionName] => _regions.TryGetValue(regionName, out var region)
            ? region
            : throw new KeyNotFoundException($"There is no region named '{regionName}'.");

        public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

        public bool Remove(string regionName) => _regions.Remove(regionName);

        public Region? Find(string regionName) => _regions.GetValueOrDefault(regionName);

        public void Set(Region region) => _regions[region.Name] = region;

        // Only when the name still belongs to that control: a newer control may have taken it over.
        public void RemoveIfHost(Region region)
        {
            if (Find(region.Name) == region)
                _regions.Remove(region.Name);
        }
    }
}
