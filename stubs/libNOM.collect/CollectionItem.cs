// Stand-in for libNOM.collect's CollectionItem (the library is not served here).
using System;
using System.IO;
using libNOM.collect.Common;
using libNOM.collect.Enums;
using libNOM.collect.Interfaces;
using Newtonsoft.Json.Linq;

namespace libNOM.collect;

/// <summary>
/// One object of a save section. An item is either bound to a save (made by GetOrAdd: its data
/// is read from the save when needed, at its index) or read from a file (made by AddOrUpdate or
/// by the collection's folder scan: its data is the file's copy). Each subclass knows where its
/// object lives below PlayerStateData of the save's context.
/// </summary>
public abstract class CollectionItem
{
    private JObject? _data;
    private string _fileJsonPath = string.Empty;

    private protected CollectionItem() { }

    /// <summary>The file this item was read from; null for an item bound to a save.</summary>
    public FileInfo? Location { get; private set; }

    /// <summary>Encoded image bytes (e.g. PNG) exported with the object.</summary>
    public byte[]? Preview { get; set; }

    /// <summary>
    /// Full JSON path of the object in the save: for an item bound to a save where it is now
    /// (e.g. "BaseContext.PlayerStateData.ShipOwnership[3]"), for a file item where it was
    /// exported from.
    /// </summary>
    public string JsonPath => _data is null ? FullPath(Context) : _fileJsonPath;

    internal int Index { get; set; } = -1;

    internal string? Context { get; set; }

    internal IItemOwner? Owner { get; set; }

    /// <summary>Kind name written into files and checked when reading them.</summary>
    internal abstract string Kind { get; }

    /// <summary>File extensions of the kind, with dot; the first is used for new files.</summary>
    internal abstract string[] Extensions { get; }

    /// <summary>
    /// Writes the object (read from <paramref name="save"/> for an item bound to a save, the
    /// file's copy otherwise) with its preview into a new file in <paramref name="folder"/>.
    /// </summary>
    public void Export(JObject save, FormatEnum format, string folder)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(folder);

        var (jsonPath, data) = GetData(save);
        var document = new JObject { ["Kind"] = Kind };
        WriteMeta(document);
        document["JsonPath"] = jsonPath;
        document["Data"] = data;
        if (Preview is not null)
            document["Preview"] = Convert.ToBase64String(Preview);

        Directory.CreateDirectory(folder);
        var path = CollectionFile.NewPath(folder, DisplayName(data) ?? $"{Kind} {Index}", Extensions[0]);
        CollectionFile.Write(path, document, format);

        Owner?.OnExported(path);
    }

    /// <summary>
    /// Writes a copy of the object into <paramref name="save"/> at <paramref name="index"/> (see
    /// each item type for what the index means). An item bound to a save copies its own object
    /// from that save.
    /// </summary>
    public void Import(JObject save, int index)
    {
        var (_, data) = GetData(save);
        var (context, playerState) = SaveContext.Resolve(save, Owner?.Context);
        var key = Write(playerState, index, data);
        Owner?.OnImported(key, index, context, this);
    }

    public override string ToString() => Location is not null ? Path.GetFileNameWithoutExtension(Location.Name) : JsonPath;

    private (string JsonPath, JObject Data) GetData(JObject save)
    {
        if (_data is not null)
            return (_fileJsonPath, (JObject)_data.DeepClone());

        ArgumentNullException.ThrowIfNull(save);
        var (context, playerState) = SaveContext.Resolve(save, Context ?? Owner?.Context);
        var jsonPath = FullPath(context);
        var data = Read(playerState, Index) ?? throw new InvalidOperationException($"The save has no {Kind} at '{jsonPath}'.");
        return (jsonPath, data);
    }

    private string FullPath(string? context) => $"{SaveContext.Prefix(context)}PlayerStateData.{RelativePath(Index)}";

    /// <summary>Fills this item from a file document; throws before changing anything if it does not fit.</summary>
    internal void Load(FileInfo location, JObject document)
    {
        if (!string.Equals(document["Kind"]?.Type == JTokenType.String ? (string?)document["Kind"] : null, Kind, StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException($"'{location.FullName}' holds no {Kind}.");
        if (document["Data"] is not JObject data)
            throw new InvalidDataException($"'{location.FullName}' has no Data object.");

        byte[]? preview = null;
        if (document["Preview"] is JValue { Type: JTokenType.String } previewValue)
        {
            try { preview = Convert.FromBase64String((string)previewValue!); }
            catch (FormatException ex) { throw new InvalidDataException($"'{location.FullName}' has an invalid Preview.", ex); }
        }

        _data = data;
        _fileJsonPath = document["JsonPath"]?.Type == JTokenType.String ? (string)document["JsonPath"]! : string.Empty;
        Preview = preview;
        Location = location;
        Index = -1;
        ReadMeta(document);
    }

    /// <summary>Takes over what belongs to the item rather than to the save object.</summary>
    internal virtual void CopyMeta(CollectionItem source) => Preview = source.Preview;

    private protected virtual void WriteMeta(JObject document) { }

    private protected virtual void ReadMeta(JObject document) { }

    /// <summary>A defined member given by name (any case) or number, else null.</summary>
    private protected static T? ReadEnum<T>(JToken? token) where T : struct, Enum => token switch
    {
        JValue { Type: JTokenType.String } s when Enum.TryParse<T>((string?)s, true, out var t) && Enum.IsDefined(t) => t,
        JValue { Type: JTokenType.Integer } i when Enum.IsDefined(typeof(T), (int)i) => (T)Enum.ToObject(typeof(T), (int)i),
        _ => null,
    };

    /// <summary>The object's own name, if it has one, for the file name.</summary>
    private protected virtual string? DisplayName(JObject data)
    {
        foreach (var key in new[] { "Name", "CustomName" })
            if (data[key] is JValue { Type: JTokenType.String } value && !string.IsNullOrWhiteSpace((string?)value))
                return ((string)value!).TrimStart('^');
        return null;
    }

    /// <summary>
    /// The PlayerStateData array that holds the kind's objects. By default Import with an index
    /// inside the array replaces that element, and with the array's length or a negative index
    /// appends; item types that are not array elements override the members below.
    /// </summary>
    private protected abstract string ArrayName { get; }

    /// <summary>Path of the object below PlayerStateData.</summary>
    internal virtual string RelativePath(int index) => $"{ArrayName}[{index}]";

    /// <summary>The save token that identifies the object (the object itself), or null if absent.</summary>
    internal virtual JToken? Find(JObject playerState, int index) =>
        playerState[ArrayName] is JArray array && index >= 0 && index < array.Count ? array[index] : null;

    /// <summary>A copy of the object, or null if absent.</summary>
    private protected virtual JObject? Read(JObject playerState, int index) => Find(playerState, index)?.DeepClone() as JObject;

    /// <summary>Writes <paramref name="data"/> (already a copy) into the save; returns the token Find will now give.</summary>
    private protected virtual JToken Write(JObject playerState, int index, JObject data)
    {
        if (playerState[ArrayName] is not JArray array)
            playerState[ArrayName] = array = [];

        if (index >= 0 && index < array.Count)
            array[index] = data;
        else if (index < 0 || index == array.Count)
            array.Add(data);
        else
            throw new ArgumentOutOfRangeException(nameof(index), index, $"{ArrayName} has {array.Count} entries.");

        return data;
    }
}
