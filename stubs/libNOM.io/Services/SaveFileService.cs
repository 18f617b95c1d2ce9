// Stand-in for libNOM.io's file services (the library is not served here).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using libNOM.io.Enums;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace libNOM.io.Services;

/// <summary>
/// Names and reads/writes the plain JSON files of a platform folder (see PlatformFolder).
/// </summary>
internal static class SaveFileService
{
    internal const string ACCOUNT_STEM = "account";
    internal const string BACKUP_FOLDER = "backup";
    internal const string SAVE_EXTENSION = ".sav";
    private const string STAMP_FORMAT = "yyyyMMddHHmmssfff";

    private static readonly Regex StemPrefix = new(@"^(?:save(?<number>[1-9][0-9]{0,8})\.(?<type>auto|manual)|account)(?=\.)", RegexOptions.IgnoreCase);
    private static readonly Regex BackupName = new(@"^(?<stem>.+)\.(?<stamp>[0-9]{17})\.sav$");

    internal static string GetStem(int slotIndex, SaveTypeEnum saveType) => $"save{slotIndex + 1}.{(saveType == SaveTypeEnum.ManualSave ? "manual" : "auto")}";

    /// <summary>
    /// The stem a file name starts with ("save3.manual" of "save3.manual.json"), lower-cased; null
    /// when it starts with none.
    /// </summary>
    internal static string? GetStemOf(string fileName)
    {
        Match match = StemPrefix.Match(fileName);
        return match.Success ? match.Value.ToLowerInvariant() : null;
    }

    internal static bool TryParseStem(string stem, out int slotIndex, out SaveTypeEnum saveType)
    {
        Match match = StemPrefix.Match(stem + ".");
        bool isSave = match.Success && match.Length == stem.Length && match.Groups["number"].Success;
        slotIndex = isSave ? int.Parse(match.Groups["number"].Value, CultureInfo.InvariantCulture) - 1 : -1;
        saveType = isSave && match.Groups["type"].Value.Equals("manual", StringComparison.OrdinalIgnoreCase) ? SaveTypeEnum.ManualSave : SaveTypeEnum.AutoSave;
        return isSave;
    }

    internal static string GetBackupName(string stem, DateTimeOffset taken) => $"{stem}.{taken.UtcDateTime.ToString(STAMP_FORMAT, CultureInfo.InvariantCulture)}{SAVE_EXTENSION}";

    internal static bool TryParseBackupName(string fileName, out string stem, out DateTimeOffset taken)
    {
        Match match = BackupName.Match(fileName);
        stem = match.Groups["stem"].Value;
        taken = default;
        return match.Success && DateTimeOffset.TryParseExact(match.Groups["stamp"].Value, STAMP_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out taken);
    }

    /// <summary>
    /// The name of the .json file a save file converts to: ".sav" (or the last extension) becomes ".json".
    /// </summary>
    internal static string GetJsonName(string fileName)
    {
        string name = fileName.EndsWith(SAVE_EXTENSION, StringComparison.OrdinalIgnoreCase) ? fileName[..^SAVE_EXTENSION.Length] : Path.GetFileNameWithoutExtension(fileName);
        return name + ".json";
    }

    /// <summary>
    /// Reads a file that must hold one JSON object. Strings stay strings (no date parsing), so a
    /// read-write round trip keeps the content.
    /// </summary>
    internal static JObject Read(string path)
    {
        using var reader = new JsonTextReader(new StreamReader(path, Encoding.UTF8)) { DateParseHandling = DateParseHandling.None };

        JToken token = JToken.ReadFrom(reader);
        if (token is not JObject jsonObject)
            throw new InvalidDataException($"{path} holds no JSON object.");
        if (reader.Read())
            throw new InvalidDataException($"{path} has content after its JSON object.");

        return jsonObject;
    }

    /// <summary>
    /// Writes through a temporary file beside the target, so a failed write leaves the old file whole.
    /// </summary>
    internal static void Write(string path, JObject jsonObject, bool indent)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        string temporary = path + ".tmp";

        using (var writer = new StreamWriter(temporary, false, new UTF8Encoding(false)))
        using (var jsonWriter = new JsonTextWriter(writer) { Formatting = indent ? Formatting.Indented : Formatting.None })
        {
            jsonObject.WriteTo(jsonWriter);
        }

        File.Move(temporary, path, true);
    }
}
