using System.Collections.Generic;
using Newtonsoft.Json;

namespace NomNom.Models.Database
{
    public class Inventories
    {
        [JsonProperty("MaxAmountLimit")]
        public int MaxAmountLimit { get; set; }

        [JsonProperty("MaxChestOwnership")]
        public int MaxChestOwnership { get; set; }

        [JsonProperty("MaxHeightGeneral")]
        public int MaxHeightGeneral { get; set; }

        [JsonProperty("MaxWidthGeneral")]
        public int MaxWidthGeneral { get; set; }

        [JsonProperty("MaxProceduralSameGroupTech")]
        public int MaxProceduralSameGroupTech { get; set; }
    }

    public class Seeds
    {
        /// <summary>
        /// Number of hex digits of a seed after its "0x" prefix; even, as App.GetHexSeed makes
        /// MaxHexLength / 2 random bytes.
        /// </summary>
        [JsonProperty("MaxHexLength")]
        public int MaxHexLength { get; set; }

        /// <summary>
        /// Number of decimal digits of an item seed (the part after '#'), as
        /// EditorSaveSettlementViewModel reads it (10^MaxItemLength - 1 is the largest seed).
        /// App.GetItemProceduralSeed instead treats it as the largest seed itself, so with the
        /// stored 5 it draws only 0..5; it should draw from 0..10^MaxItemLength - 1.
        /// </summary>
        [JsonProperty("MaxItemLength")]
        public int MaxItemLength { get; set; }
    }

    public class Ship
    {
        /// <summary>
        /// Inventory class name (C, B, A, S) to base stat id without its '^' to the stat's range.
        /// </summary>
        [JsonProperty("BaseStats")]
        public Dictionary<string, Dictionary<string, BaseStat>> BaseStats { get; set; }

        /// <summary>
        /// Model file names; for "Freighter" the position is the FreighterSizeEnum value.
        /// </summary>
        [JsonProperty("Resources")]
        public List<string> Resources { get; set; }
    }

    public class Weapon
    {
        /// <summary>
        /// Inventory class name (C, B, A, S) to base stat id without its '^' to the stat's range.
        /// </summary>
        [JsonProperty("BaseStats")]
        public Dictionary<string, Dictionary<string, BaseStat>> BaseStats { get; set; }

        /// <summary>
        /// Model file name written to Multitools[i].Resource.Filename.
        /// </summary>
        [JsonProperty("Resource")]
        public string Resource { get; set; }
    }

    public class BaseStat
    {
        /// <summary>
        /// The save's BaseStatID, with its '^'.
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("MinValue")]
        public double MinValue { get; set; }

        [JsonProperty("MaxValue")]
        public double MaxValue { get; set; }
    }

    public class Suit
    {
        [JsonProperty("Health")]
        public SuitHealth Health { get; set; }
    }

    public class SuitHealth
    {
        [JsonProperty("DefaultHitPoints")]
        public int DefaultHitPoints { get; set; }

        /// <summary>
        /// Must not be 0: Models.Suit.HealthMax divides by it.
        /// </summary>
        [JsonProperty("DefaultHealthContainers")]
        public int DefaultHealthContainers { get; set; }

        [JsonProperty("MaxHealthContainers")]
        public int MaxHealthContainers { get; set; }
    }
}
