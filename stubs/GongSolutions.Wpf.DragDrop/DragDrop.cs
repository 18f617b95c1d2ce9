// Stand-in for GongSolutions.Wpf.DragDrop's attached drag-and-drop properties (the package is not served here).
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop;

/// <summary>
/// Attached properties that turn an ItemsControl (or any element holding one) into a drag source and/or drop
/// target, built on WPF's own drag and drop. Items are found through their containers: see
/// <see cref="ItemsControlExtensions.GetItemContainer"/>.
/// </summary>
public static class DragDrop
{
    /// <summary>Data format under which a dragged item travels in the <see cref="DataObject"/>.</summary>
    public const string DataFormat = "GongSolutions.Wpf.DragDrop.Item";

    /// <summary>Pressing an item and moving beyond the system drag distance drags that item.</summary>
    public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
        "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

    /// <summary>Drags over the element are offered to <see cref="DropHandlerProperty"/>; also sets AllowDrop.</summary>
    public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
        "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

    /// <summary>The handler of drops; when unset, the element's DataContext is used if it is an <see cref="IDropTarget"/>.</summary>
    public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
        "DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

    public static bool GetIsDragSource(UIElement element) => (bool)element.GetValue(IsDragSourceProperty);

    public static void SetIsDragSource(UIElement element, bool value) => element.SetValue(IsDragSourceProperty, value);

    public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);

    public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);

    public static IDropTarget? GetDropHandler(UIElement element) => (IDropTarget?)element.GetValue(DropHandlerProperty);

    public static void SetDropHandler(UIElement element, IDropTarget? value) => element.SetValue(DropHandlerProperty, value);

    // There is one mouse, so one pending press and one shown adorner at a time.
    private static UIElement? s_pressSource;
    private static Point s_pressPoint;
    private static object? s_pressItem;
    private static int s_pressTimestamp;
    private static DropTargetAdorner? s_adorner;

    private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element) return;
        element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        element.PreviewMouseMove -= OnPreviewMouseMove;
        element.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
        if ((bool)e.NewValue)
        {
            element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            element.PreviewMouseMove += OnPreviewMouseMove;
            element.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
        }
    }

    private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element) return;
        element.DragEnter -= OnDragOver;
        element.DragOver -= OnDragOver;
        element.DragLeave -= OnDragLeave;
        element.Drop -= OnDrop;
        if ((bool)e.NewValue)
        {
            element.AllowDrop = true;
            element.DragEnter += OnDragOver;
            element.DragOver += OnDragOver;
            element.DragLeave += OnDragLeave;
            element.Drop += OnDrop;
        }
    }

    private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Tunnelling reaches outer sources first, so a nested drag source overrides its parent here.
        var source = (UIElement)sender;
        if (source.GetItemContainer(e.OriginalSource as DependencyObject, out object? item) is not null && item is not null)
        {
            s_pressSource = source;
            s_pressPoint = e.GetPosition(source);
            s_pressItem = item;
            s_pressTimestamp = e.Timestamp;
        }
        else if (s_pressTimestamp != e.Timestamp)
        {
            s_pressSource = null; // a press beside the items; a press kept by an outer source is the same event
        }
    }

    private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => s_pressSource = null;

    private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        var source = (UIElement)sender;
        if (s_pressSource != source || s_pressItem is null) return;
        if (e.LeftButton != MouseButtonState.Pressed)
        {
            s_pressSource = null;
            return;
        }
        Vector moved = e.GetPosition(source) - s_pressPoint;
        if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }
        object item = s_pressItem;
        s_pressSource = null;
        s_pressItem = null;
        try
        {
            System.Windows.DragDrop.DoDragDrop(source, new DataObject(DataFormat, item),
                DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }
        finally
        {
            RemoveAdorner(); // e.g. a drag cancelled with Esc over a target
        }
    }

    private static void OnDragOver(object sender, DragEventArgs e)
    {
        var target = (UIElement)sender;
        DropInfo dropInfo = CreateDropInfo(target, e);
        GetHandler(target)?.DragOver(dropInfo);
        e.Effects = dropInfo.Effects;
        ShowAdorner(target, dropInfo);
        e.Handled = true;
    }

    private static void OnDragLeave(object sender, DragEventArgs e)
    {
        // Also raised when moving between children; the DragEnter/DragOver that follows shows the adorner again.
        if (s_adorner?.AdornedElement == sender) RemoveAdorner();
    }

    private static void OnDrop(object sender, DragEventArgs e)
    {
        var target = (UIElement)sender;
        RemoveAdorner();
        DropInfo dropInfo = CreateDropInfo(target, e);
        IDropTarget? handler = GetHandler(target);
        if (handler is not null)
        {
            // The handler is asked again, so a drop it refuses (Effects None) never reaches Drop.
            handler.DragOver(dropInfo);
            if (dropInfo.Effects != DragDropEffects.None) handler.Drop(dropInfo);
        }
        e.Effects = dropInfo.Effects;
        e.Handled = true;
    }

    private static IDropTarget? GetHandler(UIElement target)
    {
        return GetDropHandler(target) ?? (target as FrameworkElement)?.DataContext as IDropTarget;
    }

    private static DropInfo CreateDropInfo(UIElement target, DragEventArgs e)
    {
        object? data = e.Data.GetDataPresent(DataFormat) ? e.Data.GetData(DataFormat) : e.Data;
        UIElement? container = target.GetItemContainer(e.OriginalSource as DependencyObject, out object? item);
        return new DropInfo(data, item, target, container, e.KeyStates);
    }

    private static void ShowAdorner(UIElement target, DropInfo dropInfo)
    {
        Type? type = dropInfo.DropTargetAdorner;
        if (s_adorner is not null && (s_adorner.AdornedElement != target || s_adorner.GetType() != type))
        {
            RemoveAdorner();
        }
        if (type is null) return;
        if (s_adorner is not null)
        {
            s_adorner.DropInfo = dropInfo;
            s_adorner.InvalidateVisual();
            return;
        }
        if (!typeof(DropTargetAdorner).IsAssignableFrom(type))
        {
            throw new InvalidOperationException($"{type} does not derive from {typeof(DropTargetAdorner)}.");
        }
        if (AdornerLayer.GetAdornerLayer(target) is not { } layer) return;
        s_adorner = (DropTargetAdorner)Activator.CreateInstance(type, target, dropInfo)!;
        layer.Add(s_adorner);
    }

    private static void RemoveAdorner()
    {
        if (s_adorner is null) return;
        AdornerLayer.GetAdornerLayer(s_adorner.AdornedElement)?.Remove(s_adorner);
        s_adorner = null;
    }
}
