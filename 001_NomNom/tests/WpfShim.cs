// Test helper: the few WPF types and WPF-bound members that the linked models name, so that their WPF-free code runs
// here, where WPF does not. Images are absent (null) and drag and drop is not exercised.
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
}

namespace System.Windows.Media
{
    public abstract class ImageSource;
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : Media.ImageSource
    {
        public int PixelWidth => 0;

        public int PixelHeight => 0;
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
    }
}
