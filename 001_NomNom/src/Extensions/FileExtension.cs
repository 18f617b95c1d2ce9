/*
 * File read and write helpers. The read methods return an empty array or empty string for a
 * missing file instead of throwing; the write methods overwrite, except AppendBytes, which adds to
 * the end; WriteImage re-encodes image bytes as PNG.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace NomNom.Extensions;

public static class FileExtension
{
    public static byte[] ReadToByte(string path)
    {
        return ReadToByte(new FileInfo(path));
    }

    public static byte[] ReadToByte(FileInfo fileInfo)
    {
        if (fileInfo == null)
        {
            throw new ArgumentNullException(nameof(fileInfo));
        }

        if (fileInfo.Exists)
        {
            // FileShare.Read lets other readers keep the file open while it is read.
            using var reader = new BinaryReader(File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read));
            // The checked cast throws OverflowException for files longer than int.MaxValue bytes
            // instead of reading a wrong length.
            return reader.ReadBytes(checked((int)reader.BaseStream.Length));
        }
        else
        {
            return Array.Empty<byte>();
        }
    }

    public static string ReadToText(string path)
    {
        return ReadToText(new FileInfo(path));
    }

    public static string ReadToText(FileInfo fileInfo)
    {
        if (fileInfo == null)
        {
            throw new ArgumentNullException(nameof(fileInfo));
        }

        if (fileInfo.Exists)
        {
            return File.ReadAllText(fileInfo.FullName);
        }
        else
        {
            return string.Empty;
        }
    }

    public static void AppendBytes(string path, byte[] binary)
    {
        if (binary == null)
        {
            throw new ArgumentNullException(nameof(binary));
        }

        // FileMode.Append creates the file if it is missing and starts writing at its end.
        using var stream = new FileStream(path, FileMode.Append);
        stream.Write(binary, 0, binary.Length);
    }

    public static void WriteByte(FileInfo fileInfo, byte[] binary)
    {
        if (fileInfo == null)
        {
            throw new ArgumentNullException(nameof(fileInfo));
        }

        WriteByte(fileInfo.FullName, binary);
    }

    public static void WriteByte(string path, byte[] binary)
    {
        File.WriteAllBytes(path, binary);
    }

    public static void WriteImage(string path, byte[] binary)
    {
        // "In GDI+, a Bitmap object is tied to its source stream for the lifetime of the Bitmap."
        // https://docs.microsoft.com/en-us/dotnet/api/system.drawing.image.fromstream
        using var memoryStream = new MemoryStream(binary);
        // Declared after the stream, the bitmap is disposed first, so the stream stays open for
        // the bitmap's whole life.
        using var bitmap = new Bitmap(memoryStream);
        // The output is always PNG, whatever the path's extension or the input's format.
        bitmap.Save(path, ImageFormat.Png);
    }

    public static void WriteText(string path, string content)
    {
        File.WriteAllText(path, content);
    }
}
