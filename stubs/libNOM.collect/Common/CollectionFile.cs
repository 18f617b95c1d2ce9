// Stand-in for libNOM.collect's file handling (the library is not served here).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using libNOM.collect.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace libNOM.collect.Common;

/// <summary>
/// Reads and writes the document of an exported file:
/// <c>{"Kind": "Starship", "Type": "...", "JsonPath": "...", "Data": {...}, "Preview": "base64"}</c>
/// ("Type" only for weapons and places, "Preview" only when set). Json writes it as indented
/// UTF-8 text, Compressed as gzip of the unindented text; reading tells them apart by the gzip
/// signature.
/// </summary>
internal static class CollectionFile
{
    private static readonly UTF8Encoding UTF8_NO_BOM = new(false);

    internal static void Write(string path, JObject document, FormatEnum format)
    {
        switch (format)
        {
            case FormatEnum.Json:
                File.WriteAllText(path, document.ToString(Formatting.Indented), UTF8_NO_BOM);
                break;
            case FormatEnum.Compressed:
                {
                    using var stream = File.Create(path);
                    using var gzip = new GZipStream(stream, CompressionLevel.Optimal);
                    var bytes = UTF8_NO_BOM.GetBytes(document.ToString(Formatting.None));
                    gzip.Write(bytes, 0, bytes.Length);
                    break;
                }
            default:
                throw new ArgumentOutOfRangeException(nameof(format), format, "Unknown export format.");
        }
    }

    /// <exception cref="InvalidDataException">The file holds no JSON object.</exception>
    internal static JObject Read(string path)
    {
        var bytes = File.ReadAllBytes(path);
        Stream stream = new MemoryStream(bytes);
        if (bytes.Length >= 2 && bytes[0] == 0x1F && bytes[1] == 0x8B)
            stream = new GZipStream(stream, CompressionMode.Decompress);

        try
        {
            using var reader = new JsonTextReader(new StreamReader(stream, UTF8_NO_BOM, true))
            {
                // Save strings that look like dates must come back unchanged.
                DateParseHandling = DateParseHandling.None,
            };
            return JObject.Load(reader);
        }
        catch (Exception ex) when (ex is JsonException or InvalidDataException)
        {
            throw new InvalidDataException($"'{path}' is not a collection file: {ex.Message}", ex);
        }
    }

    /// <summary>
    /// A path in <paramref name="folder"/> that does not exist yet: "&lt;name&gt; &lt;timestamp&gt;&lt;extension&gt;",
    /// with " (2)", " (3)", ... added if needed.
    /// </summary>
    internal static string NewPath(string folder, string name, string extension)
    {
        var invalid = Path.GetInvalidFileNameChars();
        var clean = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim().TrimEnd('.');
        if (clean.Length > 64) clean = clean[..64].TrimEnd();
        if (clean.Length == 0) clean = "Item";

        var stem = $"{clean} {DateTime.Now:yyyyMMdd-HHmmss}";
        var path = Path.Combine(folder, stem + extension);
        for (var i = 2; File.Exists(path); i++)
            path = Path.Combine(folder, $"{stem} ({i}){extension}");
        return path;
    }
}
