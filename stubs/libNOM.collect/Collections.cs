// Stand-in for libNOM.collect's collections (the library is not served here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using libNOM.collect.Common;
using libNOM.collect.Enums;
using libNOM.collect.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace libNOM.collect;

/// <summary>
/// The exported files of one kind in one folder, plus the items bound to save objects.
/// Enumerating gives the file items (what the collection dialog lists), in the order they were
/// added; the constructor adds every file of the kind's extensions found in the folder.
/// </summary>
public abstract class ItemCollectionBase<TItem> : IEnumerable<TItem>, IItemOwner where TItem : CollectionItem
{
    private readonly Func<TItem> _create;
    private readonly Func<string?>? _context;
    private readonly List<TItem> _files = [];
    private readonly ConditionalWeakTable<JToken, TItem> _bound = [];
    private readonly string _directory;

    private static readonly StringComparison PATH_COMPARISON = OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

    /// <summary>Formats Export accepts; the last one is meant as the default.</summary>
    public static IEnumerable<FormatEnum> SUPPORTED_FORMATS { get; } = [FormatEnum.Compressed, FormatEnum.Json];

    /// <param name="directory">The collection's folder; it need not exist yet.</param>
    /// <param name="context">
    /// Gives the root key of the save's active context (e.g. "BaseContext"). Without it, or when
    /// it gives null or "", the save's own PlayerStateData is used, or that of the only root
    /// object that has one (several such objects are an error).
    /// </param>
    private protected ItemCollectionBase(string directory, Func<string?>? context, Func<TItem> create)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(directory);
        _directory = Path.GetFullPath(directory);
        _context = context;
        _create = create;

        if (!Directory.Exists(_directory)) return;

        var extensions = create().Extensions;
        foreach (var path in Directory.EnumerateFiles(_directory).Where(p => extensions.Contains(Path.GetExtension(p), StringComparer.OrdinalIgnoreCase)).Order(StringComparer.OrdinalIgnoreCase))
        {
            try
            {
                AddOrUpdate(path, out _);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidDataException or JsonException)
            {
                // A broken or foreign file in the folder is left out, not fatal.
            }
        }
    }

    /// <summary>
    /// The item bound to the save object at <paramref name="index"/> (see the item type for what
    /// the index means). The same save object gives the same item each time, so its preview and
    /// type survive; a missing object gives a new unbound item, whose Export fails.
    /// </summary>
    public TItem GetOrAdd(JObject save, int index)
    {
        var (context, playerState) = SaveContext.Resolve(save, Context);
        var item = _create();
        var key = item.Find(playerState, index);

        if (key is not null && _bound.TryGetValue(key, out var known))
            item = known;
        else if (key is not null)
            _bound.Add(key, item);

        item.Index = index;
        item.Context = context;
        item.Owner = this;
        return item;
    }

    /// <summary>
    /// Reads the exported file at <paramref name="path"/> and adds it, or, if an item of the same
    /// file is already present, updates that item in place.
    /// </summary>
    /// <returns>True if added, false if updated.</returns>
    /// <exception cref="InvalidDataException">The file is not a collection file of this kind.</exception>
    public bool AddOrUpdate(string path, out TItem item)
    {
        var location = new FileInfo(Path.GetFullPath(path));
        var document = CollectionFile.Read(location.FullName);

        var known = _files.FirstOrDefault(i => string.Equals(i.Location!.FullName, location.FullName, PATH_COMPARISON));
        item = known ?? _create();
        item.Load(location, document);
        item.Owner = this;

        if (known is not null) return false;
        _files.Add(item);
        return true;
    }

    /// <summary>Removes the item from the collection; its file is left alone.</summary>
    public bool Remove(CollectionItem item) => item is TItem typed && _files.Remove(typed);

    public IEnumerator<TItem> GetEnumerator() => _files.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    string? IItemOwner.Context => Context;

    private string? Context => _context?.Invoke() is { Length: > 0 } key ? key : null;

    void IItemOwner.OnExported(string path)
    {
        if (string.Equals(Path.GetDirectoryName(Path.GetFullPath(path)), _directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), PATH_COMPARISON))
            AddOrUpdate(path, out _);
    }

    void IItemOwner.OnImported(JToken key, int index, string context, CollectionItem source)
    {
        var item = _create();
        item.CopyMeta(source);
        item.Index = index;
        item.Context = context;
        item.Owner = this;
        _bound.AddOrUpdate(key, item);
    }
}

/// <summary>Outfits (files *.ott).</summary>
public sealed class OutfitCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Outfit>(directory, context, () => new Outfit());

/// <summary>Starships (files *.shp, *.sh0).</summary>
public sealed class StarshipCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Starship>(directory, context, () => new Starship());

/// <summary>Squadron pilots (files *.sqd).</summary>
public sealed class SquadronPilotCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<SquadronPilot>(directory, context, () => new SquadronPilot());

/// <summary>Multi-tools (files *.mlt, *.wp0).</summary>
public sealed class WeaponCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Weapon>(directory, context, () => new Weapon());

/// <summary>Exocraft (files *.exo).</summary>
public sealed class VehicleCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Vehicle>(directory, context, () => new Vehicle());

/// <summary>Companions (files *.cmp, *.pet).</summary>
public sealed class CompanionCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Companion>(directory, context, () => new Companion());

/// <summary>Freighters (files *.frt).</summary>
public sealed class FreighterCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Freighter>(directory, context, () => new Freighter());

/// <summary>Frigates (files *.flt).</summary>
public sealed class FrigateCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Frigate>(directory, context, () => new Frigate());

/// <summary>Settlements (files *.stl).</summary>
public sealed class SettlementCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Settlement>(directory, context, () => new Settlement());

/// <summary>Bases (files *.bse).</summary>
public sealed class BaseCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Base>(directory, context, () => new Base());

/// <summary>Places (files *.plc).</summary>
public sealed class PlaceCollection(string directory, Func<string?>? context = null) : ItemCollectionBase<Place>(directory, context, () => new Place());
