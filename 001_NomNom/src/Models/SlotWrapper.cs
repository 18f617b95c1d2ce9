/*
 * Groups one platform's save containers that share a slot index and tracks the newest existing
 * one. From that container it derives an icon and localized text for name, game mode, last write
 * time and play time. The constructor wraps the containers, picks the newest one, subscribes to
 * culture switches and fills the text. Each container's change callback repeats that work. Copy,
 * Move and Swap pair this slot's containers with a destination slot's containers and pass the
 * pairs to the platform.
 */
using libNOM.io;
using libNOM.io.Delegates;
using libNOM.io.Enums;
using libNOM.io.Extensions;
using libNOM.io.Interfaces;
using NomNom.Interfaces;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;

namespace NomNom.Models
{
    public class SlotWrapper : BindableBase, IInternationalization
    {
        private const string I18N_SLOT_NAME = "SLOT_DISPLAY_NAME";

        /// <summary>
        /// Decides which label key a pre-final-milestone expedition season gets: these seasons use
        /// the remix label, all others the final milestone label.
        /// </summary>
        private static readonly SeasonEnum[] REMIX_SEASON =
        [
            SeasonEnum.REMIX_1,
            SeasonEnum.REMIX_2,
            SeasonEnum.REMIX_3,
            SeasonEnum.REMIX_4,
            SeasonEnum.REMIX_5
        ];

        #region Fields

        private string _customName;
        private string _displayGameMode;
        private string _displayModifiedTime;
        private string _displayName;
        private string _displayPlayTime;
        /// <summary>
        /// Stays null when no wrapped container exists; display text then falls back to empty
        /// strings and the "NULL" game mode key.
        /// </summary>
        private ContainerWrapper _mostRecent;
        private readonly PlatformWrapper _platform;

        #endregion

        #region Properties

        public string CustomName
        {
            get => _customName;
            private set => SetProperty(ref _customName, value);
        }

        public string DisplayGameMode
        {
            get => _displayGameMode;
            private set => SetProperty(ref _displayGameMode, value);
        }

        public string DisplayModifiedTime
        {
            get => _displayModifiedTime;
            private set => SetProperty(ref _displayModifiedTime, value);
        }

        public string DisplayName
        {
            get => _displayName;
            private set => SetProperty(ref _displayName, value);
        }

        public string DisplayPlayTime
        {
            get => _displayPlayTime;
            private set => SetProperty(ref _displayPlayTime, value);
        }

        public bool Exists => Containers.Any(e => e.Exists);

        /// <summary>
        /// True only if at least one container exists, is compatible and is not a backup.
        /// </summary>
        public bool IsValid => Containers.Any(e => e.Exists && e.IsCompatible && !e.IsBackup);

        /// <summary>
        /// The game mode selects the texture name: HARDCORE shows SURVIVAL and NORMAL shows
        /// RELAXED. A null most recent container or an unlisted mode gives NONE.
        /// </summary>
        public BitmapSource Icon => Global.GetResourceImage($"TEXTURES.UI.FRONTEND.ICONS.GAMEMODE.MODE.{_mostRecent?.GameMode switch
        {
            DifficultyPresetTypeEnum.CUSTOM => "CUSTOM",
            DifficultyPresetTypeEnum.ATLAS => "ATLAS",
            DifficultyPresetTypeEnum.CREATIVE => "CREATIVE",
            DifficultyPresetTypeEnum.HARDCORE => "SURVIVAL",
            DifficultyPresetTypeEnum.NORMAL => "RELAXED",
            DifficultyPresetTypeEnum.PERMADEATH => "PERMADEATH",
            _ => "NONE",
        }}.DDS");

        public int Index { get; }

        public int Number { get; }

        #endregion

        public SlotWrapper(int index) : this(Global.PlatformWrapper, index)
        {
        }

        public ObservableCollection<ContainerWrapper> Containers { get; } = [];

        public SlotWrapper(PlatformWrapper platform, int index)
        {
            _platform = platform;
            Index = index;
            // Number is one-based, so index 0 is shown as slot 1.
            Number = index + 1;
            InitializeSaveContainers();

            // Has to run after InitializeSaveContainers because it reads Containers.
            _mostRecent = GetMostRecentContainer();

            // Re-derives the translated strings whenever the culture changes, then fills them once
            // for the current culture.
            StaticI18N.OnCultureSwitch += SetInternationalizationProperties;
            SetInternationalizationProperties();
        }

