/*
 * Declares the program's per-user settings on top of ApplicationSettingsBase. Each property is a
 * typed view of the base indexer under its own name. When no stored value exists, its
 * DefaultSettingValue string is converted to the property type. All reads and writes go through
 * the one shared instance in Default.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;

namespace NomNom.Properties {
    /// <summary>
    /// The stored settings that NomNom.Settings reads and writes by name, with their defaults. The names under "Legacy" are
    /// those of older versions, still read by the migration in App.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase {

        /// <summary>
        /// Synchronized wraps the instance so that access through the base is thread-safe. The
        /// single instance is created when the class is first used.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// User scope stores each setting per user and keeps it writable at run time. The indexer
        /// key is nameof the property, so renaming a property changes the stored name and leaves
        /// earlier stored values unread.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("en")]
        public string Culture { get => (string)this[nameof(Culture)]; set => this[nameof(Culture)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DonationEmail { get => (string)this[nameof(DonationEmail)]; set => this[nameof(DonationEmail)] = value; }

        [UserScopedSetting, DefaultSettingValue("About")]
        public string LandingPage { get => (string)this[nameof(LandingPage)]; set => this[nameof(LandingPage)] = value; }

        /// <summary>
        /// Bool defaults are the strings "True" and "False", converted to bool. Each getter casts
        /// the stored object back, so a stored value of another type throws InvalidCastException.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool LastWriteTime { get => (bool)this[nameof(LastWriteTime)]; set => this[nameof(LastWriteTime)] = value; }

        [UserScopedSetting, DefaultSettingValue("Full")]
        public string LoadingStrategy { get => (string)this[nameof(LoadingStrategy)]; set => this[nameof(LoadingStrategy)] = value; }

        /// <summary>
        /// The default string "3" is converted to the int 3.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("3")]
        public int MaxBackupCount { get => (int)this[nameof(MaxBackupCount)]; set => this[nameof(MaxBackupCount)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ModeAdvanced { get => (bool)this[nameof(ModeAdvanced)]; set => this[nameof(ModeAdvanced)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ModeAutosave { get => (bool)this[nameof(ModeAutosave)]; set => this[nameof(ModeAutosave)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ModeDebug { get => (bool)this[nameof(ModeDebug)]; set => this[nameof(ModeDebug)] = value; }

        [UserScopedSetting, DefaultSettingValue("Sandbox")]
        public string ModeRestriction { get => (string)this[nameof(ModeRestriction)]; set => this[nameof(ModeRestriction)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OpenDiscordApp { get => (bool)this[nameof(OpenDiscordApp)]; set => this[nameof(OpenDiscordApp)] = value; }

        [UserScopedSetting, DefaultSettingValue("collection")]
        public string PathCollection { get => (string)this[nameof(PathCollection)]; set => this[nameof(PathCollection)] = value; }

        /// <summary>
        /// Stored as XML and given no DefaultSettingValue, so its getter yields null until a
        /// collection has been stored.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public StringCollection PathDefaults { get => (StringCollection)this[nameof(PathDefaults)]; set => this[nameof(PathDefaults)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PathSave { get => (string)this[nameof(PathSave)]; set => this[nameof(PathSave)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PreferredPlatform { get => (string)this[nameof(PreferredPlatform)]; set => this[nameof(PreferredPlatform)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool RunningDialog { get => (bool)this[nameof(RunningDialog)]; set => this[nameof(RunningDialog)] = value; }

        /// <summary>
        /// Unsigned, so the cast needs a stored uint; the default "0" is converted to that type.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public uint SessionCount { get => (uint)this[nameof(SessionCount)]; set => this[nameof(SessionCount)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SettingsMigratedFlag { get => (bool)this[nameof(SettingsMigratedFlag)]; set => this[nameof(SettingsMigratedFlag)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UnderfillInventoryAlwaysIncrease { get => (bool)this[nameof(UnderfillInventoryAlwaysIncrease)]; set => this[nameof(UnderfillInventoryAlwaysIncrease)] = value; }

        /// <summary>
        /// The default "1" is converted to the double 1.0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double UnderfillInventoryPercentage { get => (double)this[nameof(UnderfillInventoryPercentage)]; set => this[nameof(UnderfillInventoryPercentage)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Version { get => (string)this[nameof(Version)]; set => this[nameof(Version)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool WelcomeFlag { get => (bool)this[nameof(WelcomeFlag)]; set => this[nameof(WelcomeFlag)] = value; }

        /// <summary>
        /// The default strings are read by the type converters of Point and Size: "300, 150" gives
        /// X 300 and Y 150, and "1360, 768" gives width 1360 and height 768.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("300, 150")]
        public Point WindowPosition { get => (Point)this[nameof(WindowPosition)]; set => this[nameof(WindowPosition)] = value; }

        [UserScopedSetting, DefaultSettingValue("1360, 768")]
        public Size WindowSize { get => (Size)this[nameof(WindowSize)]; set => this[nameof(WindowSize)] = value; }

        #region Legacy

        /// <summary>
        /// An unset legacy setting reads as its default here: False for the three flags, and an
        /// empty string for LastPlatform and SavePath.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Advanced { get => (bool)this[nameof(Advanced)]; set => this[nameof(Advanced)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Autosave { get => (bool)this[nameof(Autosave)]; set => this[nameof(Autosave)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Debug { get => (bool)this[nameof(Debug)]; set => this[nameof(Debug)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastPlatform { get => (string)this[nameof(LastPlatform)]; set => this[nameof(LastPlatform)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SavePath { get => (string)this[nameof(SavePath)]; set => this[nameof(SavePath)] = value; }

        #endregion
    }
}
