// Stand-in for GongSolutions.Wpf.DragDrop's drop target adorner base (the package is not served here).
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop;

/// <summary>Base of the adorners named by <see cref="IDropInfo.DropTargetAdorner"/>. Derived classes need a
/// public (UIElement, DropInfo) constructor, since the adorner is created by reflection, and draw in OnRender.</summary>
public abstract class DropTargetAdorner : Adorner
{
    protected DropTargetAdorner(UIElement adornedElement, DropInfo dropInfo) : base(adornedElement)
    {
        DropInfo = dropInfo;
        // The adorner must not catch the drag events meant for the drop target beneath it.
        IsHitTestVisible = false;
    }

    /// <summary>The latest drop information; replaced on each DragOver while the adorner is shown.</summary>
    public DropInfo DropInfo { get; internal set; }

    /// <summary>Pen for the outline a derived adorner draws: 2 px in the system highlight colour.</summary>
    public Pen Pen { get; set; } = CreateDefaultPen();

    private static Pen CreateDefaultPen()
    {
        var pen = new Pen(SystemColors.HighlightBrush, 2);
        pen.Freeze();
        return pen;
    }
}
