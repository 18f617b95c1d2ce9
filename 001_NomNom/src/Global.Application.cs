using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Prism.Events;

namespace NomNom
{
    public static partial class Global
    {
        private static readonly Assembly ThisAssembly = typeof(Global).Assembly;

        /// <summary>
        /// The cultures that have a translation file in i18n/, by their two-letter name.
        /// </summary>
        public static readonly string[] CULTURES_SUPPORTED = { "en" };

        public static string AssemblyTitle { get; } = ThisAssembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? ThisAssembly.GetName().Name!;

        public static Version AssemblyVersion { get; } = ThisAssembly.GetName().Version!;

        public static string AssemblyInformationalVersion { get; } = ThisAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? AssemblyVersion.ToString();

        /// <summary>
        /// Created with the class, before Prism's container exists, because Settings publishes through it from the start.
        /// </summary>
        public static IEventAggregator EventAggregator { get; } = new EventAggregator();

        /// <summary>
        /// Opens the address stored under the resource key, or the argument itself when no resource has that name.
        /// </summary>
        public static void OpenInWebBrowser( string resourceOrUri )
        {
            string uri = Properties.Resources.ResourceManager.GetString( resourceOrUri ) ?? resourceOrUri;

            Process.Start( new ProcessStartInfo( uri ) { UseShellExecute = true } );
        }

        /// <summary>
        /// Opens the file explorer at the file's folder with the file selected.
        /// </summary>
        public static void OpenInFileExplorer( string filePath )
        {
            Process.Start( new ProcessStartInfo( "explorer.exe", $"/select,\"{Path.GetFullPath( filePath )}\"" ) { UseShellExecute = true } );
        }
    }
}
