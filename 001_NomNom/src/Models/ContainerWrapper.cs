/*
 * Wraps a save container for WPF binding and sends each save operation (backup, load, rebuild,
 * reload, write) to the platform that was current when the wrapper was created. Localized display
 * strings are recomputed at construction, on every culture switch and whenever the container
 * reports changed properties. The JSON tree is built on a background task that RebuildTree starts,
 * and reading Tree blocks until that task finishes.
 */
using Humanizer;

using libNOM.io;
using libNOM.io.Delegates;
using libNOM.io.Enums;
using libNOM.io.Interfaces;

using Newtonsoft.Json.Linq;

using NomNom.Interfaces;
using NomNom.Models.Database;

using Prism.Mvvm;

using Serilog;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace NomNom.Models
{
    public class ContainerWrapper : BindableBase, IInternationalization
    {
        private string? _displayModifiedTime;
        private string? _displayPlayTime;
        private string? _displaySaveType;
        private string? _displayVersion;
        private TreeNode? _tree;
        /// <summary>
        /// Task that fills _tree; it stays null until RebuildTree is first called.
        /// </summary>
        private Task? _treeTask;
        private CancellationTokenSource? _tokenSource;

        public IContainer Data { get; }

        /// <summary>
        /// The platform the container came from; a later Open replaces Global.Platform, not this.
        /// </summary>
        private readonly IPlatform _platform = Global.Platform!;

        public Record Database => Global.GetDatabase(Data.GameVersion);

        public TreeNode? Tree
        {
            get
            {
                // Blocks the caller until the build started by RebuildTree completes; if no build
                // was ever started, null is returned.
                _treeTask?.Wait();

                return _tree;
            }
        }

        public string? DisplayModifiedTime
        {
            get => _displayModifiedTime;
            private set => SetProperty(ref _displayModifiedTime, value);
        }

        public string DisplayName => Data.DataFile.Name;

        public string? DisplayPlayTime
        {
            get => _displayPlayTime;

            private set => SetProperty(ref _displayPlayTime, value);
        }

        public string? DisplaySaveType
        {
            get => _displaySaveType;

            private set => SetProperty(ref _displaySaveType, value);
        }

        public string? DisplayVersion
        {
            get => _displayVersion;
            private set => SetProperty(ref _displayVersion, value);
        }

        public IEnumerable<IContainer> Backups => Data.BackupCollection;

        public bool Exists => Data.Exists;

        public DifficultyPresetTypeEnum? GameMode => Data.Difficulty;

        public string Identifier => Data.Identifier;

        /// <summary>
        /// Assumes LastWriteTime has a value because it is read with .Value, whereas
        /// DisplayModifiedTime checks Exists before reading it.
        /// </summary>
        public DateTimeOffset LastModifiedTime => Data.LastWriteTime!.Value;

        public bool IsBackup => Data.IsBackup;

        /// <summary>
        /// Saves of every version are compatible, as the models keep branches for older ones. Load
        /// does nothing for a container that is not.
        /// </summary>
        public bool IsCompatible => Data.IsCompatible;

        public bool IsSynced { get => Data.IsSynced; private set { Data.IsSynced = value; RaisePropertyChanged(); } }

        public SaveTypeEnum SaveType => Data.SaveType;

        public SeasonEnum Season => Data.Season;

        public HashSet<string> UnknownKeys => Data.UnknownKeys;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerWrapper"/> class.
        /// </summary>
        public ContainerWrapper(IContainer container)
        {
            Data = container;
            StaticI18N.OnCultureSwitch += SetInternationalizationProperties;
            SetInternationalizationProperties();

            // A container change can alter both the sync state and every displayed value, so both
            // are refreshed together.
            Data.PropertiesChangedCallback += () =>
            {
                RaisePropertyChanged(nameof(IsSynced));
                SetInternationalizationProperties();
            };
        }

        /// <inheritdoc/>
        public override string ToString() => $"ContainerWrapper {Identifier}";

        /// <inheritdoc/>
        public void SetInternationalizationProperties()
        {
            // "G" gives short date plus long time in the configured culture; a container without
            // an existing file shows an empty string.
            DisplayModifiedTime = Data.Exists ? Data.LastWriteTime!.Value.ToString("G", Settings.Culture) : string.Empty;
            ulong total = Data.TotalPlayTime;
            // Formats the total as hours and zero-padded minutes and drops the leftover seconds:
            // 3725 gives 3725 / 3600 = 1 and 125 / 60 = 2, so "1:02".
            DisplayPlayTime = $"{total / 3600}:{total % 3600 / 60:D2}";
            DisplaySaveType = StaticI18N.GetTranslation(Data.SaveType.ToString());
            DisplayVersion = Data.GameVersion.Humanize();
        }

        public void Backup() => _platform.CreateBackup(Data);

        public void Export()
        {
            // With a single segment Path.Combine yields the relative "json" folder, resolved
            // against the current working directory; CreateDirectory does nothing if that folder
            // already exists.
            string path = Path.Combine(["json"]);
            Directory.CreateDirectory(path);
            libNOM.io.Global.Convert.ToJson(Data, path);
        }

        public void Load()
        {
            if (IsCompatible)
            {
                Log.Information($"[{_platform.PlatformEnum.Humanize()}] [{Identifier}] Loading...");
                _platform.Load(Data);
            }
        }

        /// <summary>
        /// Each call starts a new task and replaces _treeTask, so Tree then waits only for the
        /// latest build.
        /// </summary>
        public void RebuildTree() => _treeTask = Task.Run(() => _tree = TreeNode.CreateTree(Data.GetJsonObject(), Identifier));

        public void Rebuild(JObject jsonObject)
        {
            _platform.Rebuild(Data, jsonObject);
            // Raised here so bindings re-read the sync state after the platform call, which does
            // not go through the IsSynced setter.
            RaisePropertyChanged(nameof(IsSynced));
        }

        public void Reload()
        {
            _platform.Reload(Data);
            RaisePropertyChanged(nameof(IsSynced));
        }

        public void Unsynchronize()
        {
            IsSynced = false;
            RaisePropertyChanged(nameof(IsSynced));
        }

        public void Write()
        {
            // A backup container is persisted by restoring it, with the true flag passed through,
            // rather than by writing it as a regular save.
            if (Data.IsBackup)
            {
                _platform.RestoreBackup(Data, true);
            }
            else
            {
                _platform.Write(Data);
            }
        }
    }
}
