// Stand-in for Prism.Wpf's Prism.Mvvm.ViewModelLocator: AutoWireViewModel="True" sets the view's DataContext by naming convention.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Prism.DryIoc;

namespace Prism.Mvvm;

public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
        "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

    public static bool GetAutoWireViewModel(DependencyObject element) => (bool)element.GetValue(AutoWireViewModelProperty);

    public static void SetAutoWireViewModel(DependencyObject element, bool value) => element.SetValue(AutoWireViewModelProperty, value);

    // NomNom.Views.XView -> NomNom.ViewModels.XViewModel; NomNom.MainWindow -> NomNom.ViewModels.MainWindowViewModel.
    private static string GetViewModelTypeName(Type viewType)
    {
        var ns = viewType.Namespace;
        // Unlike Prism, which replaces every ".Views." in the full type name and leaves any other
        // namespace unchanged, this stub also maps a namespace that ends in Views, or has none, to
        // a ViewModels namespace, and replaces only the last ".Views.".
        ns = ns is null ? "ViewModels"
            : ns == "Views" ? "ViewModels"
            : ns.EndsWith(".Views", StringComparison.Ordinal) ? ns[..^"Views".Length] + "ViewModels"
            : ns.Contains(".Views.", StringComparison.Ordinal) ? ReplaceLast(ns, ".Views.", ".ViewModels.")
            : ns + ".ViewModels";
        var name = viewType.Name.EndsWith("View", StringComparison.Ordinal) ? viewType.Name + "Model" : viewType.Name + "ViewModel";
        return $"{ns}.{name}";
    }

    private static string ReplaceLast(string text, string oldValue, string newValue)
    {
        var index = text.LastIndexOf(oldValue, StringComparison.Ordinal);
        return text[..index] + newValue + text[(index + oldValue.Length)..];
    }

    // Runs while the XAML sets the property, so the DataContext is there right after InitializeComponent.
    private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not true || d is not FrameworkElement view || DesignerProperties.GetIsInDesignMode(d))
            return;

        var viewType = view.GetType();
        var viewModelType = viewType.Assembly.GetType(GetViewModelTypeName(viewType));
        if (viewModelType is null)
        {
            Trace.WriteLine($"ViewModelLocator: no view model {GetViewModelTypeName(viewType)} for {viewType.FullName}.");
            return;
        }

        view.DataContext = PrismApplication.CurrentContainer is { } container
            ? container.Resolve(viewModelType)
            : Activator.CreateInstance(viewModelType);
    }
}
