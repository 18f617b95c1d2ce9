/*
 * Starts the Prism WPF program and holds shared static helpers. When the command line carries any
 * argument, OnStartup runs one headless conversion through ProcessCommandLineArgs, calls
 * Global.Exit and returns before hooking exception handlers, loading settings or creating the
 * shell. Otherwise it fixes the culture and hooks three exception sources that all lead to one
 * crash window through SendReport. It then migrates settings when the stored version differs from
 * the assembly's, and builds the Serilog file logger, whose level switch follows the ModeDebug
 * setting through SettingsChangedEvent. Finally Prism shows MainWindow, which is moved back into
 * view if it lies off-screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using AutoUpdaterDotNET;
using NomNom.Extensions;
using NomNom.Properties;
using NomNom.ViewModels;
using NomNom.Views;
using Prism.DryIoc;
using Prism.Ioc;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Filters;
using Serilog.Sinks.File;
using libNOM.io;
using libNOM.io.Enums;
using libNOM.map;
using RestSharp;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Point = System.Drawing.Point;
using Screen = System.Windows.Forms.Screen;

namespace NomNom
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Set by the first SendReport and never cleared here, so a process shows at most one crash
        /// window and every later exception is only logged by its handler.
        /// </summary>
        private static bool _isExceptionHandled;
        /// <summary>
        /// Shared by the file sink and ResetFileLoggingLevel; its Information start value is
        /// replaced as soon as CreateLogger runs.
        /// </summary>
        private static readonly LoggingLevelSwitch FileLoggingLevelSwitch = new LoggingLevelSwitch( LogEventLevel.Information );

        /// <summary>
        /// Parsed with the invariant culture, so the digits of the resource string read the same
        /// whatever culture is active.
        /// </summary>
        public static int MaxTextIdentifierLength { get; } = Convert.ToInt32( NomNom.Properties.Resources.MaxTextIdentifierLength, CultureInfo.InvariantCulture );

        protected override Window CreateShell()
        {
            // Prism calls this during base.OnStartup and makes the result Application.MainWindow,
            // which OnStartup reads right after to check the window position.
            return Container.Resolve<MainWindow>();
        }

        /// <summary>
        /// Called by Prism during base.OnStartup, before CreateShell, so everything the shell and
        /// its views resolve must be registered here.
        /// </summary>
        protected override void RegisterTypes( IContainerRegistry containerRegistry )
        {
            // One aggregator for the program: the one Settings and the models publish through, not the container's own.
            containerRegistry.RegisterInstance( Global.EventAggregator );

            // Each view is paired with its view model; Prism's dialog service finds them by the
            // view's type name, so renaming a dialog class changes the name callers must pass.
            containerRegistry.RegisterDialog<AboutDialog, AboutDialogViewModel>();
            containerRegistry.RegisterDialog<AssistantTransferDialog, AssistantTransferDialogViewModel>();
            containerRegistry.RegisterDialog<CollectionDialog, CollectionDialogViewModel>();
            containerRegistry.RegisterDialog<CustomizerDialog, CustomizerDialogViewModel>();
            containerRegistry.RegisterDialog<JsonDialog, JsonDialogViewModel>();
            containerRegistry.RegisterDialog<SaveTransferDialog, SaveTransferDialogViewModel>();
            containerRegistry.RegisterDialog<SettingsDialog, SettingsDialogViewModel>();
            containerRegistry.RegisterDialog<SlotOperationDialog, SlotOperationDialogViewModel>();
            containerRegistry.RegisterDialog<UpdateDialog, UpdateDialogViewModel>();
            containerRegistry.RegisterDialog<WelcomeDialog, WelcomeDialogViewModel>();

            // Views reached through region navigation, keyed by type name like the dialogs.
            containerRegistry.RegisterForNavigation<EditorAccountView>();
            containerRegistry.RegisterForNavigation<EditorSaveView>();
            containerRegistry.RegisterForNavigation<ManagerView>();
        }

        // ReSharper disable once VirtualMemberNeverOverridden.Global
        protected override void OnStartup( StartupEventArgs e )
        {
            // Despite the variable name this is the neutral English culture, not
            // CultureInfo.InvariantCulture; setting both the current and the default-thread values
            // makes parsing, formatting and UI text the same on every machine, also for threads
            // started later.
            var invariantCulture = new CultureInfo( "en" );
            CultureInfo.CurrentCulture = invariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = invariantCulture;
            CultureInfo.CurrentUICulture = invariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = invariantCulture;

            // Element 0 is the program path, so a length above one means the user passed at least
            // one argument.
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length > 1)
            {
                // Handlers are not hooked yet, so an exception from a bad argument here leaves
                // OnStartup directly rather than through the crash window.
                ProcessCommandLineArgs( args );
                Global.Exit();

                return;
            }

            // All three handlers log the exception type and then show it through SendReport on the
            // dispatcher thread.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            Current.DispatcherUnhandledException += DispatcherOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            Settings.ApplyProvider();

            #region Migration

            Version version = Global.AssemblyVersion;

            if (!Settings.Version.Equals( version ))
            {
                Log.Debug( $"Migrating settings format to {version}..." );

                Migration();

                Settings.Version = version;
            }

            #endregion

            // Passes the backup limit to libNOM.io before any save folder is opened.
            PlatformFolder.MaxBackupCount = Settings.MaxBackupCount;

            Settings.SessionCount++;
            // Relative paths resolve against the current working directory, and the absolute
            // result is stored back into the settings.
            Settings.PathCollection = Path.GetFullPath( Settings.PathCollection );

            // Also relative to the working directory; CreateDirectory leaves an existing folder
            // untouched.
            Directory.CreateDirectory( Path.GetFullPath( "modding" ) );

            CreateLogger();
            // Subscribing after CreateLogger keeps the switch in step when the user toggles
            // ModeDebug later in the session.
            Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe( OnSettingsChanged );
            Log.Information( $"Starting session {Settings.SessionCount}..." );

            AutoUpdater.RunUpdateAsAdmin = false;

            StaticI18N.InitializeAssets();

            // Prism runs RegisterTypes and CreateShell in here, so Current.MainWindow is only set
            // after this call.
            base.OnStartup( e );

            var window = Current.MainWindow;
            DpiScale dpi = VisualTreeHelper.GetDpi( window );
            // The screen is chosen by the window's top-left corner.
            Screen screen = Screen.FromPoint( new Point( (int)window.Left, (int)window.Top ) );

            // Working-area size is divided by the DPI scale while its X and Y are kept as they
            // are; the window rectangle below is built the same way.
            var screenRect = new Rect
            {
                Height = screen.WorkingArea.Height / dpi.DpiScaleY,
                Width = screen.WorkingArea.Width / dpi.DpiScaleX,
                X = screen.WorkingArea.X,
                Y = screen.WorkingArea.Y
            };

            var windowRect = new Rect
            {
                Height = window.RestoreBounds.Height / dpi.DpiScaleY,
                Width = window.RestoreBounds.Width / dpi.DpiScaleX,
                X = window.Left,
                Y = window.Top
            };

            // Only a window with no overlap is moved, to the lower right of the screen size: a
            // 1920 by 1040 work area at scale 1 and an 800 by 600 window give Left 1120 and Top
            // 440.
            if (!screenRect.IntersectsWith( windowRect ))
            {
                window.Left = screenRect.Width - windowRect.Width;
                window.Top = screenRect.Height - windowRect.Height;
            }

            try
            {
                // The call isn't awaited; the empty catch only covers what is thrown before it
                // returns, and startup finishes either way.
                Mapping.UpdateAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Exact, case-sensitive match of any alias prefixed with one dash: {"json","j"} accepts
        /// -json or -j but not --json or -JSON.
        /// </summary>
        private static bool GetArgFlag( string[] args, string[] aliases )
        {
            var aliasedArgs = aliases.Select( a => $"-{a}" );

            foreach (string? alias in aliasedArgs)
                if (args.Contains( alias ))
                    return true;

            return false;
        }

        /// <summary>
        /// Returns the element after the first occurrence of the first alias present; an alias with
        /// nothing after it, per ContainsIndex, lets the next alias be tried, and null means none
        /// matched. The value itself is not checked, so "-i -j" yields "-j".
        /// </summary>
        private static string? GetArgValue( string[] args, string[] aliases )
        {
            var aliasedArgs = aliases.Select( a => $"-{a}" );

            foreach (string? alias in aliasedArgs)
            {
                if (!args.Contains( alias ))
                    continue;

                int i = Array.IndexOf( args, alias ) + 1;
                if (!args.ContainsIndex( i ))
                    continue;

                return args[i];
            }

            return null;
        }

        /// <summary>
        /// Checks run in order: input must name an existing file, at most one direction may be
        /// given, and an output, if given, must be an existing directory; with neither -json nor
        /// -save nothing is converted and no error is raised.
        /// </summary>
        private static void ProcessCommandLineArgs( string[] args )
        {
            string? argInput = GetArgValue( args, new[] {"input", "in", "i"} );
            if (argInput == null || !File.Exists( argInput ))
                throw new ArgumentException( "Input not provided, is empty, or does not exist!" );

            bool argJsonFlag = GetArgFlag( args, new[] {"json", "j"} );
            bool argSaveFlag = GetArgFlag( args, new[] {"save", "s"} );

            if (argSaveFlag && argJsonFlag)
                throw new InvalidOperationException( "Both directions specified. Use only one at a time!" );

            string? argOutput = GetArgValue( args, new[] {"output", "out", "o"} );
            if (argOutput != null && !Directory.Exists( argOutput ))
                throw new InvalidOperationException( "Output specified, but is not a valid directory!" );

            if (argJsonFlag)
            {
                bool argIndentingFlag = GetArgFlag( args, new[] {"indent", "d"} );
                bool argMappedFlag = GetArgFlag( args, new[] {"mapped", "map", "p"} );

                // A null output is passed through as is.
                libNOM.io.Global.Convert.ToJson( argInput, argOutput, argIndentingFlag, argMappedFlag );
            }
            else if (argSaveFlag)
            {
                string? argOutPlatform = GetArgValue( args, new[] {"platform", "f"} );

                // The platform value is matched exactly and case-sensitively, so "-f Steam" or a
                // missing -f matches none of these lists and throws below.
                bool stringIsGog = new[] {"gog.com", "gogcom", "gog"}.Contains( argOutPlatform );
                bool stringIsXbox = new[] {"microsoft", "ms", "xbox", "xb", "x"}.Contains( argOutPlatform );
                bool stringIsPlaystation = new[] {"sony", "playstation", "ps", "ps4"}.Contains( argOutPlatform );
                bool stringIsSteam = new[] {"steam", "st"}.Contains( argOutPlatform );
                bool stringIsSwitch = new[] {"nintendo", "switch", "sw"}.Contains( argOutPlatform );

                if (new[] {stringIsGog, stringIsXbox, stringIsPlaystation, stringIsSteam, stringIsSwitch}.All( b => !b ))
                    throw new InvalidOperationException( $"No output platform specified where to convert to!" );

                var platform = PlatformEnum.Unknown;
                // The alias lists don't overlap, so at most one flag is true, and Unknown can't
                // reach ToSaveFile because the check above already threw.
                if (stringIsGog) platform = PlatformEnum.Gog;
                else if (stringIsXbox) platform = PlatformEnum.Microsoft;
                else if (stringIsPlaystation) platform = PlatformEnum.Playstation;
                else if (stringIsSteam) platform = PlatformEnum.Steam;
                else if (stringIsSwitch) platform = PlatformEnum.Switch;

                libNOM.io.Global.Convert.ToSaveFile( new FileInfo( argInput ), platform, argOutput );
            }
        }

        /// <summary>
        /// The flag is set before the window opens, so an exception raised while it is shown
        /// doesn't open a second one; ShowDialog blocks the caller until the window closes.
        /// </summary>
        public static void SendReport( Exception exception )
        {
            if (_isExceptionHandled) return;
            _isExceptionHandled = true;

            var crashWindow = new CrashWindow
            {
                DataContext = new CrashWindowViewModel( exception )
            };

            crashWindow.ShowDialog();
        }

        private static void CurrentDomainOnUnhandledException( object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs )
        {
            // ExceptionObject need not be an Exception, in which case null is passed on to the
            // crash window's view model.
            var exception = unhandledExceptionEventArgs.ExceptionObject as Exception;
            Log.Debug( $"{nameof( CurrentDomainOnUnhandledException )}: {exception?.GetType()}" );

            // Invoke blocks the failing thread until the crash window is closed.
            Current.Dispatcher.Invoke( () => SendReport( exception ) );
        }

        /// <summary>
        /// Handled is left false, so once the crash window closes WPF still treats the exception as
        /// unhandled.
        /// </summary>
        private static void DispatcherOnUnhandledException( object sender, DispatcherUnhandledExceptionEventArgs dispatcherUnhandledExceptionEventArgs )
        {
            Exception exception = dispatcherUnhandledExceptionEventArgs.Exception;
            Log.Debug( $"{nameof( DispatcherOnUnhandledException )}: {exception.GetType()}" );

            Current.Dispatcher.Invoke( () => SendReport( exception ) );
        }

        private static void TaskSchedulerOnUnobservedTaskException( object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs )
        {
            // SetObserved isn't called, so the exception stays unobserved after the report.
            AggregateException exception = unobservedTaskExceptionEventArgs.Exception;
            Log.Debug( $"{nameof( TaskSchedulerOnUnobservedTaskException )}: {exception.GetType()}" );

            Current.Dispatcher.Invoke( () => SendReport( exception ) );
        }

        /// <summary>
        /// With daily rolling, Serilog inserts the date between the part before the extension and
        /// .log, so the double dot leaves one dot on each side of the date. The logger-wide minimum
        /// of Debug drops Verbose events even though the sink accepts Verbose; the level switch
        /// narrows this further, and events from the Unleash source are excluded.
        /// </summary>
        public static void CreateLogger()
        {
            var file = new FileInfo( Path.Combine( Path.GetFullPath( "log" ), $"{Global.AssemblyTitle}..log" ) );
            Directory.CreateDirectory( file.DirectoryName );

            // Serilog handles dedicated ILogger instance and thread safety by itself.
            // c. https://github.com/serilog/serilog/wiki/Thread-Safety
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug()
                                                  .Filter.ByExcluding( Matching.FromSource( "Unleash" ) )
                                                  .WriteTo.File( file.FullName,
                                                                 LogEventLevel.Verbose,
                                                                 "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                                                                 null,
                                                                 1024 * 1024 * 1024, // 1 GB
                                                                 FileLoggingLevelSwitch,
                                                                 false,
                                                                 false,
                                                                 rollingInterval: RollingInterval.Day )
                                                  .CreateLogger();

            ResetFileLoggingLevel(); // Apply initial level set in Settings that may be different.
        }

        /// <summary>
        /// In normal mode only Warning and above reach the file, so the Information line "Starting
        /// session ..." is written only when ModeDebug is on.
        /// </summary>
        public static void ResetFileLoggingLevel()
        {
            FileLoggingLevelSwitch.MinimumLevel = Settings.ModeDebug ? LogEventLevel.Debug : LogEventLevel.Warning;
        }

        /// <summary>
        /// Null or any other setting name leaves the level alone.
        /// </summary>
        private static void OnSettingsChanged( string? name )
        {
            if (name == nameof( Settings.ModeDebug ))
                ResetFileLoggingLevel();
        }

        /// <summary>
        /// Each renamed setting is copied to its new key; the old keys are left in place.
        /// </summary>
        private static void Migration()
        {
            if (Settings.Version < new Version( 3, 85, 0, 28 ))
            {
                // Reset to default culture.
                StaticI18N.SwitchCulture( Settings.GetDefaultCulture() );

                // Strips the last five characters from the landing page.
                string? landingPage = NomNom.Properties.Settings.Default["LandingPage"] as string;
                // Math.Max keeps short values from going negative: "ABCDEFGH" becomes "ABC" and
                // "ABC" becomes empty; a null value throws at Length.
                NomNom.Properties.Settings.Default["LandingPage"] = landingPage![..Math.Max( 0, landingPage.Length - 5 )];

                // Welcome flag is set if no save path was stored.
                NomNom.Properties.Settings.Default["WelcomeFlag"] = string.IsNullOrEmpty( NomNom.Properties.Settings.Default["SavePath"] as string );

                // It has been renamed from "Advanced" to "ModeAdvanced".
                NomNom.Properties.Settings.Default["ModeAdvanced"] = NomNom.Properties.Settings.Default["Advanced"];

                // It has been renamed from "Autosave" to "ModeAutosave".
                NomNom.Properties.Settings.Default["ModeAutosave"] = NomNom.Properties.Settings.Default["Autosave"];

                // It has been renamed from "Debug" to "ModeDebug".
                NomNom.Properties.Settings.Default["ModeDebug"] = NomNom.Properties.Settings.Default["Debug"];

                // It has been renamed from "SavePath" to "PathSave".
                NomNom.Properties.Settings.Default["PathSave"] = NomNom.Properties.Settings.Default["SavePath"];

                // It has been renamed from "LastPlatform" to "PreferredPlatform".
                NomNom.Properties.Settings.Default["PreferredPlatform"] = NomNom.Properties.Settings.Default["LastPlatform"];
            }
        }

        public static string GetHexSeed()
        {
            return Global.GetHexSeed();
        }

        /// <summary>
        /// Global.GetItemSeed draws from 0 up to, but not including, 10 to the power of
        /// Seeds.MaxItemLength; a length of 5 gives 0 to 99999.
        /// </summary>
        public static int GetItemProceduralSeed()
        {
            return Global.GetItemSeed();
        }

        /// <summary>
        /// Matching is case-sensitive; null or any other quality gives an empty string.
        /// </summary>
        public static string GetClassIcon( string? quality )
        {
            switch (quality)
            {
                case "Normal":
                    return "CLASSMINI.C.PNG";
                case "Rare":
                    return "CLASSMINI.B.PNG";
                case "Epic":
                    return "CLASSMINI.A.PNG";
                case "Legendary":
                    return "CLASSMINI.S.PNG";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Enum.GetNames orders by underlying value, so the index is a position in that order, not
        /// the value itself; a negative index gives an empty string and one past the end throws.
        /// </summary>
        public static string GetEnumNameFromIndex( Type typeofEnum, int index )
        {
            return index >= 0 ? Enum.GetNames( typeofEnum )[index] : string.Empty;
        }

        /// <summary>
        /// Inverse of GetEnumNameFromIndex, ignoring case; -1 when no name matches, which
        /// GetEnumNameFromIndex turns back into an empty string.
        /// </summary>
        public static int GetIndexFromEnumName( Type typeofEnum, string name )
        {
            string[] names = Enum.GetNames( typeofEnum );
            for (var i = 0; i < names.Length; i++)
            {
                if (string.Equals( names[i], name, StringComparison.OrdinalIgnoreCase )) return i;
            }

            return -1;
        }

        /// <summary>
        /// A new dictionary on each call, so callers may change it; UT_RAIL and UP_RAIL both map to
        /// RAILGUN, so the values aren't unique.
        /// </summary>
        public static Dictionary<string, string> GetStatsDataBased()
        {
            return new Dictionary<string, string>
            {
                {"UT_RAIL", "RAILGUN"},
                {"UP_BOLT", "BOLT"},
                {"UP_GREN", "GRENADE"},
                {"UP_RAIL", "RAILGUN"},
                {"UP_SGUN", "SHIPGUN1"},
                {"UP_SLASR", "SHIPLAS1"},
                {"UP_SMINI", "SHIPMINIGUN"},
                {"UP_SBLOB", "SHIPPLASMA"},
                {"UP_S_SHL", "SHIPSHIELD"},
                {"UP_SSHOT", "SHIPSHOTGUN"},
                {"UP_SHOT", "SHOTGUN"},
                {"UP_SMG", "SMG"},
                {"UP_SUGUN", "SUB_GUN"},
                {"UP_TGREN", "TERRAIN_GREN"},
                {"UP_EXGUN", "VEHICLE_GUN"},
                {"UP_EXLAS", "VEHICLE_LASER"}
            };
        }

        // ReSharper disable InconsistentNaming

        public static string[] GetStatsLessIsBetterPositive() =>
            new[]
            {
                "Ship_PulseDrive_MiniJumpFuelSpending",
                "Suit_DamageReduce_Cold",
                "Suit_DamageReduce_Heat",
                "Suit_DamageReduce_Radiation",
                "Suit_DamageReduce_Toxic",
                "Suit_Jetpack_Drain",
                "Vehicle_GunHeatTime",
                "Vehicle_LaserHeatTime",
                "Weapon_Laser_Mining_Speed"
            };

        /// <summary>
        /// Like the getter above, each of these builds a new array per call; no name appears in
        /// more than one of the five lists.
        /// </summary>
        public static string[] GetStatsLessIsBetterNegative() =>
            new[]
            {
                "Ship_Launcher_TakeOffCost",
                "Vehicle_Grip",
                "Vehicle_SkidGrip",
                "Vehicle_EngineFuelUse",
                "Weapon_Laser_ChargeTime",
                "Weapon_Laser_ReloadTime",
                "Weapon_Projectile_ReloadTime"
            };

        public static string[] GetStatsNoPercent() =>
            new[]
            {
                "Freighter_Hyperdrive_JumpDistance",
                "Suit_AutoTranslator",
                "Ship_Hyperdrive_JumpDistance",
                "Weapon_Projectile_Bounce",
                "Weapon_Projectile_ClipSize"
            };

        public static string[] GetStatsUnknown() =>
            new[]
            {
                "Suit_Protection_Cold",
                "Suit_Protection_Heat",
                "Suit_Protection_Radiation",
                "Suit_Protection_Toxic",
                "Suit_Underwater",
                "Ship_Weapons_Guns_BulletsPerShot"
            };

        /// <summary>
        /// Suit_UnderwaterLifeSupport here is a different name from Suit_Underwater in the unknown
        /// list.
        /// </summary>
        public static string[] GetStatsUtility() =>
            new[]
            {
                "Ship_Hyperdrive",
                "Ship_Hyperdrive_QuickWarp",
                "Ship_Launcher_AutoCharge",
                "Suit_Jetpack_DoubleJump",
                "Suit_Jetpack_MidairRefill",
                "Suit_Jetpack_WaterEfficiency",
                "Suit_Refiner",
                "Suit_UnderwaterLifeSupport",
                "Suit_Utility",
                "Weapon_Laser_StrongLaser",
                "Weapon_Scan_Surveying"
            };

        // ReSharper restore InconsistentNaming
    }
}
