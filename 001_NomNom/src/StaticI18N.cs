using System;
using System.Globalization;

namespace NomNom
{
    /// <summary>
    /// The program-wide entry to the translations of the chosen culture (Settings.Culture).
    /// </summary>
    public static partial class StaticI18N
    {
        public static event Action? OnCultureSwitch;

        public static void InitializeAssets()
        {
            Internationalization.Instance.Load( Settings.Culture );
        }

        /// <summary>
        /// Stores the culture as the chosen one, loads its translations and lets every subscriber translate itself again.
        /// </summary>
        public static void SwitchCulture( CultureInfo culture )
        {
            Settings.Culture = culture;
            Internationalization.Instance.Load( culture );

            OnCultureSwitch?.Invoke();
        }

        /// <summary>
        /// The program's text under key, else the game's, else the key itself; formatted with args where given.
        /// </summary>
        public static string GetTranslation( string key, params object[] args )
        {
            var i18n = Internationalization.Instance;

            return i18n.Format( i18n.TryGet( key, out string text ) ? text : key, args );
        }
    }
}