        public override string ToString()
        {
            return $"{nameof(SlotWrapper)} {DisplayName}";
        }

        public ContainerWrapper GetMostRecentContainer()
        {
            // Ignores containers that do not exist and returns the newest by LastModifiedTime, or
            // null if none exist.
            return Containers.Where(c => c.Exists).OrderByDescending(c => c.LastModifiedTime).FirstOrDefault();
        }

        private IEnumerable<(IContainer Source, IContainer Destination)> GetOperationData(int destinationIndex)
        {
            // Pairs each container in the destination slot with this slot's container of the same
            // SaveType as its source. First throws if this slot has no wrapper for a save type the
            // destination has.
            return _platform.Data.GetSaveContainers()
                .Where(i => i.SlotIndex == destinationIndex)
                .Select(slot => (Containers.First(a => a.SaveType == slot.SaveType).Data, slot));
        }

        public void SetInternationalizationProperties()
        {
            // The enum's default value counts as no mode and gives the key GAMEMODE_NULL.
            var mode = _mostRecent?.GameMode != default ? _mostRecent.GameMode.ToString() : "NULL";

            CustomName = _mostRecent?.Data.SaveName ?? string.Empty;
            DisplayGameMode = StaticI18N.GetTranslation($"GAMEMODE_{mode}");

            // A season suffix is added only while an expedition is active and is also the active
            // context.
            if ((_mostRecent?.Data.HasActiveExpedition ?? false) && _mostRecent?.Data.ActiveContext == SaveContextQueryEnum.Expedition)
            {
                var seasonNum = _mostRecent.Season.GetActualNumber();

                // Earlier seasons get a translated label with %Name% and %Num% filled in. Later
                // ones get only the number, so season 3 would add " (3)".
                if (_mostRecent.Season < SeasonEnum.FINAL_MILESTONE)
                {
                    var key = REMIX_SEASON.Contains(_mostRecent.Season) ? "UI_SEASONAL_REMIX_LABEL" : "UI_SEASONAL_FINAL_MILESTONE";
                    var val = StaticI18N.GetTranslation($"UI_SEASON_{seasonNum}_NAME");

                    DisplayGameMode += $" ({StaticI18N.GetTranslation(key).Replace("%Name%", val).Replace("%Num%", $"{seasonNum}")})";
                }
                else
                {
                    DisplayGameMode += $" ({seasonNum})";
                }
            }

            DisplayModifiedTime = _mostRecent?.Data.LastWriteTime?.ToString("G", Settings.Culture) ?? string.Empty;
            DisplayName = StaticI18N.GetTranslation(I18N_SLOT_NAME, Number.ToString(), DisplayGameMode);
            // TotalPlayTime is split into hours and zero-padded minutes. For example, 3725 gives
            // 3725 / 3600 = 1 and 3725 % 3600 / 60 = 2, shown as "1:02".
            DisplayPlayTime = _mostRecent?.Data.TotalPlayTime is { } time ? $"{time / 3600}:{time % 3600 / 60:D2}" : string.Empty;
        }

        private void InitializeSaveContainers()
        {
            // Containers already wrapped are kept, so a Refresh adds neither wrappers nor callbacks twice.
            foreach (var save in _platform.Data.GetSaveContainers().Where(i => i.SlotIndex == Index && Containers.All(c => c.Data != i)))
            {
                var container = new ContainerWrapper(save);
                // Any property change on the container re-picks the newest container, raises Icon
                // and rebuilds all display text.
                container.Data.PropertiesChangedCallback += () =>
                {
                    _mostRecent = GetMostRecentContainer();
                    RaisePropertyChanged(nameof(Icon));
                    SetInternationalizationProperties();
                };
                Containers.Add(container);
            }
        }

        public void Copy(int destinationIndex)
        {
            _platform.Data.Copy(GetOperationData(destinationIndex));
        }

        public void Delete()
        {
            // Passes every wrapped container of this slot, whether or not it exists.
            _platform.Data.Delete(Containers.Select(c => c.Data));
        }

        public void Move(int destinationIndex)
        {
            _platform.Data.Move(GetOperationData(destinationIndex));
        }

        public void Refresh()
        {
            // New containers are wrapped first so the most recent pick and the text below include
            // them.
            InitializeSaveContainers();
            _mostRecent = GetMostRecentContainer();
            SetInternationalizationProperties();
        }

        public void Swap(int destinationIndex)
        {
            _platform.Data.Swap(GetOperationData(destinationIndex));
        }
    }
}
