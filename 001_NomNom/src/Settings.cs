/*
 * Typed, persisted application settings built over the Properties.Settings.Default indexer, with
 * each property bound to a key of the same name. Getters cast or parse the stored object. When the
 * stored value has the wrong type or text that cannot be parsed, they write a default back through
 * their own setter, which saves it, and return that default. Every setter saves at once, and some
 * also push the value into libNOM.io or publish an event through Global.EventAggregator. Enums are
 * stored as Humanizer text and read back with DehumanizeTo. ApplyProvider should run before any
 * property is read, because it chooses the JSON store and, on first use, calls MigrateProvider to
 * copy values from the legacy file.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using Bluegrams.Application;
using Humanizer;
using libNOM.io.Enums;
using NomNom.Enums;

namespace NomNom;

public static class Settings
{
	/// <summary>
	/// Target folder for the JSON settings store: LocalApplicationData, then the assembly title,
	/// then "config".
	/// </summary>
	private static readonly string SettingsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Global.AssemblyTitle, "config");
	/// <summary>
	/// Built from PortableSettingsProviderBase.SettingsDirectory once, at type initialization,
	/// which happens before ApplyProvider reassigns that directory. It therefore keeps pointing at
	/// the provider's earlier folder.
	/// </summary>
	private static readonly string LegacyFile = Path.Combine(PortableSettingsProviderBase.SettingsDirectory, PortableSettingsProvider.SettingsFileName);

	public static CultureInfo Culture
	{
		get
		{
			try
			{
				// Three cases all end in the catch: a missing value (not a string), an unknown
				// name (CultureNotFoundException), and a culture outside Global.CULTURES_SUPPORTED
				// (the deliberate NotSupportedException).
				return (Properties.Settings.Default["Culture"] is string cultureName ? new CultureInfo(cultureName) : null) is { } value && IsCultureSupported(value) ? value : throw new NotSupportedException();
			}
			catch (Exception ex) when (ex is CultureNotFoundException or NotSupportedException)
			{
				// The assignment persists the fallback so later reads succeed, and its result is
				// returned.
				return Culture = GetDefaultCulture();
			}
		}
		set
		{
			// Only the two-letter code is kept, so "de-AT" is saved as "de" and read back as the
			// neutral culture "de".
			Properties.Settings.Default["Culture"] = value.TwoLetterISOLanguageName;
			Properties.Settings.Default.Save();
		}
	}

	public static string? DonationEmail
	{
		get
		{
			try
			{
				// Casting null to string succeeds, so a stored null is returned as null. Only a
				// value of another type reaches the reset to empty.
				return (string)Properties.Settings.Default["DonationEmail"];
			}
			catch (InvalidCastException)
			{
				var value = string.Empty;

				DonationEmail = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["DonationEmail"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static LandingPageEnum LandingPage
	{
		get
		{
			try
			{
				return ((string)Properties.Settings.Default["LandingPage"]).DehumanizeTo<LandingPageEnum>();
			}
			catch (Exception ex) when (ex is InvalidCastException or NoMatchFoundException)
			{
				var value = LandingPageEnum.About;

				LandingPage = value;

				return value;
			}
		}
		set
		{
			// Stored as Humanize() text, so it must round-trip through DehumanizeTo in the getter.
			// Text that no member matches raises NoMatchFoundException and resets the value to
			// About.
			Properties.Settings.Default["LandingPage"] = value.Humanize();
			Properties.Settings.Default.Save();
		}
	}

	public static bool LastWriteTime
	{
		get
		{
			try
			{
				// A stored value of another type is replaced by true and saved.
				return (bool)Properties.Settings.Default["LastWriteTime"];
			}
			catch (InvalidCastException)
			{
				var value = true;

				LastWriteTime = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["LastWriteTime"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static LoadingStrategyEnum LoadingStrategy
	{
		get
		{
			try
			{
				return ((string)Properties.Settings.Default["LoadingStrategy"]).DehumanizeTo<LoadingStrategyEnum>();
			}
			catch (Exception ex) when (ex is InvalidCastException or NoMatchFoundException)
			{
				var value = LoadingStrategyEnum.Full;

				LoadingStrategy = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["LoadingStrategy"] = value.Humanize();
			Properties.Settings.Default.Save();
		}
	}

	public static int MaxBackupCount
	{
		get
		{
			try
			{
				// Falls back to 3 backups. The fallback goes through the setter, so libNOM.io
				// receives the same value.
				return (int)Properties.Settings.Default["MaxBackupCount"];
			}
			catch (InvalidCastException)
			{
				var value = 3;

				MaxBackupCount = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["MaxBackupCount"] = value;
			Properties.Settings.Default.Save();

			// Keeps libNOM.io's backup limit equal to the stored value on every assignment.
			libNOM.io.PlatformFolder.MaxBackupCount = value;
		}
	}

	public static bool ModeAdvanced
	{
		get
		{
			try
			{
				return (bool)Properties.Settings.Default["ModeAdvanced"];
			}
			catch (InvalidCastException)
			{
				var value = false;

				ModeAdvanced = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["ModeAdvanced"] = value;
			Properties.Settings.Default.Save();

			// The property name is the payload, so SettingsChangedEvent subscribers can tell which
			// setting changed. ModeDebug and ModeRestriction publish the same way.
			Global.EventAggregator.GetEvent<SettingsChangedEvent>().Publish(nameof(ModeAdvanced));
		}
	}

	public static bool ModeAutosave
	{
		get
		{
			try
			{
				return (bool)Properties.Settings.Default["ModeAutosave"];
			}
			catch (InvalidCastException)
			{
				var value = false;

				ModeAutosave = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["ModeAutosave"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static bool ModeDebug
	{
		get
		{
			try
			{
				return (bool)Properties.Settings.Default["ModeDebug"];
			}
			catch (InvalidCastException)
			{
				var value = false;

				ModeDebug = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["ModeDebug"] = value;
			Properties.Settings.Default.Save();

			Global.EventAggregator.GetEvent<SettingsChangedEvent>().Publish(nameof(ModeDebug));
		}
	}

	public static RestrictionModeEnum ModeRestriction
	{
		get
		{
			try
			{
				// Unknown or wrongly typed values reset to Sandbox, and the setter saves and
				// publishes that reset.
				return ((string)Properties.Settings.Default["ModeRestriction"]).DehumanizeTo<RestrictionModeEnum>();
			}
			catch (Exception ex) when (ex is InvalidCastException or NoMatchFoundException)
			{
				var value = RestrictionModeEnum.Sandbox;

				ModeRestriction = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["ModeRestriction"] = value.Humanize();
			Properties.Settings.Default.Save();

			Global.EventAggregator.GetEvent<SettingsChangedEvent>().Publish(nameof(ModeRestriction));
		}
	}

	public static bool OpenDiscordApp
	{
		get
		{
			try
			{
				return (bool)Properties.Settings.Default["OpenDiscordApp"];
			}
			catch (InvalidCastException)
			{
				var value = false;

				OpenDiscordApp = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["OpenDiscordApp"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static string? PathCollection
	{
		get
		{
			try
			{
				return (string)Properties.Settings.Default["PathCollection"];
			}
			catch (InvalidCastException)
			{
				var value = "collection";

				PathCollection = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["PathCollection"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static StringCollection PathDefaults
	{
		get
		{
			try
			{
				// Any non-StringCollection value, null included, yields a new empty collection
				// that is not stored. Changes to it persist only once it is assigned through the
				// setter.
				return Properties.Settings.Default["PathDefaults"] is StringCollection stringCollection
					? stringCollection
					: [];
			}
			catch (InvalidCastException)
			{
				var value = new StringCollection();

				PathDefaults = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["PathDefaults"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static string? PathSave
	{
		get
		{
			try
			{
				return (string)Properties.Settings.Default["PathSave"];
			}
			catch (InvalidCastException)
			{
				var value = string.Empty;

				PathSave = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["PathSave"] = value;
			Properties.Settings.Default.Save();

			// Two notifications go out: MainPropertyChangedEvent with "Path", then
			// SavePathChangedEvent with no payload.
			Global.EventAggregator.GetEvent<MainPropertyChangedEvent>().Publish("Path");
			Global.EventAggregator.GetEvent<SavePathChangedEvent>().Publish();
		}
	}

	public static PlatformEnum? PreferredPlatform
	{
		get
		{
			// The "as" cast makes non-string values behave like an empty value. Null or "" mean no
			// preference and return null without writing anything.
			var value = Properties.Settings.Default["PreferredPlatform"] as string;

			if (string.IsNullOrEmpty(value))
				return null;

			try
			{
				return value.DehumanizeTo<PlatformEnum>();
			}
			catch (NoMatchFoundException)
			{
				PlatformEnum? platform = null;
				// Unrecognised platform text is cleared, and the setter stores that null as an
				// empty string.
				PreferredPlatform = platform;
				return platform;
			}
		}
		set
		{
			// Null is saved as an empty string, which is the form the getter treats as no
			// preference.
			Properties.Settings.Default["PreferredPlatform"] = value?.Humanize() ?? string.Empty;
			Properties.Settings.Default.Save();
		}
	}

	public static bool RunningDialog
	{
		get
		{
			try
			{
				return (bool)Properties.Settings.Default["RunningDialog"];
			}
			catch (InvalidCastException)
			{
				var value = true;

				RunningDialog = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["RunningDialog"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static uint SessionCount
	{
		get
		{
			try
			{
				// Convert.ToUInt32 accepts any convertible stored value, for example a boxed long
				// 5 or the string "5". A stored null converts to 0.
				return Convert.ToUInt32(Properties.Settings.Default["SessionCount"], CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				var value = 0U;

				SessionCount = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["SessionCount"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static double UnderfillInventoryPercentage
	{
		get
		{
			try
			{
				// The invariant culture makes string values such as "0.5" parse with a dot
				// whatever the UI culture is. A value that cannot be converted falls back to 1.0.
				return Convert.ToDouble(Properties.Settings.Default["UnderfillInventoryPercentage"], CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				var value = 1.0;

				UnderfillInventoryPercentage = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["UnderfillInventoryPercentage"] = value;
			Properties.Settings.Default.Save();
		}
	}
	
	public static bool UnderfillInventoryAlwaysIncrease
	{
		get
		{
			try
			{
				return (bool)Properties.Settings.Default["UnderfillInventoryAlwaysIncrease"];
			}
			catch (InvalidCastException)
			{
				var value = false;

				UnderfillInventoryAlwaysIncrease = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["UnderfillInventoryAlwaysIncrease"] = value;
			Properties.Settings.Default.Save();
		}
	}

	public static Version Version
	{
		get
		{
			try
			{
				// A missing value, or text that Version rejects with an ArgumentException, uses
				// the fallback. An ArgumentOutOfRangeException for a negative component such as
				// "1.-2" is one such case.
				return Properties.Settings.Default["Version"] is string value && new Version(value) is { } version
					? version
					: throw new NotSupportedException();
			}
			catch(Exception ex) when(ex is ArgumentException or NotSupportedException)
			{
				// The fallback is the running assembly's version, saved back as its string form.
				var version = Global.AssemblyVersion;

				Version = version;

				return version;
			}
		}
		set
		{
			Properties.Settings.Default["Version"] = value.ToString();
			Properties.Settings.Default.Save();
		}
	}

	public static bool WelcomeFlag
	{
		get
		{
			try
			{
				return (bool)Properties.Settings.Default["WelcomeFlag"];
			}
			catch (InvalidCastException)
			{
				var value = true;

				WelcomeFlag = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["WelcomeFlag"] = value;
			Properties.Settings.Default.Save();
		}
	}

	/// <summary>
	/// Gets or sets the window position.
	/// </summary>
	/// <value>The window position.</value>
	public static Point WindowPosition
	{
		get
		{
			try
			{
				// Point and Size are stored as boxed structs. Defaults are 300,150 for the
				// position and 1360x768 for the size.
				return (Point)Properties.Settings.Default["WindowPosition"];
			}
			catch (InvalidCastException)
			{
				var value = new Point(300, 150);

				WindowPosition = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["WindowPosition"] = value;
			Properties.Settings.Default.Save();
		}
	}

	/// <summary>
	/// Gets or sets the window size.
	/// </summary>
	/// <value>The window size.</value>
	public static Size WindowSize
	{
		get
		{
			try
			{
				return (Size)Properties.Settings.Default["WindowSize"];
			}
			catch (InvalidCastException)
			{
				var value = new Size(1360, 768);

				WindowSize = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["WindowSize"] = value;
			Properties.Settings.Default.Save();
		}
	}

	private static bool SettingsMigratedFlag
	{
		get
		{
			try
			{
				// ApplyProvider reads this flag after switching to the JSON store, to decide
				// whether migration still has to run.
				return (bool)Properties.Settings.Default["SettingsMigratedFlag"];
			}
			catch (InvalidCastException)
			{
				var value = false;

				SettingsMigratedFlag = value;

				return value;
			}
		}
		set
		{
			Properties.Settings.Default["SettingsMigratedFlag"] = value;
			Properties.Settings.Default.Save();
		}
	}

	/// <summary>
	/// Example: an installed culture of "fr-FR" whose code "fr" is supported returns fr-FR itself,
	/// while an unsupported code falls back to neutral "en". Either result is then saved by the
	/// Culture setter as two letters only.
	/// </summary>
	internal static CultureInfo GetDefaultCulture()
	{
		if (IsCultureSupported(CultureInfo.InstalledUICulture.TwoLetterISOLanguageName))
			return CultureInfo.InstalledUICulture;

		return new CultureInfo("en");
	}

	private static bool IsCultureSupported(CultureInfo culture) => 
		IsCultureSupported(culture.TwoLetterISOLanguageName);

	/// <summary>
	/// Support is decided only by the two-letter code being present in Global.CULTURES_SUPPORTED.
	/// </summary>
	private static bool IsCultureSupported(string name) => 
		Global.CULTURES_SUPPORTED.Contains(name);

	/// <summary>
	/// Reads each value through its getter while the legacy provider is active, so broken values
	/// are normalised to defaults first. It then switches to the JSON provider and writes raw
	/// values straight into the indexer. This skips the per-setter saves and event publishing, and
	/// the single Save at the end persists everything.
	/// </summary>
	public static void MigrateProvider()
	{
		if (File.Exists(LegacyFile))
		{
			// The legacy file is read from its own folder, not from the new one ApplyProvider has set.
			PortableSettingsProviderBase.SettingsDirectory = Path.GetDirectoryName(LegacyFile)!;
			PortableSettingsProvider.ApplyProvider(Properties.Settings.Default);

			// All of these reads must finish before the provider is switched below, or they would
			// read from the new, empty store. Only the values read here are carried over.
			var welcomeFlag = WelcomeFlag;
			var sessionCount = SessionCount;
			var runningDialog = RunningDialog;
			var preferredPlatform = PreferredPlatform;
			var pathSave = PathSave;
			var pathDefaults = PathDefaults;
			var pathCollection = PathCollection;
			var openDiscordApp = OpenDiscordApp;
			var modeRestriction = ModeRestriction;
			var modeDebug = ModeDebug;
			var modeAutosave = ModeAutosave;
			var modeAdvanced = ModeAdvanced;
			var maxBackupCount = MaxBackupCount;
			var loadingStrategy = LoadingStrategy;
			var lastWriteTime = LastWriteTime;
			var landingPage = LandingPage;
			var donationEmail = DonationEmail;
			var culture = Culture;

			// Switches back to the new folder and JSON provider, matching ApplyProvider, before
			// the values are written.
			PortableSettingsProviderBase.SettingsDirectory = SettingsDirectory;
			PortableJsonSettingsProvider.ApplyProvider(Properties.Settings.Default);

			// Each value is stored in the same form its setter uses: enums as Humanize() text, an
			// absent platform as an empty string, and the culture as its two-letter code.
			Properties.Settings.Default["WelcomeFlag"] = welcomeFlag;
			Properties.Settings.Default["SessionCount"] = sessionCount;
			Properties.Settings.Default["RunningDialog"] = runningDialog;
			Properties.Settings.Default["PreferredPlatform"] = preferredPlatform?.Humanize() ?? string.Empty;
			Properties.Settings.Default["PathSave"] = pathSave;
			Properties.Settings.Default["PathDefaults"] = pathDefaults;
			Properties.Settings.Default["PathCollection"] = pathCollection;
			Properties.Settings.Default["OpenDiscordApp"] = openDiscordApp;
			Properties.Settings.Default["ModeRestriction"] = modeRestriction.Humanize();
			Properties.Settings.Default["ModeDebug"] = modeDebug;
			Properties.Settings.Default["ModeAutosave"] = modeAutosave;
			Properties.Settings.Default["ModeAdvanced"] = modeAdvanced;
			Properties.Settings.Default["MaxBackupCount"] = maxBackupCount;
			Properties.Settings.Default["LoadingStrategy"] = loadingStrategy.Humanize();
			Properties.Settings.Default["LastWriteTime"] = lastWriteTime;
			Properties.Settings.Default["LandingPage"] = landingPage.Humanize();
			Properties.Settings.Default["DonationEmail"] = donationEmail;
			Properties.Settings.Default["Culture"] = culture.TwoLetterISOLanguageName;
		}

		// Set even when no legacy file exists, so migration is attempted only until this flag is
		// saved once.
		Properties.Settings.Default["SettingsMigratedFlag"] = true;
		Properties.Settings.Default.Save();
	}

	public static void ApplyProvider()
	{
		// CreateDirectory does nothing if the folder already exists. It runs first so the JSON
		// provider has a folder to use.
		Directory.CreateDirectory(SettingsDirectory);

		PortableSettingsProviderBase.SettingsDirectory = SettingsDirectory;
		PortableJsonSettingsProvider.ApplyProvider(Properties.Settings.Default);

		// This check must follow the provider switch so the flag is read from the new store.
		if (!SettingsMigratedFlag) MigrateProvider();
	}

	/// <summary>
	/// Saves the application settings
	/// </summary>
	public static void Save()
	{
		// Setters already save. This call persists whatever else is held in
		// Properties.Settings.Default, such as values written directly through the indexer.
		Properties.Settings.Default.Save();
	}
}
