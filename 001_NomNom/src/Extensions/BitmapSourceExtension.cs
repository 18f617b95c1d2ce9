using System.Windows.Media.Imaging;

namespace NomNom.Extensions;

public static class BitmapSourceExtension
{
    /// <summary>
    /// The image encoded as PNG, the bytes an exported object keeps as its preview.
    /// </summary>
    public static byte[] ToByteArray(this BitmapSource self)
    {
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(self));

        using var stream = new MemoryStream();
        encoder.Save(stream);
        return stream.ToArray();
    }
}
