// Stand-in for libNOM.io's Global (the library is not served here).
using System;
using System.IO;

using libNOM.io.Enums;
using libNOM.io.Interfaces;
using libNOM.io.Services;

using Newtonsoft.Json.Linq;

namespace libNOM.io;

public static class Global
{
    /// <summary>
    /// Converts between save files and .json files. A save file already is plain JSON, so this only
    /// renames and re-indents; "mapped" changes nothing, as no key is obfuscated in this format.
    /// </summary>
    public static class Convert
    {
        /// <summary>
        /// Writes the save file at input as "{name without .sav}.json" into output (default: beside
        /// the input), indented when asked.
        /// </summary>
        public static void ToJson(string input, string? output, bool indent, bool mapped)
        {
            var file = new FileInfo(input);
            JObject json = SaveFileService.Read(file.FullName);

            SaveFileService.Write(Path.Combine(output ?? file.DirectoryName!, SaveFileService.GetJsonName(file.Name)), json, indent);
        }

        /// <summary>
        /// Writes the container's JSON (as loaded, with unwritten edits; else its file) indented as
        /// "{name without .sav}.json" into the output folder.
        /// </summary>
        public static void ToJson(IContainer container, string output)
        {
            JObject json = container.IsLoaded ? container.GetJsonObject() : SaveFileService.Read(container.DataFile.FullName);

            SaveFileService.Write(Path.Combine(output, SaveFileService.GetJsonName(container.DataFile.Name)), json, true);
        }

        /// <summary>
        /// Writes the JSON file as the save file its name starts with ("save3.manual…" or "account…"
        /// becomes "save3.manual.sav" or "account.sav") into output (default: beside the input).
        /// Every platform names its files alike; Unknown is refused.
        /// </summary>
        public static void ToSaveFile(FileInfo input, PlatformEnum platform, string? output)
        {
            if (platform == PlatformEnum.Unknown)
                throw new ArgumentException("No platform to convert to.", nameof(platform));

            string stem = SaveFileService.GetStemOf(input.Name) ?? throw new ArgumentException($"{input.Name} does not start with save{{N}}.auto, save{{N}}.manual or account, so its save file is unknown.", nameof(input));
            JObject json = SaveFileService.Read(input.FullName);

            SaveFileService.Write(Path.Combine(output ?? input.DirectoryName!, stem + SaveFileService.SAVE_EXTENSION), json, false);
        }
    }
}
