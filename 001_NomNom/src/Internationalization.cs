using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace NomNom
{
    /// <summary>
    /// The translations of one culture, read from the embedded i18n/&lt;culture&gt;.json: its "CodeBehind" object holds the
    /// program's own texts, its "GameAssets" object the game's. A key missing from a culture falls back to English, then to
    /// the key itself.
    /// </summary>
    public class Internationalization
    {
        private const string FALLBACK_CULTURE = "en";

        private Dictionary<string, string> _codeBehind = new();
        private Dictionary<string, string> _gameAssets = new();

        public static Internationalization Instance { get; } = new();

        public CultureInfo Culture { get; private set; } = CultureInfo.InvariantCulture;

        public void Load( CultureInfo culture )
        {
            Culture = culture;

            (_codeBehind, _gameAssets) = Read( FALLBACK_CULTURE );
            if (culture.TwoLetterISOLanguageName != FALLBACK_CULTURE)
            {
                var (codeBehind, gameAssets) = Read( culture.TwoLetterISOLanguageName );
                foreach (var pair in codeBehind) _codeBehind[pair.Key] = pair.Value;
                foreach (var pair in gameAssets) _gameAssets[pair.Key] = pair.Value;
            }
        }

        public string FromCodeBehind( string key, params object[] args )
        {
            return Format( _codeBehind.GetValueOrDefault( key ) ?? key, args );
        }

        public string FromGameAssets( string key )
        {
            return _gameAssets.GetValueOrDefault( key ) ?? key;
        }

        internal bool TryGet( string key, out string text )
        {
            return _codeBehind.TryGetValue( key, out text! ) || _gameAssets.TryGetValue( key, out text! );
        }

        internal string Format( string text, object[] args )
        {
            return args.Length == 0 ? text : string.Format( Culture, text, args );
        }

        private static (Dictionary<string, string>, Dictionary<string, string>) Read( string culture )
        {
            using Stream? stream = typeof(Internationalization).Assembly.GetManifestResourceStream( $"NomNom.i18n.{culture}.json" );
            if (stream is null)
                return (new(), new());

            var json = JObject.Parse( new StreamReader( stream ).ReadToEnd() );
            return (json["CodeBehind"]?.ToObject<Dictionary<string, string>>() ?? new(), json["GameAssets"]?.ToObject<Dictionary<string, string>>() ?? new());
        }
    }
}
