// Stand-in for libNOM.io's IPlatform (the library is not served here).
using System.Collections.Generic;

using libNOM.io.Enums;

using Newtonsoft.Json.Linq;

namespace libNOM.io.Interfaces;

/// <summary>
/// A folder of save files (see PlatformFolder). Every method takes containers of this platform only
/// and raises their PropertiesChangedCallback when done.
/// </summary>
public interface IPlatform
{
    PlatformEnum PlatformEnum { get; }

    PlatformUserIdentification PlatformUserIdentification { get; }

    /// <summary>
    /// The account file's container, or null when the folder has none.
    /// </summary>
    IContainer? GetAccountContainer();

    /// <summary>
    /// One container for each slot and save type, whether its file exists or not, ordered by slot
    /// and then type. The same objects are returned for the platform's whole life.
    /// </summary>
    IEnumerable<IContainer> GetSaveContainers();

    /// <summary>
    /// Copies the file into the backup folder and keeps at most PlatformFolder.MaxBackupCount
    /// backups of it, dropping the oldest.
    /// </summary>
    void CreateBackup(IContainer container);

    /// <summary>
    /// Reads the file into memory; does nothing when already loaded.
    /// </summary>
    void Load(IContainer container);

    /// <summary>
    /// Replaces the JSON in memory with the given one, unwritten.
    /// </summary>
    void Rebuild(IContainer container, JObject jsonObject);

    /// <summary>
    /// Reads the file again, dropping unwritten changes.
    /// </summary>
    void Reload(IContainer container);

    /// <summary>
    /// Puts a backup's content (its edited JSON when loaded) into the container it was taken of,
    /// and writes that when write is true.
    /// </summary>
    void RestoreBackup(IContainer backup, bool write);

    /// <summary>
    /// Writes the JSON in memory to the file. A backup is not written in place: it is restored.
    /// </summary>
    void Write(IContainer container);

    /// <summary>
    /// Makes each destination's file a copy of its source's (deleting it when the source has none).
    /// </summary>
    void Copy(IEnumerable<(IContainer Source, IContainer Destination)> operationData);

    /// <summary>
    /// Like Copy, then deletes the sources' files.
    /// </summary>
    void Move(IEnumerable<(IContainer Source, IContainer Destination)> operationData);

    /// <summary>
    /// Exchanges the files of each pair.
    /// </summary>
    void Swap(IEnumerable<(IContainer Source, IContainer Destination)> operationData);

    /// <summary>
    /// Deletes the containers' files (the backups of a deleted save stay).
    /// </summary>
    void Delete(IEnumerable<IContainer> containers);
}
