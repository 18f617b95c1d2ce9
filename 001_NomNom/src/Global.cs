using System;
using System.Collections.Concurrent;
using libNOM.io;
using libNOM.io.Enums;
using Newtonsoft.Json;
using NomNom.Models;
using NomNom.Models.Database;
using RestSharp;

namespace NomNom
{
    public static partial class Global
    {
        private static readonly Lazy<Record> _database = new( () => JsonConvert.DeserializeObject<Record>( Properties.Resources.Database, Converter.Settings )! );
        private static readonly ConcurrentDictionary<GameVersionEnum, Record> _databaseByVersion = new();
        private static readonly ConcurrentDictionary<GameVersionEnum, IDictionary<string, ItemWrapper>> _itemsByVersion = new();
        private static readonly Lazy<IDictionary<string, ItemWrapper>> _items = new( () => CreateItems( (Record)GetDatabase() ) );
        private static readonly Lazy<IDictionary<string, int>> _communityMission = new( ReadCommunityMission );

        /// <summary>
        /// The game data, loaded once from the document in the resources.
        /// </summary>
        public static IDatabase? Database => _database.Value;

        public static IDatabase GetDatabase()
        {
            return Database ?? throw new ArgumentException( "Method preconditions not met!" );
        }

        /// <summary>
        /// The game data as a save of that version holds it: items of later versions are left out.
        /// </summary>
        public static Record GetDatabase( GameVersionEnum gameVersion )
        {
            return _databaseByVersion.GetOrAdd( gameVersion, version =>
            {
                var all = (Record)GetDatabase();

                return new Record
                {
                    Galaxies = all.Galaxies,
                    Globals = all.Globals,
                    LeveledStats = all.LeveledStats,
                    Products = all.Products.Where( p => p.Value.GameVersion <= version ).ToDictionary(),
                    Recipes = all.Recipes,
                    Speech = all.Speech,
                    Substances = all.Substances.Where( s => s.Value.GameVersion <= version ).ToDictionary(),
                    Technologies = all.Technologies.Where( t => t.Value.GameVersion <= version ).ToDictionary(),
                    Titles = all.Titles,
                    Wiki = all.Wiki,
                };
            } );
        }

        /// <summary>
        /// One item per product, substance and technology of the game data (of that version, where given), by id.
        /// </summary>
        public static IDictionary<string, ItemWrapper>? GetItems( GameVersionEnum? gameVersion = null )
        {
            return gameVersion is { } version
                ? _itemsByVersion.GetOrAdd( version, v => CreateItems( GetDatabase( v ) ) )
                : _items.Value;
        }

        /// <summary>
        /// The item of that id; an id the game data does not know gives an unknown item.
        /// </summary>
        public static ItemWrapper? GetItem( string? id )
        {
            if (string.IsNullOrEmpty( id ))
                return null;

            return GetItems()!.TryGetValue( id, out var item ) ? item : new ItemWrapper( id );
        }

        /// <summary>
        /// A random seed for a procedural item, of at most Seeds.MaxItemLength digits.
        /// </summary>
        public static int GetItemSeed()
        {
            return new Random().Next( 0, (int)Math.Pow( 10, GetDatabase().Globals.Seeds.MaxItemLength ) );
        }

        /// <summary>
        /// The state of the current community mission (missionId, currentTier, percentage) from the game's server, read
        /// once; empty when it cannot be reached.
        /// </summary>
        public static IDictionary<string, int> GetCommunityMission()
        {
            return _communityMission.Value;
        }

        /// <summary>
        /// Sends the inventories (JSON) to the companion app's server and gives the code it answers; null when it cannot
        /// be reached or refuses them.
        /// </summary>
        public static string? PostAssistantInventory( string json )
        {
            try
            {
                using var client = new RestClient( new RestClientOptions( Properties.Resources.UriAssistantInventory ) { Timeout = TimeSpan.FromSeconds( 10 ) } );

                return client.Post( new RestRequest().AddStringBody( json, ContentType.Json ) ).Content;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static IDictionary<string, ItemWrapper> CreateItems( Record database )
        {
            return database.Products.Values.Select( p => new ItemWrapper( p ) )
                           .Concat( database.Substances.Values.Select( s => new ItemWrapper( s ) ) )
                           .Concat( database.Technologies.Values.Select( t => new ItemWrapper( t ) ) )
                           .ToDictionary( i => i.Id );
        }

        private static IDictionary<string, int> ReadCommunityMission()
        {
            try
            {
                using var client = new RestClient( new RestClientOptions( Properties.Resources.UriCommunityMission ) { Timeout = TimeSpan.FromSeconds( 5 ) } );

                return client.Get<Dictionary<string, int>>( new RestRequest() ) ?? new Dictionary<string, int>();
            }
            catch (Exception)
            {
                return new Dictionary<string, int>();
            }
        }
    }
}
