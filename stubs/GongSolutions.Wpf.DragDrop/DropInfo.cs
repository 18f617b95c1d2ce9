// Stand-in for GongSolutions.Wpf.DragDrop's drop information (the package is not served here).
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop;

/// <summary>What is dropped, where, and what the drop handler answers.</summary>
public interface IDropInfo
{
    /// <summary>The dragged item (the item of the pressed container in a drag source); for a drag from
    /// elsewhere (e.g. files from the shell) the raw <see cref="IDataObject"/>.</summary>
    object? Data { get; }

    /// <summary>The item under the cursor in the drop target, or null when the cursor is not over an item.</summary>
    object? TargetItem { get; }

    /// <summary>The element the drop target properties are set on (normally the ItemsControl).</summary>
    UIElement VisualTarget { get; }

    /// <summary>The item container under the cursor, or null.</summary>
    UIElement? VisualTargetItem { get; }

    /// <summary>Keyboard and mouse state of the drag event (on Drop the mouse button is already released).</summary>
    DragDropKeyStates KeyStates { get; }

    /// <summary>Adorner type to show on the drop target; must derive from <see cref="GongSolutions.Wpf.DragDrop.DropTargetAdorner"/>. Null shows none.</summary>
    Type? DropTargetAdorner { get; set; }

    /// <summary>The effect offered to the drag source; None refuses the drop.</summary>
    DragDropEffects Effects { get; set; }
}

/// <summary>The <see cref="IDropInfo"/> built for each DragOver and Drop event.</summary>
public class DropInfo : IDropInfo
{
    public DropInfo(object? data, object? targetItem, UIElement visualTarget, UIElement? visualTargetItem, DragDropKeyStates keyStates)
    {
        Data = data;
        TargetItem = targetItem;
        VisualTarget = visualTarget ?? throw new ArgumentNullException(nameof(visualTarget));
        VisualTargetItem = visualTargetItem;
        KeyStates = keyStates;
    }

    public object? Data { get; }

    public object? TargetItem { get; }

    public UIElement VisualTarget { get; }

    public UIElement? VisualTargetItem { get; }

    public DragDropKeyStates KeyStates { get; }

    public Type? DropTargetAdorner { get; set; }

    public DragDropEffects Effects { get; set; } = DragDropEffects.None;
}
