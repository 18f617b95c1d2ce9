namespace NomNom.Models
{
    public partial class ItemWrapper : ModelsBase
    {
        /* Seasons. */

        public long? SeasonStage
            => Data?.UnlockableSeasonRewardData?.Stage > 0
            ? Data?.UnlockableSeasonRewardData?.Stage
            : 6;

        /// <summary>
        /// No fallback here, unlike SeasonStage: this is null when the season reward data is
        /// absent.
        /// </summary>
        public long? Season
            => Data?.UnlockableSeasonRewardData?.Season;

        /* Expeditions. */

        public long? SpecialResearch
            => Data?.PurchaseableSpecialData?.Mission;

        /// <summary>
        /// Zero or negative tiers read as null, the same as when the special data is absent.
        /// </summary>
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
    }
}
