// Stand-in for libNOM.io's container (the library is not served here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;

using libNOM.io.Delegates;
using libNOM.io.Enums;
using libNOM.io.Interfaces;
using libNOM.io.Services;

using Newtonsoft.Json.Linq;

namespace libNOM.io;

/// <summary>
/// One file of a platform folder. The platform changes it through the internal members; the values
/// read from the content are taken again whenever the JSON is read, written or replaced.
/// </summary>
internal sealed class Container : IContainer
{
    internal const string MAIN_CONTEXT = "BaseContext";
    internal const string EXPEDITION_CONTEXT = "ExpeditionContext";

    // The lowest version number named with each game version, in GameVersionEnum's order.
    private static readonly int[] GameVersionThresholds = [220, 300, 320, 350, 360, 370, 381, 385, 394, 400, 440, 450, 550, 570, 630];
    private static readonly string[] SaveKeys = ["Version", "SaveName", "Difficulty", "Season", "TotalPlayTime", "ActiveContext", MAIN_CONTEXT, EXPEDITION_CONTEXT];
    private static readonly string[] AccountKeys = ["Version", "UserName", "UserSettingsData"];
    private static readonly string[] PlanetBaseTypes = ["HomePlanetBase", "ExternalPlanetBase"];

    private JObject? _json;
    private List<Container>? _backups;
    private int _version;

    internal Container(string path, int slotIndex, SaveTypeEnum saveType, bool isAccount, Container? origin = null, DateTimeOffset? backupTaken = null)
    {
        FilePath = Path.GetFullPath(path);
        DataFile = new FileInfo(FilePath);
        SlotIndex = slotIndex;
        SaveType = saveType;
        IsAccount = isAccount;
        Origin = origin;
        BackupTaken = backupTaken;
        Identifier = DataFile.Name.EndsWith(SaveFileService.SAVE_EXTENSION, StringComparison.Ordinal) ? DataFile.Name[..^SaveFileService.SAVE_EXTENSION.Length] : DataFile.Name;
        Refresh();
    }

    internal string FilePath { get; }

    internal bool IsAccount { get; }

    /// <summary>
    /// The container a backup was taken of; null for all others.
    /// </summary>
    internal Container? Origin { get; }

    internal DateTimeOffset? BackupTaken { get; }

    internal string? UserName { get; private set; }

    #region IContainer

    public JObject GetJsonObject()
    {
        if (_json is null)
        {
            Load();
            RaisePropertiesChanged();
        }
        return _json!;
    }

    public bool IsLoaded => _json is not null;
    public bool IsCompatible { get; private set; }
    public bool Exists { get; private set; }
    public bool IsBackup => Origin is not null;
    public bool IsSynced { get; set; } = true;
    public bool HasActiveExpedition { get; private set; }
    public bool HasBase { get; private set; }
    public bool HasFreighter { get; private set; }
    public bool HasSettlement { get; private set; }

    public bool IsVersion220Synthesis => _version >= 220;
    public bool IsVersion300Origins => _version >= 300;
    public bool IsVersion320Companions => _version >= 320;
    public bool IsVersion350Prisms => _version >= 350;
    public bool IsVersion360Frontiers => _version >= 360;
    public bool IsVersion370Emergence => _version >= 370;
    public bool IsVersion381SentinelWithWeaponResource => _version >= 381;
    public bool IsVersion384SentinelWithVehicleAI => _version >= 384;
    public bool IsVersion385Outlaws => _version >= 385;
    public bool IsVersion394Endurance => _version >= 394;
    public bool IsVersion400Waypoint => _version >= 400;
    public bool IsVersion404WaypointWithAgileStat => _version >= 404;
    public bool IsVersion405WaypointWithSuperchargedSlots => _version >= 405;
    public bool IsVersion440Echoes => _version >= 440;
    public bool IsVersion450Omega => _version >= 450;
    public bool IsVersion550WorldsPartII => _version >= 550;
    public bool IsVersion570Beacon => _version >= 570;
    public bool IsVersion630XenoArena => _version >= 630;

    public SaveContextQueryEnum ActiveContext { get; private set; }

    public IEnumerable<IContainer> BackupCollection => IsBackup ? [] : (_backups ??= ScanBackups([])).AsReadOnly();

    public FileInfo DataFile { get; private set; }
    public DifficultyPresetTypeEnum? Difficulty { get; private set; }

    /// <summary>
    /// The latest game version whose number the "Version" reaches (Synthesis below 220).
    /// </summary>
    public GameVersionEnum GameVersion => (GameVersionEnum)Math.Max(0, Array.FindLastIndex(GameVersionThresholds, threshold => _version >= threshold));

    public string Identifier { get; }
    public string SaveName { get; private set; } = string.Empty;
    public DateTimeOffset? LastWriteTime { get; private set; }

    public event NotifyPropertiesChanged? PropertiesChangedCallback;

    public SaveTypeEnum SaveType { get; }
    public SeasonEnum Season { get; private set; }
    public int SlotIndex { get; }
    public ulong TotalPlayTime { get; private set; }
    public HashSet<string> UnknownKeys { get; private set; } = [];

    #endregion

    public override string ToString() => Identifier;

    internal void RaisePropertiesChanged() => PropertiesChangedCallback?.Invoke();

