using System;
using System.Collections.Generic;
using System.Linq;
using libNOM.io.Interfaces;
using libNOM.map;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;

namespace NomNom.Models
{
    public partial class ItemWrapper : ModelsBase
    {
        public bool IsSeasonReward => IsProduct && Data?.IsSeasonReward == true;

        public bool IsSeasonRewardRedeemed
        {
            // Without a loaded save the null chain yields null, so `== true` reports not redeemed.
            get => IsSeasonReward && Global.SaveContainer?.GetJsonObject()?.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.RedeemedSeasonRewards[?(@=='{Id}')]")
                .Any() == true;
            set
            {
                // The setter needs a loaded save; unlike the getter it has no null guard.
                var jObject = Global.SaveContainer.GetJsonObject();
                if (value)
                {
                    (jObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.RedeemedSeasonRewards") as JArray)?.Add(Id);
                }
                else
                {
                    // Materialise the matches first, because removing tokens while the lazy query
                    // is still running would disturb it; every matching entry is removed,
                    // duplicates included.
                    var tokens = jObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.RedeemedSeasonRewards[?(@=='{Id}')]").ToArray();
                    foreach (var token in tokens)
                    {
                        token.Remove();
                    }
                }

                // IsKnown follows the redeemed flag even when the reward array is absent and
                // nothing was written.
                IsKnown = value;
                RaisePropertyChanged(nameof(IsKnown));
                RaisePropertyChanged(nameof(IsSeasonRewardRedeemed));
            }
        }

        public bool IsTwitchReward => IsProduct && Data?.IsTwitchReward == true;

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
                    // Twitch entries are keyed by TwitchId, not Id.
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
            // Unfamiliar items never have a wiki page; products count unless their category is
            // WIKI_DISABLED.
            get => IsFamiliar
                ? IsPortalGlyph || (IsProduct && !Data.WikiCategory.Equals(WIKI_DISABLED)) || ((IsSubstance || IsTechnology) && Data.IsWikiEnabled)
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

        public InventoryTypeEnum? InventoryType { get; }
    }
}
