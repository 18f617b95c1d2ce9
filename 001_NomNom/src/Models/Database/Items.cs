using Newtonsoft.Json;
using libNOM.io.Enums;
using NomNom.Enums;

namespace NomNom.Models.Database
{
    // ItemWrapper keeps one of these three in its `dynamic Data`, so a member that ItemWrapper
    // reads without first checking IsProduct/IsSubstance/IsTechnology must exist on all three
    // (Id, Name, Icon, Colour, Category, Requirements and the three reward data blocks). Item ids
    // keep their leading '^' (e.g. "^MAINT_PORTAL1"); the dictionary keys in Record drop it.

    public class Product
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// The first game version that holds this item; a save of an earlier version does not offer it.
        /// </summary>
        [JsonProperty("GameVersion")]
        public GameVersionEnum GameVersion { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Subtitle")]
        public string Subtitle { get; set; }

        [JsonProperty("Icon")]
        public string Icon { get; set; }

        [JsonProperty("Colour")]
        public string Colour { get; set; }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("TradeCategory")]
        public string TradeCategory { get; set; }

        [JsonProperty("WikiCategory")]
        public WikiCategoryEnum WikiCategory { get; set; }

        [JsonProperty("StackMultiplier")]
        public int StackMultiplier { get; set; }

        [JsonProperty("IsCraftable")]
        public bool IsCraftable { get; set; }

        [JsonProperty("IsProcedural")]
        public bool IsProcedural { get; set; }

        [JsonProperty("IsSpecial")]
        public bool IsSpecial { get; set; }

        [JsonProperty("IsSeasonReward")]
        public bool IsSeasonReward { get; set; }

        [JsonProperty("IsTwitchReward")]
        public bool IsTwitchReward { get; set; }

        [JsonProperty("IsBaseBuilding")]
        public bool IsBaseBuilding { get; set; }

        [JsonProperty("RewardOnSpecialPurchase")]
        public string RewardOnSpecialPurchase { get; set; }

        [JsonProperty("BaseBuildingData")]
        public BaseBuildingData BaseBuildingData { get; set; }

        [JsonProperty("PurchaseableSpecialData")]
        public PurchaseableSpecialData PurchaseableSpecialData { get; set; }

        [JsonProperty("UnlockableSeasonRewardData")]
        public UnlockableSeasonRewardData UnlockableSeasonRewardData { get; set; }

        [JsonProperty("UnlockableTwitchRewardData")]
        public UnlockableTwitchRewardData UnlockableTwitchRewardData { get; set; }

