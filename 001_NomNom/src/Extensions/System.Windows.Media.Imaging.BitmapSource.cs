using System.IO;
using System.Windows.Media.Imaging;

namespace NomNom.Extensions;

public static class BitmapSourceExtensions
{
    /// <summary>
    /// The image encoded as PNG, as the previews of exported objects are stored.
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
