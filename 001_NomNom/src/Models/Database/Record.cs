/*
 * Describes the database JSON as plain classes that Newtonsoft.Json fills by the key in each
 * JsonProperty attribute. Record is the root: it holds galaxies, string-keyed dictionaries of
 * recipes, speech, substances, technologies, titles and wiki topics, and a Globals block. Globals
 * in turn nests the customisation, frigate, settlement, universe, ship, suit and weapon data.
 * Converter.Settings is one shared settings object whose registered converters handle the
 * enum-typed and DateTime members when a document is read with it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Serialization;
using NomNom.Enums;

namespace NomNom.Models.Database
{
    /// <summary>
    /// Root of the document; each dictionary is keyed by the JSON object's property names, and a
    /// key absent from the JSON leaves its property null rather than an empty collection.
    /// </summary>
    public class Record : IDatabase
    {
        [JsonProperty("Galaxies")]
        public Galaxy[] Galaxies { get; set; }

        [JsonProperty("Globals")]
        public Globals Globals { get; set; }

        [JsonProperty("LeveledStats")]
        public Dictionary<string, LeveledStat> LeveledStats { get; set; }

        [JsonProperty("Products")]
        public Dictionary<string, Product> Products { get; set; }

        [JsonProperty("Recipes")]
        public Dictionary<string, Recipe> Recipes { get; set; }

        [JsonProperty("Speech")]
        public Dictionary<string, WordGroup> Speech { get; set; }

        [JsonProperty("Substances")]
        public Dictionary<string, Substance> Substances { get; set; }

        [JsonProperty("Technologies")]
        public Dictionary<string, Technology> Technologies { get; set; }

        [JsonProperty("Titles")]
        public Dictionary<string, Title> Titles { get; set; }

        /// <summary>
        /// The JSON key is WikiTopics but the property is named Wiki, so callers find the topics
        /// under Wiki while the file keeps the longer key.
        /// </summary>
        [JsonProperty("WikiTopics")]
        public Dictionary<string, Wiki> Wiki { get; set; }
    }

    /// <summary>
    /// Result and Ingredients share the RecipeElement shape, so each names an item by Id, an
    /// InventoryTypeEnum and an Amount; a recipe with no Ingredients key ends up with a null array,
    /// not an empty one.
    /// </summary>
    public class Recipe
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("RecipeType")]
        public string RecipeType { get; set; }

        [JsonProperty("RecipeName")]
        public string RecipeName { get; set; }

        [JsonProperty("Result")]
        public RecipeElement Result { get; set; }

        [JsonProperty("Ingredients")]
        public RecipeElement[] Ingredients { get; set; }

        [JsonProperty("TimeToMake")]
        public int TimeToMake { get; set; }

        [JsonProperty("Cooking")]
        public bool Cooking { get; set; }
    }

    public class RecipeElement
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// No converter for InventoryTypeEnum is registered in Converter.Settings, so this value
        /// goes through Newtonsoft.Json's built-in enum reading.
        /// </summary>
        [JsonProperty("Type")]
        public InventoryTypeEnum Type { get; set; }

        [JsonProperty("Amount")]
        public int Amount { get; set; }
    }

    public class WordGroup
    {
        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// Read through the AlienRaceEnumConverter registered in Converter.Settings when the
        /// document is deserialized with those settings.
        /// </summary>
        [JsonProperty("Race")]
        public AlienRaceEnum Race { get; set; }

        [JsonProperty("Text")]
        public string Text { get; set; }

        [JsonProperty("AdditionalText")]
        public string[] AdditionalText { get; set; }
    }

    public class LeveledStat
    {
        [JsonProperty("Name")]
        public string Name { get; set; }
        
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Icon")]
        public string Icon { get; set; }
        
        [JsonProperty("IsFloat")]
        public bool IsFloat { get; set; }

        /// <summary>
        /// Each level carries its own Name and a Value map, so one stat can hold several named
        /// levels, each with its own keyed integers.
        /// </summary>
        [JsonProperty("Levels")]
        public LeveledStatLevel[] Levels { get; set; }
    }

    public class LeveledStatLevel
    {
        [JsonProperty("Name")]
        public string Name { get; set; }
        
        /// <summary>
        /// Values are typed as int, so every number under a level's Value object is read as a whole
        /// number.
        /// </summary>
        [JsonProperty("Value")]
        public Dictionary<string, int> Value { get; set; }
    }

    public class Galaxy
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }
    }

    public class Globals
    {
        [JsonProperty("Customisation")]
        public Customisation Customisation { get; set; }

        [JsonProperty("Frigates")]
        public Frigates Frigates { get; set; }

        [JsonProperty("Inventories")]
        public Inventories Inventories { get; set; }

        [JsonProperty("Races")]
        public Dictionary<string, string> Races { get; set; }

        [JsonProperty("Seeds")]
        public Seeds Seeds { get; set; }

        [JsonProperty("Settlements")]
        public Settlements Settlements { get; set; }

        [JsonProperty("Ships")]
        public Dictionary<string, Ship> Ships { get; set; }

        [JsonProperty("Suit")]
        public Suit Suit { get; set; }

        [JsonProperty("Universe")]
        public Universe Universe { get; set; }

        [JsonProperty("Weapons")]
        public Dictionary<string, Weapon> Weapons { get; set; }
    }

    public class Settlements
    {
        [JsonProperty("MaxProductionSlotUnits")]
        public int MaxProductionSlotUnits { get; set; }

        [JsonProperty("PositiveStatColour")]
        public string PositiveStatColour { get; set; }

        [JsonProperty("NegativeStatColour")]
        public string NegativeStatColour { get; set; }

        /// <summary>
        /// Keyed by the enum rather than by a string, so each JSON property name in this object has
        /// to parse as a SettlementStatTypeEnum for the object to load.
        /// </summary>
        [JsonProperty("Stats")]
        public Dictionary<SettlementStatTypeEnum, SettlementStat> Stats { get; set; }

        [JsonProperty("Perks")]
        public Dictionary<string, SettlementPerk> Perks { get; set; }

        [JsonProperty("GekProductionElements")]
        public string[] GekProductionElements { get; set; }

        [JsonProperty("KorvaxProductionElements")]
        public string[] KorvaxProductionElements { get; set; }

        [JsonProperty("VykeenProductionElements")]
        public string[] VykeenProductionElements { get; set; }

        [JsonProperty("PoorProductionElements")]
        public string[] PoorProductionElements { get; set; }

        [JsonProperty("NeutralProductionElements")]
        public string[] NeutralProductionElements { get; set; }

        [JsonProperty("RichProductionElements")]
        public string[] RichProductionElements { get; set; }

        [JsonProperty("JudgementTitles")]
        public string[] JudgementTitles { get; set; }
    }

    public class SettlementStat
    {
        [JsonProperty("MinValue")]
        public int MinValue { get; set; }

        [JsonProperty("MaxValue")]
        public int MaxValue { get; set; }

        [JsonProperty("IsGoodWhenPositive")]
        public bool IsGoodWhenPositive { get; set; }

        /// <summary>
        /// These thresholds are doubles, while MinValue and MaxValue above are integers.
        /// </summary>
        [JsonProperty("NormalisedBadThresholds")]
        public double NormalisedBadThresholds { get; set; }

        [JsonProperty("NormalisedGoodThresholds")]
        public double NormalisedGoodThresholds { get; set; }

        /// <summary>
        /// A jagged array, so each inner array keeps its own length; for example [[1,2],[3]] gives
        /// an outer length of 2 with inner lengths 2 and 1.
        /// </summary>
        [JsonProperty("PerkStatStrengthValues")]
        public int[][] PerkStatStrengthValues { get; set; }
    }

    public class SettlementPerk
    {
        [JsonProperty("IsNegative")]
        public bool IsNegative { get; set; }

        [JsonProperty("IsProc")]
        public bool IsProc { get; set; }

        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Each change pairs a strength with the stat it affects, and both are enums read through
        /// converters in Converter.Settings.
        /// </summary>
        [JsonProperty("StatChanges")]
        public StatChange[] StatChanges { get; set; }
    }

    public class StatChange
    {
        [JsonProperty("Strength")]
        public SettlementStatStrengthEnum Strength { get; set; }

        [JsonProperty("Type")]
        public SettlementStatTypeEnum Type { get; set; }
    }

    public class Universe
    {
        [JsonProperty("BetweenBattles")]
        public BetweenBattles BetweenBattles { get; set; }

        [JsonProperty("DefaultHyperdriveRange")]
        public double DefaultHyperdriveRange { get; set; }

        [JsonProperty("ExtremeSurvivalFactor")]
        public int ExtremeSurvivalFactor { get; set; }
    }

    public class BetweenBattles
    {
        [JsonProperty("Seconds")]
        public int Seconds { get; set; }

        [JsonProperty("Warps")]
        public int Warps { get; set; }
    }

    public class Customisation
    {
        [JsonProperty("BobbleHeads")]
        public string[] BobbleHeads { get; set; }

        [JsonProperty("ShipTrails")]
        public string[] ShipTrails { get; set; }
    }

    public class Frigates
    {
        [JsonProperty("DeepSpaceTraits")]
        public string[] DeepSpaceTraits { get; set; }

        /// <summary>
        /// Read as 64-bit integers; the array length is whatever the JSON supplies.
        /// </summary>
        [JsonProperty("LevelVictoriesRequired")]
        public long[] LevelVictoriesRequired { get; set; }

        [JsonProperty("MaxOwnership")]
        public long MaxOwnership { get; set; }

        [JsonProperty("NormandyTraits")]
        public string[] NormandyTraits { get; set; }

        /// <summary>
        /// As with settlement stats, the JSON property names here are turned into
        /// FrigateStatTypeEnum keys, so the dictionary holds one entry per distinct stat type.
        /// </summary>
        [JsonProperty("Stats")]
        public Dictionary<FrigateStatTypeEnum, FrigateStat> Stats { get; set; }

        [JsonProperty("Traits")]
        public Dictionary<string, FrigateTrait> Traits { get; set; }
    }

    public class FrigateTrait
    {
        /// <summary>
        /// The JSON key IsDeepSpace lands in a property named IsDeepSpaceCommon, and serializing
        /// writes it back under IsDeepSpace as well.
        /// </summary>
        [JsonProperty("IsDeepSpace")]
        public bool IsDeepSpaceCommon { get; set; }

        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Strength")]
        public FrigateTraitStrengthEnum Strength { get; set; }

        [JsonProperty("Type")]
        public FrigateStatTypeEnum Type { get; set; }
    }

    public class FrigateStat
    {
        /// <summary>
        /// The singular JSON key Alteration fills the plural Alterations array.
        /// </summary>
        [JsonProperty("Alteration")]
        public long[] Alterations { get; set; }

        [JsonProperty("DisplaysPositive")]
        public bool DisplaysPositive { get; set; }

        [JsonProperty("IconNegative")]
        public string IconNegative { get; set; }

        [JsonProperty("IconPositive")]
        public string IconPositive { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Settings is one static instance, so any change to it, such as adding a converter, affects
    /// every later read that uses it.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// MetadataPropertyHandling.Ignore stops keys such as $type or $id from being read as
        /// metadata. DateParseHandling.None keeps date-looking strings as plain strings while
        /// tokens are read, so they reach string properties unchanged. The enum converters cover
        /// the enum types listed, and IsoDateTimeConverter with AssumeUniversal treats an ISO date
        /// string without an offset as UTC when it fills a DateTime.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new()
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new AlienRaceEnumConverter(),
                new FrigateStatTypeEnumConverter(),
                new FrigateTraitStrengthEnumConverter(),
                new SettlementStatStrengthEnumConverter(),
                new SettlementStatTypeEnumConverter(),
                new StatsTypeEnumConverter(),
                new TechnologyCategoryEnumConverter(),
                new TechnologyRarityEnumConverter(),
                new WikiCategoryEnumConverter(),
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