        [JsonProperty("Requirements")]
        public Requirement[] Requirements { get; set; } = [];
    }

    public class Substance
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// The first game version that holds this item; a save of an earlier version does not offer it.
        /// </summary>
        [JsonProperty("GameVersion")]
        public GameVersionEnum GameVersion { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Icon")]
        public string Icon { get; set; }

        [JsonProperty("Colour")]
        public string Colour { get; set; }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("IsWikiEnabled")]
        public bool IsWikiEnabled { get; set; }

        /// <summary>
        /// Always null; present because ItemWrapper's reward read-outs read it for every item.
        /// </summary>
        [JsonProperty("PurchaseableSpecialData")]
        public PurchaseableSpecialData PurchaseableSpecialData { get; set; }

        /// <summary>
        /// Always null; see PurchaseableSpecialData.
        /// </summary>
        [JsonProperty("UnlockableSeasonRewardData")]
        public UnlockableSeasonRewardData UnlockableSeasonRewardData { get; set; }

        /// <summary>
        /// Always null; see PurchaseableSpecialData.
        /// </summary>
        [JsonProperty("UnlockableTwitchRewardData")]
        public UnlockableTwitchRewardData UnlockableTwitchRewardData { get; set; }

        [JsonProperty("Requirements")]
        public Requirement[] Requirements { get; set; } = [];
    }

    public class Technology
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// The first game version that holds this item; a save of an earlier version does not offer it.
        /// </summary>
        [JsonProperty("GameVersion")]
        public GameVersionEnum GameVersion { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Subtitle")]
        public string Subtitle { get; set; }

        [JsonProperty("Icon")]
        public string Icon { get; set; }

        [JsonProperty("Colour")]
        public string Colour { get; set; }

        [JsonProperty("LinkColour")]
        public string LinkColour { get; set; }

        /// <summary>
        /// The owner: ItemWrapper.InventoryOwner, matched against Inventory.OwnerEnums.
        /// </summary>
        [JsonProperty("Category")]
        public TechnologyCategoryEnum Category { get; set; }

        /// <summary>
        /// Adjacent technologies with the same BaseStat link up (Inventory.HasSameTechGroupAdjacent).
        /// </summary>
        [JsonProperty("BaseStat")]
        public StatsTypeEnum BaseStat { get; set; }

        [JsonProperty("Rarity")]
        public TechnologyRarityEnum Rarity { get; set; }

        [JsonProperty("IsChargeable")]
        public bool IsChargeable { get; set; }

        [JsonProperty("ChargeAmount")]
        public int ChargeAmount { get; set; }

        [JsonProperty("IsPortalGlyph")]
        public bool IsPortalGlyph { get; set; }

        [JsonProperty("IsProcedural")]
        public bool IsProcedural { get; set; }

        [JsonProperty("IsUpgrade")]
        public bool IsUpgrade { get; set; }

        [JsonProperty("IsWikiEnabled")]
        public bool IsWikiEnabled { get; set; }

        /// <summary>
        /// Set only when IsProcedural.
        /// </summary>
        [JsonProperty("ProceduralData")]
        public ProceduralData ProceduralData { get; set; }

        /// <summary>
        /// For upgrades the first entry's Level (1 to 4) gives the class C to S.
        /// </summary>
        [JsonProperty("StatBonuses")]
        public StatBonus[] StatBonuses { get; set; } = [];

        /// <summary>
        /// Always null; see Substance.PurchaseableSpecialData.
        /// </summary>
        [JsonProperty("PurchaseableSpecialData")]
        public PurchaseableSpecialData PurchaseableSpecialData { get; set; }

        /// <summary>
        /// Always null; see Substance.PurchaseableSpecialData.
        /// </summary>
        [JsonProperty("UnlockableSeasonRewardData")]
        public UnlockableSeasonRewardData UnlockableSeasonRewardData { get; set; }

        /// <summary>
        /// Always null; see Substance.PurchaseableSpecialData.
        /// </summary>
        [JsonProperty("UnlockableTwitchRewardData")]
        public UnlockableTwitchRewardData UnlockableTwitchRewardData { get; set; }

        [JsonProperty("Requirements")]
        public Requirement[] Requirements { get; set; } = [];
    }

    public class Requirement
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Type")]
        public InventoryTypeEnum Type { get; set; }

        [JsonProperty("Amount")]
        public int Amount { get; set; }
    }

    public class ProceduralData
    {
        /// <summary>
        /// Procedural technologies of one group count together against
        /// Inventories.MaxProceduralSameGroupTech.
        /// </summary>
        [JsonProperty("Group")]
        public string Group { get; set; }

        /// <summary>
        /// One of Normal, Rare, Epic, Legendary, Illegal, Sentinel (InventorySlot.IconClass).
        /// </summary>
        [JsonProperty("Quality")]
        public string Quality { get; set; }
    }

    public class StatBonus
    {
        [JsonProperty("Stat")]
        public StatsTypeEnum Stat { get; set; }

        [JsonProperty("Bonus")]
        public double Bonus { get; set; }

        [JsonProperty("Level")]
        public long? Level { get; set; }
    }

    public class BaseBuildingData
    {
        [JsonProperty("IsTemporary")]
        public bool IsTemporary { get; set; }
    }

    public class PurchaseableSpecialData
    {
        [JsonProperty("Mission")]
        public long Mission { get; set; }

        [JsonProperty("Tier")]
        public long Tier { get; set; }
    }

    public class UnlockableSeasonRewardData
    {
        [JsonProperty("Season")]
        public long Season { get; set; }

        [JsonProperty("Stage")]
        public long Stage { get; set; }
    }

    public class UnlockableTwitchRewardData
    {
        [JsonProperty("TwitchId")]
        public string TwitchId { get; set; }

        [JsonProperty("Campaign")]
        public long Campaign { get; set; }

        [JsonProperty("Day")]
        public long Day { get; set; }

        [JsonProperty("Duration")]
        public long Duration { get; set; }
    }
}
