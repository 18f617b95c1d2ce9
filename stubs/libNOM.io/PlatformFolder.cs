// Stand-in for libNOM.io's platforms (the library is not served here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using libNOM.io.Enums;
using libNOM.io.Interfaces;
using libNOM.io.Services;

using Newtonsoft.Json.Linq;

namespace libNOM.io;

/// <summary>
/// A platform is a folder of plain JSON files (no compression, no key obfuscation; the same for every
/// PlatformEnum, which only labels the folder).
/// <list type="bullet">
/// <item>"save{N}.{auto|manual}.sav": slot N (1 to SlotCount; SlotIndex N-1), AutoSave or ManualSave.</item>
/// <item>"account.sav": the account data ("UserSettingsData"), and "UserName" for the USN.</item>
/// <item>"backup/{file name without .sav}.{UTC yyyyMMddHHmmssfff}.sav": a backup, at most MaxBackupCount of each file.</item>
/// </list>
/// A save is one JSON object with these top-level fields (all optional but the first two):
/// "Version" integer, the game version times 100 (450 is 4.50; GameVersion and the IsVersion flags);
/// "BaseContext" object (SaveContextQueryEnum.Main) and "ExpeditionContext" object (Expedition; its
/// presence is HasActiveExpedition), each with "PlayerStateData"; "ActiveContext" "Main" or
/// "Expedition" (Expedition only counts with an ExpeditionContext); "SaveName" string; "Difficulty" a
/// DifficultyPresetTypeEnum name (else null); "Season" a SeasonEnum name (else FINAL_MILESTONE);
/// "TotalPlayTime" integer seconds. In the active context's PlayerStateData: HasBase is a
/// "PersistentPlayerBases" entry with BaseType.PersistentBaseTypes HomePlanetBase or
/// ExternalPlanetBase, HasFreighter a non-empty "CurrentFreighter.Filename", HasSettlement a non-empty
/// "SettlementStatesV2" array. Other files in the folder are ignored.
/// </summary>
public class PlatformFolder : IPlatform
{
    public const int SlotCount = 15;

    private readonly Container? _account;
    private readonly List<Container> _saves = [];
    private readonly DirectoryInfo _location;

    /// <summary>
    /// How many backups of each file CreateBackup keeps; 0 or less takes none. The program keeps it
    /// equal to its MaxBackupCount setting.
    /// </summary>
    public static int MaxBackupCount { get; set; } = 3;

    /// <summary>
    /// Opens the existing folder at path as a platform of the given kind (anything but Unknown) and
    /// reads every save file's values.
    /// </summary>
    public PlatformFolder(string path, PlatformEnum platformEnum)
    {
        if (platformEnum == PlatformEnum.Unknown)
            throw new ArgumentException("A platform needs a known PlatformEnum.", nameof(platformEnum));
        if (!Directory.Exists(path))
            throw new DirectoryNotFoundException($"There is no platform folder at {path}.");

        _location = new DirectoryInfo(path);
        PlatformEnum = platformEnum;

        for (int slotIndex = 0; slotIndex < SlotCount; slotIndex++)
        {
            foreach (SaveTypeEnum saveType in Enum.GetValues<SaveTypeEnum>())
                _saves.Add(new Container(Path.Combine(_location.FullName, SaveFileService.GetStem(slotIndex, saveType) + SaveFileService.SAVE_EXTENSION), slotIndex, saveType, false));
        }

        string accountPath = Path.Combine(_location.FullName, SaveFileService.ACCOUNT_STEM + SaveFileService.SAVE_EXTENSION);
        if (File.Exists(accountPath))
            _account = new Container(accountPath, -1, default, true);

        PlatformUserIdentification = new PlatformUserIdentification(() => _account?.UserName);
    }

    public PlatformEnum PlatformEnum { get; }

    public PlatformUserIdentification PlatformUserIdentification { get; }

    public override string ToString() => $"{PlatformEnum} {_location.FullName}";

    public IContainer? GetAccountContainer() => _account;

    public IEnumerable<IContainer> GetSaveContainers() => _saves.AsReadOnly();

    public void CreateBackup(IContainer container)
    {
        Container source = Own(container);
        if (source.IsBackup)
            throw new ArgumentException($"{source} is a backup already.", nameof(container));
        if (!File.Exists(source.FilePath))
            throw new FileNotFoundException($"{source} has no file to back up.", source.FilePath);

        if (MaxBackupCount > 0)
        {
            string folder = Path.Combine(_location.FullName, SaveFileService.BACKUP_FOLDER);
            Directory.CreateDirectory(folder);

            // A later stamp than every backup there, so the newest one is always the one just taken.
            DateTimeOffset taken = DateTimeOffset.UtcNow;
            DateTimeOffset? newest = source.RescanBackups().FirstOrDefault()?.BackupTaken;
            if (newest >= taken)
                taken = newest.Value.AddMilliseconds(1);
            File.Copy(source.FilePath, Path.Combine(folder, SaveFileService.GetBackupName(source.Identifier, taken)));

            foreach (Container old in source.RescanBackups().Skip(MaxBackupCount))
                File.Delete(old.FilePath);
            source.RescanBackups();
        }
        source.RaisePropertiesChanged();
    }

