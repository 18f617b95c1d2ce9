// Test helper: the dialog service and the image types that the linked save editor view models name, so that their
// WPF-free code runs here. Choosing an image is not exercised.
using System.Windows.Media.Imaging;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult>? callback = null);
    }
}

namespace System.Windows
{
    public readonly record struct Int32Rect(int X, int Y, int Width, int Height);
}

namespace System.Windows.Media.Imaging
{
    public class CroppedBitmap : BitmapSource
    {
        public CroppedBitmap(BitmapSource source, Int32Rect sourceRect) { }
    }
}

namespace NomNom
{
    public static partial class Global
    {
        public static BitmapSource GetExternalImage(string file) => throw new NotSupportedException();
    }
}

namespace NomNom.Extensions
{
    public static class BitmapSourceShim
    {
        public static byte[] ToByteArray(this BitmapSource self) => [];
    }
}
