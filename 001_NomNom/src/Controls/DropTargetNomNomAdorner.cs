/*
 * Draws a drag-and-drop highlight as a plain outline: the current target item's bounds, moved into
 * the adorned element's coordinates and stroked with the adorner's pen, with no fill.
 */
using GongSolutions.Wpf.DragDrop;
using System.Windows;
using System.Windows.Media;

namespace NomNom.Controls;

public class DropTargetNomNomAdorner : DropTargetAdorner
{
    public DropTargetNomNomAdorner(UIElement adornedElement, DropInfo dropInfo) : base(adornedElement, dropInfo)
    {
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        if (drawingContext is object)
        {
            UIElement item = this.DropInfo.VisualTargetItem;

            // While the pointer is over no item, no rectangle is drawn.
            if (item is object)
            {
                var rectangle = new Rect(item.TranslatePoint(new Point(), this.AdornedElement), VisualTreeHelper.GetDescendantBounds(item).Size);

                drawingContext.DrawRectangle(null, this.Pen, rectangle);
            }
        }
    }
}
