// Stand-in for libNOM.collect's save lookup (the library is not served here).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace libNOM.collect.Common;

/// <summary>
/// Finds the PlayerStateData object that items read and write. With a context key (a root key
/// of the save such as "BaseContext") it is save[key].PlayerStateData; without one, it is the
/// save's own PlayerStateData or, failing that, that of the only root object that has one.
/// </summary>
internal static class SaveContext
{
    internal static (string Key, JObject PlayerState) Resolve(JObject save, string? key)
    {
        ArgumentNullException.ThrowIfNull(save);

        if (!string.IsNullOrEmpty(key))
        {
            if (save[key] is not JObject context)
                throw new InvalidOperationException($"The save has no object '{key}'.");
            if (context["PlayerStateData"] is not JObject playerState)
                throw new InvalidOperationException($"The save has no '{key}.PlayerStateData'.");
            return (key, playerState);
        }

        if (save["PlayerStateData"] is JObject rootPlayerState)
            return (string.Empty, rootPlayerState);

        var candidates = save.Properties().Where(p => p.Value is JObject o && o["PlayerStateData"] is JObject).ToList();
        return candidates.Count switch
        {
            1 => (candidates[0].Name, (JObject)candidates[0].Value["PlayerStateData"]!),
            0 => throw new InvalidOperationException("The save has no PlayerStateData."),
            _ => throw new InvalidOperationException($"The save has several contexts ({string.Join(", ", candidates.Select(p => p.Name))}); give the collection a context."),
        };
    }

    /// <summary>"key." for a context key, "" for none.</summary>
    internal static string Prefix(string? key) => string.IsNullOrEmpty(key) ? string.Empty : key + ".";
}
