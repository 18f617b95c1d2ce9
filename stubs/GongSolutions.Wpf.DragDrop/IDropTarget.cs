// Stand-in for GongSolutions.Wpf.DragDrop's drop handler contract (the package is not served here).
namespace GongSolutions.Wpf.DragDrop;

/// <summary>Decides what a drop on a drop target means. Set as <see cref="DragDrop.DropHandlerProperty"/>.</summary>
public interface IDropTarget
{
    /// <summary>Called while something is dragged over the target; sets <see cref="IDropInfo.Effects"/>
    /// (None refuses the drop) and optionally <see cref="IDropInfo.DropTargetAdorner"/>.</summary>
    void DragOver(IDropInfo dropInfo);

    /// <summary>Called on a drop that <see cref="DragOver"/> accepted (its Effects were not None).</summary>
    void Drop(IDropInfo dropInfo);
}
