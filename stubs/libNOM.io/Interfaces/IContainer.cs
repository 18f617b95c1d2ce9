// Stand-in for libNOM.io's IContainer (the library is not served here).
using System;
using System.Collections.Generic;
using System.IO;

using libNOM.io.Delegates;
using libNOM.io.Enums;

using Newtonsoft.Json.Linq;

namespace libNOM.io.Interfaces;

/// <summary>
/// One save file of a platform folder (a slot's auto or manual save, the account file, or a backup of
/// either). Everything but the file facts is read from the file's content; see PlatformFolder for the
/// fields. The values describe the loaded JSON once it is loaded, else the file as last read.
/// </summary>
public interface IContainer
{
    /// <summary>
    /// The loaded JSON; loads the file first when it is not loaded yet (throws when it is missing or
    /// is no JSON object).
    /// </summary>
    JObject GetJsonObject();

    bool IsLoaded { get; }

    /// <summary>
    /// The file parses as a JSON object; for a save it also has an integer "Version" and a
    /// "BaseContext" object.
    /// </summary>
    bool IsCompatible { get; }

    bool Exists { get; }

    bool IsBackup { get; }

    /// <summary>
    /// True when the JSON in memory is the one on disk (after a load, reload or write); false after
    /// Rebuild, an unwritten restore, or when set so by the program after an edit.
    /// </summary>
    bool IsSynced { get; set; }

    bool HasActiveExpedition { get; }

    bool HasBase { get; }

    bool HasFreighter { get; }

    bool HasSettlement { get; }

    // Each flag is "Version" >= the number in its name (220 means 2.20).
    bool IsVersion220Synthesis { get; }
    bool IsVersion300Origins { get; }
    bool IsVersion320Companions { get; }
    bool IsVersion350Prisms { get; }
    bool IsVersion360Frontiers { get; }
    bool IsVersion370Emergence { get; }
    bool IsVersion381SentinelWithWeaponResource { get; }
    bool IsVersion384SentinelWithVehicleAI { get; }
    bool IsVersion385Outlaws { get; }
    bool IsVersion394Endurance { get; }
    bool IsVersion400Waypoint { get; }
    bool IsVersion404WaypointWithAgileStat { get; }
    bool IsVersion405WaypointWithSuperchargedSlots { get; }
    bool IsVersion440Echoes { get; }
    bool IsVersion450Omega { get; }
    bool IsVersion550WorldsPartII { get; }
    bool IsVersion570Beacon { get; }
    bool IsVersion630XenoArena { get; }

    SaveContextQueryEnum ActiveContext { get; }

    /// <summary>
    /// The backups of this file in the platform's backup folder, newest first; empty for a backup.
    /// </summary>
    IEnumerable<IContainer> BackupCollection { get; }

    FileInfo DataFile { get; }

    DifficultyPresetTypeEnum? Difficulty { get; }

    GameVersionEnum GameVersion { get; }

    /// <summary>
    /// The file name without ".sav", e.g. "save1.auto", "account" or "save1.auto.20250102030405678".
    /// </summary>
    string Identifier { get; }

    string SaveName { get; }

    /// <summary>
    /// The file's last write time; for a backup the time the backup was taken; null when missing.
    /// </summary>
    DateTimeOffset? LastWriteTime { get; }

    event NotifyPropertiesChanged? PropertiesChangedCallback;

    SaveTypeEnum SaveType { get; }

    SeasonEnum Season { get; }

    /// <summary>
    /// 0-based; the file name's number less one. -1 for the account file.
    /// </summary>
    int SlotIndex { get; }

    /// <summary>
    /// In seconds.
    /// </summary>
    ulong TotalPlayTime { get; }

    /// <summary>
    /// The top-level keys this format does not define.
    /// </summary>
    HashSet<string> UnknownKeys { get; }
}
