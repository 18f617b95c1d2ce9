using System;
using System.Linq;
using Humanizer;
using NomNom.Enums;
using NomNom.Extensions;
using Newtonsoft.Json.Linq;

namespace NomNom.Models;

public partial class ItemWrapper : ModelsBase
{
    /// <summary>
    /// Reads and writes the learned state directly in the save JSON. Items that are not learnable
    /// always read false, and setting them does nothing.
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
                        return IsSpecial
                            ? json.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownSpecials[?(@=='" + Id + "')]").Any()
                            : json.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.KnownProducts[?(@=='" + Id + "')]").Any();

                    // This case must come before the plain Technology case, which would otherwise
                    // catch portal glyphs first and make this one unreachable.
                    case InventoryTypeEnum.Technology when IsPortalGlyph:
                        // The digits after ITEM_ID_PORTAL are 1-based: a suffix of 1 reads bit 0
                        // and 16 reads bit 15. int.Parse throws if the suffix is not a number.
                        var index = int.Parse(Id[ITEM_ID_PORTAL.Length..]) - 1;
                        // A missing KnownPortalRunes token gives null, which compares unequal to
                        // true, so the glyph reads as unknown.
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

        set
        {
            if (IsLearnable)
            {
                var json = Global.SaveContainer.GetJsonObject();

                switch (InventoryType)
                {
                    case InventoryTypeEnum.Product:

                        // && binds tighter than ||, so non-firework base-building items are added
                        // to KnownProducts even when they are also specials or rewards.
                        if (IsSpecial is false && IsSeasonReward is false && IsTwitchReward is false ||
                            IsBaseBuilding && !Data.Name.Contains("FIREWORK"))
                        {
                            if (value)
                            {
                                (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownProducts") as JArray)?.Add(Id);
                            }
                            else
                            {
                                // ToArray takes a snapshot first so that removing tokens does not
                                // change the sequence while it is being iterated. Every duplicate
                                // entry is removed.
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
                                if (SpecialResearch > 0 && SpecialTier > 0)
                                {
                                    // A missing ShopNumber or ShopTier counts as 0.
                                    var tmpShopNumber = json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.ShopNumber")?.Value<int>() ?? 0;
                                    var tmpShopTier = json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.ShopTier")?.Value<int>() ?? 0;
                                    // Math.Max only ever raises the shop progress, and unlearning
                                    // never lowers it. checked throws OverflowException if the
                                    // value does not fit in an int.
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

                        if (IsSeasonReward)
                        {
                            if (value)
                            {
                                (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.RedeemedSeasonRewards") as JArray)?.Add(Id);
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

                        // Stream rewards are recorded under TwitchId, not Id.
                        if (IsTwitchReward)
                        {
                            if (value)
                            {
                                (json.SelectToken(Global.SaveContainerContext + ".PlayerStateData.RedeemedTwitchRewards") as JArray)?.Add(TwitchId);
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

                        // Products whose purchase reward is not in NON_TECH_REWARD are also added
                        // to or removed from KnownTech.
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

                    case InventoryTypeEnum.Technology when IsPortalGlyph:
                        var index = int.Parse(Id[ITEM_ID_PORTAL.Length..]) - 1;
                        var bits = json
                            .SelectToken(Global.SaveContainerContext + ".PlayerStateData.KnownPortalRunes")?
                            .Value<int>()
                            .ToBitArray();
                        // With no KnownPortalRunes token the save is left unchanged rather than a
                        // new field being created.
                        if (bits is { Length: > 0 })
                        {
                            bits[index] = value;
                            // The bits are packed back into a single integer, the same form the
                            // getter reads.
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

                // Raised after every write to a learnable item, even when nothing in the JSON
                // changed.
                RaisePropertyChanged(nameof(IsKnown));
            }
        }
    }
}