    /// <summary>
    /// Reads the file facts and its content again. A loaded container takes the file's JSON (or is
    /// unloaded when the file is gone or unreadable).
    /// </summary>
    internal void Refresh()
    {
        DataFile = new FileInfo(FilePath);
        Exists = DataFile.Exists;
        LastWriteTime = !Exists ? null : BackupTaken?.ToLocalTime() ?? new DateTimeOffset(DataFile.LastWriteTime);

        JObject? json = null;
        if (Exists)
        {
            try
            {
                json = SaveFileService.Read(FilePath);
            }
            catch (Exception e) when (e is Newtonsoft.Json.JsonException or InvalidDataException)
            {
            }
        }

        if (IsLoaded)
        {
            _json = json;
            IsSynced = true;
        }
        TakeValues(json);
    }

    /// <summary>
    /// Reads the file into memory unless already loaded.
    /// </summary>
    internal void Load()
    {
        if (IsLoaded)
            return;
        if (!File.Exists(FilePath))
            throw new FileNotFoundException($"{Identifier} has no file to load.", FilePath);

        SetJson(SaveFileService.Read(FilePath), true);
    }

    internal void SetJson(JObject? json, bool isSynced)
    {
        _json = json;
        IsSynced = isSynced;
        TakeValues(json);
    }

    internal void WriteFile()
    {
        SaveFileService.Write(FilePath, _json ?? throw new InvalidOperationException($"{Identifier} is not loaded, so there is nothing to write."), false);
        DataFile = new FileInfo(FilePath);
        Exists = true;
        LastWriteTime = new DateTimeOffset(DataFile.LastWriteTime);
        IsSynced = true;
        TakeValues(_json);
    }

    /// <summary>
    /// Lists the backup folder again, keeping the objects of backups still there.
    /// </summary>
    internal List<Container> RescanBackups() => _backups = ScanBackups(_backups ?? []);

    private List<Container> ScanBackups(List<Container> known)
    {
        var folder = new DirectoryInfo(Path.Combine(DataFile.DirectoryName!, SaveFileService.BACKUP_FOLDER));
        if (!folder.Exists)
            return [];

        var backups = new List<Container>();
        foreach (FileInfo file in folder.EnumerateFiles($"{Identifier}.*{SaveFileService.SAVE_EXTENSION}"))
        {
            if (!SaveFileService.TryParseBackupName(file.Name, out string stem, out DateTimeOffset taken) || stem != Identifier)
                continue;

            Container? backup = known.Find(k => k.FilePath == file.FullName);
            if (backup is null)
                backup = new Container(file.FullName, SlotIndex, SaveType, IsAccount, this, taken);
            else
                backup.Refresh();
            backups.Add(backup);
        }
        return [.. backups.OrderByDescending(b => b.BackupTaken)];
    }

    private static JToken? Get(JToken? token, params string[] path)
    {
        foreach (string key in path)
            token = (token as JObject)?[key];
        return token;
    }

    private static string? GetString(JToken? token, params string[] path) => Get(token, path) is JValue { Type: JTokenType.String } value ? (string?)value.Value : null;

    private static TEnum? GetEnum<TEnum>(JToken? json, string key) where TEnum : struct, Enum
    {
        string? name = GetString(json, key);
        return Enum.GetNames<TEnum>().FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)) is { } match ? Enum.Parse<TEnum>(match) : null;
    }

    private static long GetInteger(JToken? json, string key) => (Get(json, key) as JValue) is { Type: JTokenType.Integer } value ? value.Value switch
    {
        BigInteger big => big.Sign < 0 ? long.MinValue : long.MaxValue,
        IConvertible number => number.ToInt64(CultureInfo.InvariantCulture),
        _ => 0,
    } : 0;

    /// <summary>
    /// Takes every value that comes from the content (PlatformFolder lists the fields).
    /// </summary>
    private void TakeValues(JObject? json)
    {
        bool hasVersion = Get(json, "Version") is JValue { Type: JTokenType.Integer };
        _version = (int)Math.Clamp(GetInteger(json, "Version"), 0, int.MaxValue);
        IsCompatible = json is not null && (IsAccount || (hasVersion && json[MAIN_CONTEXT] is JObject));

        SaveName = GetString(json, "SaveName") ?? string.Empty;
        Difficulty = GetEnum<DifficultyPresetTypeEnum>(json, "Difficulty");
        Season = GetEnum<SeasonEnum>(json, "Season") ?? SeasonEnum.FINAL_MILESTONE;
        TotalPlayTime = (ulong)Math.Max(0, GetInteger(json, "TotalPlayTime"));
        UserName = IsAccount ? GetString(json, "UserName") : null;

        HasActiveExpedition = json?[EXPEDITION_CONTEXT] is JObject;
        ActiveContext = HasActiveExpedition && "Expedition".Equals(GetString(json, "ActiveContext"), StringComparison.OrdinalIgnoreCase) ? SaveContextQueryEnum.Expedition : SaveContextQueryEnum.Main;

        JToken? playerState = Get(json, ActiveContext == SaveContextQueryEnum.Expedition ? EXPEDITION_CONTEXT : MAIN_CONTEXT, "PlayerStateData");
        HasBase = Get(playerState, "PersistentPlayerBases") is JArray bases && bases.Any(b => PlanetBaseTypes.Contains(GetString(b, "BaseType", "PersistentBaseTypes")));
        HasFreighter = !string.IsNullOrEmpty(GetString(playerState, "CurrentFreighter", "Filename"));
        HasSettlement = Get(playerState, "SettlementStatesV2") is JArray { Count: > 0 };

        string[] known = IsAccount ? AccountKeys : SaveKeys;
        UnknownKeys = json?.Properties().Select(p => p.Name).Where(name => !known.Contains(name)).ToHashSet() ?? [];
    }
}
