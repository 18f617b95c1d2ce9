// Test helper: the few WPF types and WPF-bound members that the linked models and view models name, so that their
// WPF-free code runs here, where WPF does not. Images are absent (null), collection views do not sort; drag and drop
// is not exercised. DialogShim.cs holds the dialogs and message boxes.
using NomNom.Models;

namespace System.Windows
{
    [Flags]
    public enum DragDropEffects { None = 0, Copy = 1, Move = 2, Link = 4 }

    [Flags]
    public enum DragDropKeyStates { None = 0, LeftMouseButton = 1, RightMouseButton = 2, ShiftKey = 4, ControlKey = 8 }

    public class Window
    {
        public void Close() { }
    }

    public readonly record struct Int32Rect(int X, int Y, int Width, int Height);
}

namespace System.Windows.Controls
{
}

namespace System.ComponentModel
{
    public readonly record struct SortDescription(string PropertyName, ListSortDirection Direction);

    public interface ICollectionView : Collections.IEnumerable
    {
        Collections.ObjectModel.Collection<SortDescription> SortDescriptions { get; }

        void Refresh();
    }
}

namespace System.Windows.Data
{
    /// <summary>A view that lists its source as it is; sorting is not applied.</summary>
    public static class CollectionViewSource
    {
        public static ComponentModel.ICollectionView GetDefaultView(object source) => new View((Collections.IEnumerable)source);

        private sealed class View(Collections.IEnumerable source) : ComponentModel.ICollectionView
        {
            public Collections.ObjectModel.Collection<ComponentModel.SortDescription> SortDescriptions { get; } = [];

            public void Refresh() { }

            public Collections.IEnumerator GetEnumerator() => source.GetEnumerator();
        }
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource;
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : Media.ImageSource
    {
        public int PixelWidth { get; }

        public int PixelHeight { get; }
    }

    public class CroppedBitmap : BitmapSource
    {
        public CroppedBitmap(BitmapSource source, Int32Rect rect) { }
    }
}

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        object Data { get; }
        object TargetItem { get; }
        Type DropTargetAdorner { get; set; }
        System.Windows.DragDropEffects Effects { get; set; }
        System.Windows.DragDropKeyStates KeyStates { get; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }
}

namespace GongSolutions.Wpf.DragDrop.Utilities
{
}

namespace NomNom.Extensions
{
    public static class BitmapSourceExtension
    {
        public static byte[] ToByteArray(this System.Windows.Media.Imaging.BitmapSource self) => [];
    }
}

namespace NomNom.Controls
{
    public class DropTargetNomNomAdorner;
}

namespace NomNom
{
    public static partial class Global
    {
        public static System.Windows.Media.Imaging.BitmapSource? GetItemImage(string? icon) => null;

        public static System.Windows.Media.Imaging.BitmapSource GetResourceImage(string path) => null!;

        public static System.Windows.Media.Imaging.BitmapSource GetExternalImage(string file) => null!;
    }
}
