using System.Collections.Generic;
using System.Linq;
using libNOM.collect;
using libNOM.io;
using Newtonsoft.Json.Linq;

namespace NomNom.Models
{
    public partial class ItemWrapper : ModelsBase
    {
        private const string I18N_PROCEDURAL = "Procedural";
        private const string I18N_UNKNOWN = "UNKNOWN";
        private const string ITEM_ID_PORTAL = "^MAINT_PORTAL";
        private const string ITEM_OBSOLETE = "^OBSOLETE";
        private const string MAINTENANCE = "Maintenance";
        private const string UNSPECIFIED = "Unspecified";
        private const string WIKI_DISABLED = "NotEnabled";

        private string _category;
        private string _categoryWiki;
        private string _name;

        #region Static properties
        public bool IsProduct { get; }
        public bool IsPurchaseableSpecial { get; }
        public bool IsSubstance { get; }
        public bool IsTechnology { get; }
        public bool IsSeasonReward { get; }
        public bool IsTwitchReward { get; }
        /// <summary>
        /// These are recomputed on every read, so each binding refresh calls
        /// GetCommunityMissionResearchProgress again.
        /// </summary>
        public int CommunityMissionResearchProgress => GetCommunityMissionResearchProgress();
        public string CommunityMissionResearchProgressPercentage => $"{GetCommunityMissionResearchProgress()}%";
        public dynamic Data { get; }
        /// <summary>
        /// When Data is null, null is passed to GetItemImage.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource Icon => (dynamic)Global.GetItemImage(Data?.Icon);
        public string Id { get; }
        public string TwitchId => Data?.UnlockableTwitchRewardData?.TwitchId;
        #endregion

        #region Dynamic properties
        public bool HasData => Data is not null;

        public bool IsAccountSeen
        {
            get
            {
                var json = Global.AccountContainer?.GetJsonObject();

                if (json is null || !IsFamiliar)
                {
                    return false;
                }

                // The checks run in order product, substance, technology. An item flagged as more
                // than one type only ever uses the first list that matches.
                var propertyName = IsProduct ? "SeenProducts" :
                                   IsSubstance ? "SeenSubstances" :
                                   IsTechnology ? "SeenTechnologies" :
                                   string.Empty;

                // The filter yields the matching string token, or null when the Id or the array is
                // absent, so absence reads as not seen.
                return json.SelectToken($"UserSettingsData.{propertyName}[?(@=='{Id}')]") is not null;
            }
            set
            {
                if (!IsFamiliar)
                {
                    return;
                }

                var json = Global.AccountContainer.GetJsonObject();

                var propertyName = IsProduct ? "SeenProducts" :
                                   IsSubstance ? "SeenSubstances" :
                                   IsTechnology ? "SeenTechnologies" :
                                   string.Empty;

                if (value)
                {
                    // If the array is missing or not a JArray, nothing is created. The
                    // notification below still runs with the requested value.
                    if (json.SelectToken($"UserSettingsData.{propertyName}") is JArray jArray)
                    {
                        // This keeps each Id at most once. Newtonsoft's SelectToken throws when a
                        // filter matches several tokens, so the getter and the removal depend on a
                        // single match.
                        if (!jArray.Any(j => j.Value<string>() == Id))
                        {
                            jArray.Add(Id);
                        }
                    }
                }
                else
                {
                    // Clearing an Id that isn't in the list is a no-op, because of the
                    // null-conditional Remove.
                    json.SelectToken($"UserSettingsData.{propertyName}[?(@=='{Id}')]")?.Remove();
                }

                // This runs for both true and false, even when the stored array did not change.
                OnSetAccountProperty(value);
                RaisePropertyChanged(nameof(IsAccountSeen));
            }
        }

        public bool IsAccountPurchaseableSpecialUnlocked
        {
            get
            {
                // Items that are not familiar, or are not purchaseable specials, always read as
                // locked, whatever the account data holds.
                if (!IsFamiliar || !IsPurchaseableSpecial)
                {
                    return false;
                }

                return Global.AccountContainer?.GetJsonObject()?.SelectToken("UserSettingsData.UnlockedSpecials[?(@=='" + Id + "')]") is not null;
            }
            set
            {
                // For the same items, writes are ignored and no change notification is raised.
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

        public bool IsAccountTwitchRewardUnlocked
        {
            get
            {
                if (!IsFamiliar || !IsTwitchReward)
                {
                    return false;
                }

                // Twitch rewards are stored by TwitchId, not by Id, so this lookup and the setter
                // below use TwitchId throughout.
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
        /// The &amp;&amp; stops evaluation before the dynamic member is looked up, so
        /// Data.IsBaseBuilding is only read for products.
        /// </summary>
        public bool IsBaseBuilding => IsProduct && Data.IsBaseBuilding;

        public bool IsFamiliar { get; }
        #endregion
    }
}