    public void Load(IContainer container)
    {
        Container target = Own(container);
        if (target.IsLoaded)
            return;

        target.Load();
        target.RaisePropertiesChanged();
    }

    public void Rebuild(IContainer container, JObject jsonObject)
    {
        Container target = Own(container);
        target.SetJson(jsonObject ?? throw new ArgumentNullException(nameof(jsonObject)), false);
        target.RaisePropertiesChanged();
    }

    public void Reload(IContainer container)
    {
        Container target = Own(container);
        // Refresh gives a loaded container the file's JSON; one not loaded yet is loaded now.
        target.Refresh();
        if (!target.IsLoaded && target.Exists)
            target.Load();
        target.RaisePropertiesChanged();
    }

    public void RestoreBackup(IContainer backup, bool write)
    {
        Container source = Own(backup);
        Container target = source.Origin ?? throw new ArgumentException($"{source} is no backup.", nameof(backup));

        JObject json = source.IsLoaded ? (JObject)source.GetJsonObject().DeepClone() : SaveFileService.Read(source.FilePath);
        target.SetJson(json, false);
        if (write)
        {
            target.WriteFile();
            // Its content is on disk now, in the file it was taken of.
            source.IsSynced = true;
        }

        target.RaisePropertiesChanged();
        source.RaisePropertiesChanged();
    }

    public void Write(IContainer container)
    {
        Container target = Own(container);
        if (target.IsBackup)
        {
            RestoreBackup(target, true);
            return;
        }

        target.WriteFile();
        target.RaisePropertiesChanged();
    }

    public void Copy(IEnumerable<(IContainer Source, IContainer Destination)> operationData)
    {
        foreach ((Container source, Container destination) in OwnPairs(operationData))
        {
            CopyFile(source, destination);
            Touch(destination);
        }
    }

    public void Move(IEnumerable<(IContainer Source, IContainer Destination)> operationData)
    {
        foreach ((Container source, Container destination) in OwnPairs(operationData))
        {
            CopyFile(source, destination);
            File.Delete(source.FilePath);
            Touch(source);
            Touch(destination);
        }
    }

    public void Swap(IEnumerable<(IContainer Source, IContainer Destination)> operationData)
    {
        foreach ((Container source, Container destination) in OwnPairs(operationData))
        {
            string temporary = source.FilePath + ".swap";
            if (File.Exists(source.FilePath))
                File.Move(source.FilePath, temporary, true);
            if (File.Exists(destination.FilePath))
                File.Move(destination.FilePath, source.FilePath);
            if (File.Exists(temporary))
                File.Move(temporary, destination.FilePath);
            Touch(source);
            Touch(destination);
        }
    }

    public void Delete(IEnumerable<IContainer> containers)
    {
        foreach (Container target in containers.Select(Own).ToList())
        {
            File.Delete(target.FilePath);
            Touch(target);
            if (target.Origin is { } origin)
            {
                origin.RescanBackups();
                origin.RaisePropertiesChanged();
            }
        }
    }

    private static void CopyFile(Container source, Container destination)
    {
        if (File.Exists(source.FilePath))
            File.Copy(source.FilePath, destination.FilePath, true);
        else
            File.Delete(destination.FilePath);
    }

    private static void Touch(Container container)
    {
        container.Refresh();
        container.RaisePropertiesChanged();
    }

    /// <summary>
    /// The container as this platform's own, or ArgumentException.
    /// </summary>
    private Container Own(IContainer container)
    {
        if (container is Container own && ((own.Origin ?? own) == _account || _saves.Contains(own.Origin ?? own)))
            return own;
        throw new ArgumentException($"{container} is no container of {this}.", nameof(container));
    }

    /// <summary>
    /// Slot operations take save files of this platform only; a pair of one container is skipped.
    /// </summary>
    private List<(Container, Container)> OwnPairs(IEnumerable<(IContainer Source, IContainer Destination)> operationData)
    {
        var pairs = new List<(Container, Container)>();
        foreach ((IContainer source, IContainer destination) in operationData)
        {
            Container ownSource = Own(source), ownDestination = Own(destination);
            if (ownSource.IsBackup || ownSource.IsAccount || ownDestination.IsBackup || ownDestination.IsAccount)
                throw new ArgumentException("Only save files can be copied, moved or swapped.", nameof(operationData));
            if (ownSource != ownDestination)
                pairs.Add((ownSource, ownDestination));
        }
        return pairs;
    }
}
