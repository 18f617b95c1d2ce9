/*
 * Wraps one game item (a product, substance or technology record, or only a bare id) and exposes
 * flags, amounts and translated labels for binding, while reading and editing the account and save
 * JSON held in Global. A constructor fixes Data, Id and the kind flags once, then calls
 * SetInternationalizationProperties to fill Category, CategoryWiki and Name. Account-level flags
 * edit string arrays under UserSettingsData; save-level flags edit arrays or a bit field under
 * PlayerStateData at Global.SaveContainerContext. Each setter changes the JSON in place, then
 * calls OnSetAccountProperty or OnSetSaveProperty and raises a change notification. The
 * redeemed-reward setters also set IsKnown, which looks back at the redeemed arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using libNOM.collect;
using libNOM.io;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Models.Database;

namespace NomNom.Models
{
    public partial class ItemWrapper : ModelsBase
    {
        private const string I18N_PROCEDURAL = "Procedural";
        private const string I18N_UNKNOWN = "UNKNOWN";
        /// <summary>
        /// Prefix of portal glyph ids; the rest of the id is parsed as a 1-based glyph number, so
        /// "^MAINT_PORTAL3" maps to bit index 2 of KnownPortalRunes.
        /// </summary>
        private const string ITEM_ID_PORTAL = "^MAINT_PORTAL";
        /// <summary>
        /// Compared ordinally with Id in CanInstallMultiple, so an exact match lets a technology be
        /// installed more than once.
        /// </summary>
        private const string ITEM_OBSOLETE = "^OBSOLETE";
        private const string MAINTENANCE = "Maintenance";
        private const string UNSPECIFIED = "Unspecified";
        /// <summary>
        /// A product whose WikiCategory renders as this string is excluded from IsWiki.
        /// </summary>
        private const string WIKI_DISABLED = "NotEnabled";

        /// <summary>
        /// The purchase rewards of specials that unlock no technology; a product without one (null or empty) unlocks none
        /// either.
        /// </summary>
        private static readonly HashSet<string?> NON_TECH_REWARD = new() { null, string.Empty };

        /// <summary>
        /// Backing fields written only through the private setters, which go through SetProperty,
        /// so changes from SetInternationalizationProperties notify bindings.
        /// </summary>
        private string _category;
        private string _categoryWiki;
        private string _name;

        #region Static properties
        /// <summary>
        /// Recomputed on every read; the percentage string calls the same method again rather than
        /// reusing this value.
        /// </summary>
        public int CommunityMissionResearchProgress => GetCommunityMissionResearchProgress();
        public string CommunityMissionResearchProgressPercentage => $"{GetCommunityMissionResearchProgress()}%";
        public System.Windows.Media.Imaging.BitmapSource Icon => Global.GetItemImage(Data?.Icon);
        /// <summary>
        /// Null when Data or its twitch data is missing; the twitch arrays are keyed by this value,
        /// not by Id.
        /// </summary>
        public string TwitchId => Data?.UnlockableTwitchRewardData?.TwitchId;
        #endregion

        #region Dynamic properties
        public bool HasData => Data is not null;

        /// <summary>
        /// False when Data or Requirements is null, when the array is empty, or when Requirements
        /// is not a .NET array at all.
        /// </summary>
        public bool HasRequirements => Data?.Requirements is Array { Length: > 0 };

        /// <summary>
        /// Every known item can be put into an inventory slot, except the portal glyphs, which are only learned.
        /// </summary>
        public bool CanPickUp => IsFamiliar && !IsPortalGlyph;

        public bool IsAccountSeen
        {
            get
            {
                var json = Global.AccountContainer?.GetJsonObject();

                // An unfamiliar item (bare id) is never reported as seen, even if the id is
                // present in the account data.
                if (json is null || !IsFamiliar)
                {
                    return false;
                }

                // IsFamiliar is set only by the three typed constructors, each of which sets
                // exactly one kind flag, so the empty fallback is not reached after the guard
                // above.
                var propertyName = IsProduct ? "SeenProducts" :
                                   IsSubstance ? "SeenSubstances" :
                                   IsTechnology ? "SeenTechnologies" :
                                   string.Empty;

                // The JSONPath filter selects the array element equal to Id; any match counts as
                // seen.
                return json.SelectToken($"UserSettingsData.{propertyName}[?(@=='{Id}')]") is not null;
            }
            set
            {
                if (!IsFamiliar)
                {
                    return;
                }

                var json = Global.AccountContainer?.GetJsonObject();

                if (json is null)
                {
                    return;
                }

                var propertyName = IsProduct ? "SeenProducts" :
                                   IsSubstance ? "SeenSubstances" :
                                   IsTechnology ? "SeenTechnologies" :
                                   string.Empty;

                if (value)
                {
                    // Nothing is added if the array is absent from the account data, yet the
                    // notifications below still fire.
                    if (json.SelectToken($"UserSettingsData.{propertyName}") is JArray jArray)
                    {
                        // Checked first so that setting true twice leaves a single entry.
                        if (!jArray.Any(j => j.Value<string>() == Id))
                        {
                            jArray.Add(Id);
                        }
                    }
                }
                else
                {
                    json.SelectToken($"UserSettingsData.{propertyName}[?(@=='{Id}')]")?.Remove();
                }

                // Runs after either branch, so listeners are told about the change even when the
                // JSON was left unchanged.
                OnSetAccountProperty(value);
                RaisePropertyChanged(nameof(IsAccountSeen));
            }
        }

        /// <summary>
        /// Same pattern as IsAccountSeen, but only for purchaseable specials and only on
        /// UserSettingsData.UnlockedSpecials.
        /// </summary>
        public bool IsAccountPurchaseableSpecialUnlocked
        {
            get
            {
                if (!IsFamiliar || !IsPurchaseableSpecial)
                {
                    return false;
                }

                return Global.AccountContainer?.GetJsonObject()?.SelectToken("UserSettingsData.UnlockedSpecials[?(@=='" + Id + "')]") is not null;
            }
            set
            {
                if (!IsFamiliar || !IsPurchaseableSpecial)
                {
                    return;
                }

                var json = Global.AccountContainer?.GetJsonObject();

                if (json is null)
                {
                    return;
                }

                if (value)
                {
                    if (json.SelectToken("UserSettingsData.UnlockedSpecials") is JArray jArray)
                    {
                        if (!jArray.Any(j => j.Value<string>() == Id))
                        {
                            jArray.Add(Id);
                        }
                    }
                }
                else
                {
                    json.SelectToken("UserSettingsData.UnlockedSpecials[?(@=='" + Id + "')]")?.Remove();
                }

                OnSetAccountProperty(value);
                RaisePropertyChanged(nameof(IsAccountPurchaseableSpecialUnlocked));
            }
        }

        /// <summary>
        /// Same pattern, limited to season rewards, against UserSettingsData.UnlockedSeasonRewards.
        /// </summary>
        public bool IsAccountSeasonRewardUnlocked
        {
            get
            {
                if (!IsFamiliar || !IsSeasonReward)
                {
                    return false;
                }

                return Global.AccountContainer?.GetJsonObject()?.SelectToken("UserSettingsData.UnlockedSeasonRewards[?(@=='" + Id + "')]") is not null;
            }
            set
            {
                if (!IsFamiliar || !IsSeasonReward)
                {
                    return;
                }

                var json = Global.AccountContainer?.GetJsonObject();

                if (json is null)
                {
                    return;
                }

                if (value)
                {
                    if (json.SelectToken("UserSettingsData.UnlockedSeasonRewards") is JArray jArray)
                    {
                        if (!jArray.Any(j => j.Value<string>() == Id))
                        {
                            jArray.Add(Id);
                        }
                    }
                }
                else
                {
                    json.SelectToken("UserSettingsData.UnlockedSeasonRewards[?(@=='" + Id + "')]")?.Remove();
                }

                OnSetAccountProperty(value);
                RaisePropertyChanged(nameof(IsAccountSeasonRewardUnlocked));
            }
        }

        /// <summary>
        /// Same pattern, limited to twitch rewards, but keyed by TwitchId rather than Id.
        /// </summary>
        public bool IsAccountTwitchRewardUnlocked
        {
            get
            {
                if (!IsFamiliar || !IsTwitchReward)
                {
                    return false;
                }

                return Global.AccountContainer?.GetJsonObject()?.SelectToken("UserSettingsData.UnlockedTwitchRewards[?(@=='" + TwitchId + "')]") is not null;
            }
            set
            {
                if (!IsFamiliar || !IsTwitchReward)
                {
                    return;
                }

                var json = Global.AccountContainer?.GetJsonObject();

                if (json is null)
                {
                    return;
                }

                if (value)
                {
                    if (json.SelectToken("UserSettingsData.UnlockedTwitchRewards") is JArray jArray)
                    {
                        if (!jArray.Any(j => j.Value<string>() == TwitchId))
                        {
                            jArray.Add(TwitchId);
                        }
                    }
                }
                else
                {
                    json.SelectToken("UserSettingsData.UnlockedTwitchRewards[?(@=='" + TwitchId + "')]")?.Remove();
                }

                OnSetAccountProperty(value);
                RaisePropertyChanged(nameof(IsAccountTwitchRewardUnlocked));
            }
        }

        /// <summary>
        /// IsProduct is checked first, so the dynamic Data member is read only for products.
        /// </summary>
        public bool IsBaseBuilding => IsProduct && Data.IsBaseBuilding;
        #endregion
    

        /// <summary>
        /// Bare-id wrapper: Data stays null, every kind flag is false and InventoryType is null, so
        /// the item is unfamiliar and most flags read false.
        /// </summary>
        public ItemWrapper(string id)
        {
            Id = id;
            SetInternationalizationProperties();
        }

        public ItemWrapper(Product product)
        {
            Data = product;
            // GetId reads Data, so Data must be assigned before this line.
            Id = GetId();
            IsFamiliar = true;
            IsProduct = true;
            InventoryType = InventoryTypeEnum.Product;
            SetInternationalizationProperties();
        }

        public ItemWrapper(Substance substance)
        {
            Data = substance;
            Id = GetId();
            IsFamiliar = true;
            IsSubstance = true;
            InventoryType = InventoryTypeEnum.Substance;
            SetInternationalizationProperties();
        }

        public ItemWrapper(Technology technology)
        {
            Data = technology;
            Id = GetId();
            // Only technologies get an owner; every other wrapper keeps the default None.
            InventoryOwner = Data.Category;
            IsFamiliar = true;
            IsTechnology = true;
            InventoryType = InventoryTypeEnum.Technology;
            SetInternationalizationProperties();
        }

        public dynamic? Data { get; }

        public string Id { get; }

        public bool IsFamiliar { get; }

        public bool IsProduct { get; }

        public bool IsSubstance { get; }

        public bool IsTechnology { get; }

        public InventoryTypeEnum? InventoryType { get; }

        public TechnologyCategoryEnum InventoryOwner { get; protected set; } =
            TechnologyCategoryEnum.None;


        /// <summary>
        /// Compares the item's expedition mission and tier with the current community mission.
        /// Example for an item at mission 5, tier 2: current mission 5 tier 2 returns its
        /// percentage, mission 5 tier 3 returns 100, mission 5 tier 1 returns 0, mission 6 returns
        /// 100, mission 4 returns 0. An empty mission result returns 0.
        /// </summary>
        private int GetCommunityMissionResearchProgress()
        {
            if (!IsPurchaseableSpecial ||
                !Global.GetCommunityMission().Any())
            {
                return 0;
            }

            var communityMission = Global.GetCommunityMission();

            if (communityMission["missionId"] == Data.PurchaseableSpecialData.Mission)
            {
                if (communityMission["currentTier"] == Data.PurchaseableSpecialData.Tier)
                {
                    return communityMission["percentage"];
                }

                return communityMission["currentTier"] > Data.PurchaseableSpecialData.Tier
                    ? 100
                    : 0;
            }

            return communityMission["missionId"] > Data.PurchaseableSpecialData.Mission
                ? 100
                : 0;
        }

        /// <summary>
        /// Drops everything from the first '#', so "FOO#12" becomes "FOO"; a null Data falls back
        /// to "^".
        /// </summary>
        private string GetId()
        {
            return Data?.Id.Split('#')[0] ?? "^";
        }

        public override string ToString()
        {
            return $"{nameof(ItemWrapper)} {Data?.GetType().Name} {Id}";
        }

        /// <summary>
        /// Only learnable items are looked up; everything else reads as unknown.
        /// </summary>
        public bool IsKnown
        {
            get
            {
                if (IsLearnable)
                {
                    var json = Global.SaveContainer.GetJsonObject();

                    switch (InventoryType)
                    {
                        case InventoryTypeEnum.Product:
                            // Specials are tracked in KnownSpecials, other products in
                            // KnownProducts.
                            return IsSpecial
                                ? json.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownSpecials[?(@=='" + Id + "')]").Any()
                                : json.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownProducts[?(@=='" + Id + "')]").Any();

                        // This guarded case must stay above the plain Technology case, which would
                        // otherwise catch glyphs too.
                        case InventoryTypeEnum.Technology when IsPortalGlyph:
                            var index = int.Parse(Id[ITEM_ID_PORTAL.Length..]) - 1;
                            // KnownPortalRunes is one integer used as a bit field; if the token is
                            // missing, the null chain ends in false.
                            return json
                                .SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownPortalRunes")?
                                .Value<int>()
                                .ToBitArray()?[index] == true;

                        case InventoryTypeEnum.Technology:
                            return json.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownTech[?(@=='" + Id + "')]").Any();
                    }
                }

                return false;
            }

            // Setting an item that is not learnable does nothing, not even a notification.
            set
            {
                if (IsLearnable)
                {
                    var json = Global.SaveContainer.GetJsonObject();

                    switch (InventoryType)
                    {
                        case InventoryTypeEnum.Product:

                            // && binds tighter than ||, so this is (not special, season or twitch
                            // reward) or (base building whose name lacks "FIREWORK").
                            if (IsSpecial is false && IsSeasonReward is false && IsTwitchReward is false ||
                                IsBaseBuilding && !Data.Name.Contains("FIREWORK"))
                            {
                                if (value)
                                {
                                    (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownProducts") as JArray)?.Add(Id);
                                }
                                else
                                {
                                    // Results are copied with ToArray before removal so the JSON
                                    // is not modified while the query is still enumerating it;
                                    // every matching entry is removed.
                                    foreach (var entry in json
                                                 .SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownProducts[?(@=='" + Id + "')]")
                                                 .ToArray())
                                    {
                                        entry.Remove();
                                    }
                                }
                            }

                            if (IsSpecial)
                            {
                                if (value)
                                {
                                    // Raises the save's ShopNumber and ShopTier to at least this
                                    // special's mission and tier, keeping higher values. Example:
                                    // ShopNumber 3 with mission 2 stays 3; ShopTier 1 with tier 4
                                    // becomes 4. SpecialTier is null for tier 0, so such specials
                                    // skip this.
                                    if (SpecialResearch > 0 && SpecialTier > 0)
                                    {
                                        var tmpShopNumber = json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.ShopNumber")?.Value<int>() ?? 0;
                                        var tmpShopTier = json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.ShopTier")?.Value<int>() ?? 0;
                                        // The checked casts throw OverflowException if a mission
                                        // or tier exceeds int range.
                                        json[Global.SaveContainerContext]["PlayerStateData"]["ShopNumber"] = Math.Max(tmpShopNumber, checked((int)SpecialResearch.Value));
                                        json[Global.SaveContainerContext]["PlayerStateData"]["ShopTier"] = Math.Max(tmpShopTier, checked((int)SpecialTier.Value));
                                    }

                                    (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownSpecials") as JArray)?.Add(Id);
                                }
                                else
                                {
                                    foreach (var entry in json
                                                 .SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownSpecials[?(@=='" + Id + "')]")
                                                 .ToArray())
                                    {
                                        entry.Remove();
                                    }
                                }
                            }

                            // The redeemed setter calls IsKnown after adding its entry, so the
                            // guard below keeps that round trip from adding the same id twice.
                            if (IsSeasonReward)
                            {
                                if (value)
                                {
                                    // IsSeasonRewardRedeemed may have added it already.
                                    if (!IsSeasonRewardRedeemed)
                                    {
                                        (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.RedeemedSeasonRewards") as JArray)?.Add(Id);
                                    }
                                }
                                else
                                {
                                    foreach (var entry in json
                                                 .SelectTokens(Global.SaveContainerContext + ".PlayerStateData.RedeemedSeasonRewards[?(@=='" + Id + "')]")
                                                 .ToArray())
                                    {
                                        entry.Remove();
                                    }
                                }
                            }

                            // Twitch rewards are stored by TwitchId, matching the redeemed
                            // setter's key.
                            if (IsTwitchReward)
                            {
                                if (value)
                                {
                                    // IsTwitchRewardRedeemed may have added it already.
                                    if (!IsTwitchRewardRedeemed)
                                    {
                                        (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.RedeemedTwitchRewards") as JArray)?.Add(TwitchId);
                                    }
                                }
                                else
                                {
                                    foreach (var entry in json
                                                 .SelectTokens(Global.SaveContainerContext + ".PlayerStateData.RedeemedTwitchRewards[?(@=='" + TwitchId + "')]")
                                                 .ToArray())
                                    {
                                        entry.Remove();
                                    }
                                }
                            }

                            // A reward that is not a string becomes null through 'as' and counts
                            // as no reward; otherwise the product's own Id, not the reward value,
                            // is written to KnownTech.
                            if (NON_TECH_REWARD.Contains(Data.RewardOnSpecialPurchase as string) == false)
                            {
                                if (value)
                                {
                                    (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownTech") as JArray)?.Add(Id);
                                }
                                else
                                {
                                    foreach (var entry in json
                                                 .SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownTech[?(@=='" + Id + "')]")
                                                 .ToArray())
                                    {
                                        entry.Remove();
                                    }
                                }
                            }

                            break;

                        // Example: Id "^MAINT_PORTAL3" toggles bit 2 and writes the integer back;
                        // a missing KnownPortalRunes token leaves the save unchanged.
                        case InventoryTypeEnum.Technology when IsPortalGlyph:
                            var index = int.Parse(Id[ITEM_ID_PORTAL.Length..]) - 1;
                            var bits = json
                                .SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownPortalRunes")?
                                .Value<int>()
                                .ToBitArray();
                            // Also guards the null result of the null-conditional chain, so
                            // nothing is written when the token is absent.
                            if (bits is { Length: > 0 })
                            {
                                bits[index] = value;
                                json[Global.SaveContainerContext]["PlayerStateData"]["KnownPortalRunes"] = bits.ToInteger();
                            }

                            break;

                        case InventoryTypeEnum.Technology:

                            if (value)
                            {
                                (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownTech") as JArray)?.Add(Id);
                            }
                            else
                            {
                                foreach (var entry in json
                                             .SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownTech[?(@=='" + Id + "')]")
                                             .ToArray())
                                {
                                    entry.Remove();
                                }
                            }

                            break;
                    }

                    // Reached for every learnable kind, even when no branch above changed the
                    // JSON.
                    OnSetSaveProperty(value);
                    RaisePropertyChanged(nameof(IsKnown));
                }
            }
        }

        /// <summary>
        /// Precedence: (craftable non-procedural product) or special, or technology that is either
        /// non-procedural and outside the Maintenance category, or a portal glyph.
        /// </summary>
        public bool IsLearnable => IsProduct && Data.IsCraftable && !Data.IsProcedural || IsSpecial || (IsTechnology && (!IsProcedural && !CategoryRaw.Equals(MAINTENANCE, StringComparison.OrdinalIgnoreCase) || IsPortalGlyph));

        /// <summary>
        /// Glyphs are technologies flagged IsPortalGlyph; they are learned through the
        /// KnownPortalRunes bit field instead of KnownTech.
        /// </summary>
        public bool IsPortalGlyph => IsTechnology && Data?.IsPortalGlyph == true;

        /// <summary>
        /// Uses the record's IsSpecial flag, unlike IsSpecial below, which uses the trade category.
        /// </summary>
        public bool IsPurchaseableSpecial => IsProduct && Data?.IsSpecial == true;

        /// <summary>
        /// Stored in the save rather than the account data, under
        /// PlayerStateData.SeenBaseBuildingObjects, with the same no-duplicate rule as the account
        /// setters.
        /// </summary>
        public bool IsSeenBaseBuildingObject
        {
            get
            {
                JObject saveData = Global.SaveContainer.GetJsonObject();
                return saveData != null && IsFamiliar && saveData.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.SeenBaseBuildingObjects[?(@=='" + Id + "')]").Any();
            }

            set
            {
                if (!IsFamiliar)
                    return;

                JObject saveData = Global.SaveContainer.GetJsonObject();

                if (value is true)
                {
                    if (saveData.SelectToken(Global.SaveContainerContext + ".PlayerStateData.SeenBaseBuildingObjects") is JArray list && !list.Any((JToken j) => j.Value<string>() == Id))
                        list.Add(Id);
                }
                else
                {
                    foreach (JToken jtoken in saveData.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.SeenBaseBuildingObjects[?(@=='" + Id + "')]").ToArray())
                        jtoken.Remove();
                }

                OnSetSaveProperty(value);
            RaisePropertyChanged(nameof(IsSeenBaseBuildingObject));
            }
        }

        /// <summary>
        /// Specials are products whose trade category is exactly "SpecialShop".
        /// </summary>
        public bool IsSpecial => IsProduct && Data.TradeCategory == "SpecialShop";

        public bool IsSeasonReward => IsProduct && Data?.IsSeasonReward == true;

        /// <summary>
        /// The setter adds or removes the id in RedeemedSeasonRewards and then sets IsKnown to the
        /// same value. IsKnown then sees the entry already present and skips its own add.
        /// </summary>
        public bool IsSeasonRewardRedeemed
        {
            get => IsSeasonReward && Global.SaveContainer?.GetJsonObject()?.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.RedeemedSeasonRewards[?(@=='{Id}')]")
                .Any() == true;
            set
            {
                var jObject = Global.SaveContainer.GetJsonObject();
                if (value)
                {
                    (jObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.RedeemedSeasonRewards") as JArray)?.Add(Id);
                }
                else
                {
                    var tokens = jObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.RedeemedSeasonRewards[?(@=='{Id}')]").ToArray();
                    foreach (var token in tokens)
                    {
                        token.Remove();
                    }
                }

                // IsKnown is a no-op for items that are not learnable, so only the redeemed array
                // changes for those.
                IsKnown = value;
                RaisePropertyChanged(nameof(IsKnown));
                RaisePropertyChanged(nameof(IsSeasonRewardRedeemed));
            }
        }

        public bool IsTwitchReward => IsProduct && Data?.IsTwitchReward == true;

        /// <summary>
        /// Mirrors IsSeasonRewardRedeemed, keyed by TwitchId in RedeemedTwitchRewards.
        /// </summary>
        public bool IsTwitchRewardRedeemed
        {
            get => IsTwitchReward && Global.SaveContainer?.GetJsonObject()?.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.RedeemedTwitchRewards[?(@=='{TwitchId}')]")
                .Any() == true;
            set
            {
                var jObject = Global.SaveContainer.GetJsonObject();
                if (value)
                {
                    (jObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.RedeemedTwitchRewards") as JArray)?.Add(TwitchId);
                }
                else
                {
                    var tokens = jObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.RedeemedTwitchRewards[?(@=='{TwitchId}')]").ToArray();
                    foreach (var token in tokens)
                    {
                        token.Remove();
                    }
                }

                IsKnown = value;
                RaisePropertyChanged(nameof(IsKnown));
                RaisePropertyChanged(nameof(IsTwitchRewardRedeemed));
            }
        }

        public bool IsWiki
        {
            // Unfamiliar items never have a wiki entry; glyphs always do; products depend on
            // WikiCategory, substances and technologies on IsWikiEnabled.
            get => IsFamiliar
                ? IsPortalGlyph || (IsProduct && !Data.WikiCategory.ToString().Equals(WIKI_DISABLED)) || ((IsSubstance || IsTechnology) && Data.IsWikiEnabled)
                : false;
        }

        public string Category
        {
            get => _category;
            private set => SetProperty(ref _category, value);
        }

        public string CategoryWiki
        {
            get => _categoryWiki;
            private set => SetProperty(ref _categoryWiki, value);
        }

        public string Name
        {
            get => _name;
            private set => SetProperty(ref _name, value);
        }
    

        /* Seasons. */

        public long? SeasonStage
            => Data?.UnlockableSeasonRewardData?.Stage > 0
            ? Data?.UnlockableSeasonRewardData?.Stage
            : 6;

        public long? Season
            => Data?.UnlockableSeasonRewardData?.Season;

        /* Expeditions. */

        public long? SpecialResearch
            => Data?.PurchaseableSpecialData?.Mission;

        public long? SpecialTier
            => Data?.PurchaseableSpecialData?.Tier > 0
            ? Data?.PurchaseableSpecialData?.Tier
            : null;

        /* Twitch. */

        public long? TwitchCampaign
            => Data?.UnlockableTwitchRewardData?.Campaign;

        public long? TwitchDay
            => Data?.UnlockableTwitchRewardData?.Day;

        public long? TwitchDuration
            => Data?.UnlockableTwitchRewardData?.Duration;
    

        /// <summary>
        /// Called by every constructor after the kind flags are set, since the keys chosen here
        /// depend on them. For unfamiliar items CategoryWiki is left unassigned and Name is the raw
        /// id.
        /// </summary>
        public override void SetInternationalizationProperties()
        {
            if (IsFamiliar)
            {
                Category = StaticI18N.GetTranslation(Data.Category.ToString());
                CategoryWiki = IsWiki ? StaticI18N.GetTranslation(IsPortalGlyph ? "Glyph" : IsProduct ? Data.WikiCategory.ToString() : IsSubstance ? "Substance" : IsTechnology ? "Technology" : string.Empty) : string.Empty;
                // An empty or null record name falls back to the id instead of a translation.
                Name = !string.IsNullOrEmpty(Data.Name) ? StaticI18N.GetTranslation(Data.Name) : Id;
            }
            else
            {
                Category = StaticI18N.GetTranslation(I18N_UNKNOWN);
                Name = Id;
            }
        }

        /// <summary>
        /// Products and substances always qualify; a technology only when procedural, when its
        /// BaseStat is "Unspecified", or when its id is exactly the obsolete marker.
        /// </summary>
        public bool CanInstallMultiple { get => IsProduct || IsSubstance || (IsTechnology && (IsProcedural || string.Equals(Data.BaseStat.ToString(), UNSPECIFIED, StringComparison.OrdinalIgnoreCase) || Id.Equals(ITEM_OBSOLETE, StringComparison.Ordinal))); }

        // Properties ------------------------------------------------------------------------

        public bool IsChargeable =>
            (bool)(IsSubstance || (IsProduct && Data.StackMultiplier > 0) ||
                   IsTechnology && Data.IsChargeable);

        /// <summary>
        /// Either flag alone marks the item procedural; substances and unfamiliar items are never
        /// procedural.
        /// </summary>
        public bool IsProcedural => IsProceduralProduct || IsProceduralTechnology;

        public bool IsProceduralProduct => IsProduct && Data.IsProcedural;

        public bool IsProceduralTechnology => IsTechnology && Data.IsProcedural;

        /// <summary>
        /// Unfamiliar items report the name of the transparent system color.
        /// </summary>
        public string Color => IsFamiliar ? Data.Colour : System.Drawing.Color.Transparent.Name;

        /// <summary>
        /// Procedural technologies report "Procedural" instead of their category, so the
        /// Maintenance check in IsLearnable does not match them.
        /// </summary>
        public string CategoryRaw =>
            IsFamiliar
                ? IsProceduralTechnology
                    ? I18N_PROCEDURAL
                    : Data.Category.ToString()
                : "Unknown";

        /// <summary>
        /// Checks run in order: technology, then settlement inventory, then substance, then other
        /// products. Technologies return their charge amount or 0; a waypoint save gives products
        /// 10 times their stack multiplier, so a multiplier of 5 gives 50; unfamiliar items return
        /// 0.
        /// </summary>
        public long GetMaxAmount(Inventory inventory)
        {
            if (IsFamiliar)
            {
                if (IsTechnology)
                {
                    return Data.IsChargeable ? Data.ChargeAmount : 0;
                }
                else if (inventory is not null && inventory.OwnerEnum == NomNom.Enums.TechnologyCategoryEnum.Settlement)
                {
                    // Any non-technology item in a settlement inventory is capped by the
                    // settlement production limit, whether it is a substance or a product.
                    return Global.GetDatabase().Globals.Settlements.MaxProductionSlotUnits;
                }
                else if (IsSubstance)
                {
                    return Global.GetDatabase().Globals.Inventories.MaxAmountLimit;
                }
                else
                {
                    return Global.SaveContainer.IsVersion400Waypoint
                        ? 10 * Data.StackMultiplier
                        : Global.GetDatabase().Globals.Inventories.MaxAmountLimit;

                }
            }

            return 0;
        }

        /// <summary>
        /// Technologies start at 0, other familiar items at 1, and -1 marks an unfamiliar item.
        /// </summary>
        public long GetMinAmount()
        {
            return IsFamiliar
                ? IsTechnology ? 0 : 1
                : -1;
        }
    

        /// <summary>
        /// Recursively flattens the recipe into items that have no requirements of their own,
        /// multiplying amounts at each level. Example: 2 of A, where A needs 3 B and 1 C, gives {B:
        /// 6, C: 2}; intermediate ids such as A are not in the result.
        /// </summary>
        public Dictionary<string, long> GetRequirementsBaseIngredients()
        {
            var ret = new Dictionary<string, long>();

            foreach (var req in Data.Requirements)
            {
                var reqItem = Global.GetItem(req.Id);

                // The nested totals are per unit of the ingredient, so each is scaled by this
                // requirement's amount before merging.
                if (reqItem.HasRequirements)
                {
                    foreach (var nestedIngredient in reqItem.GetRequirementsBaseIngredients())
                    {
                        if (ret.ContainsKey(nestedIngredient.Key))
                        {
                            ret[nestedIngredient.Key] += req.Amount * nestedIngredient.Value;
                        }
                        else
                        {
                            ret.Add(nestedIngredient.Key, req.Amount * nestedIngredient.Value);
                        }
                    }

                    continue;
                }

                // An ingredient reached through several recipe paths has its amounts summed into
                // one entry.
                if (ret.ContainsKey(req.Id))
                {
                    ret[req.Id] += req.Amount;
                }
                else
                {
                    ret.Add(req.Id, req.Amount);
                }
            }

            return ret;
        }
    
    }
}
