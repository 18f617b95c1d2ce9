/*
 * Defines translation keys for the game's settlement texts as string constants, each with a value
 * equal to its own name.
 */
namespace NomNom.Models.Database.Locale
{
    /// <summary>
    /// Translation keys of the game's texts that the models name.
    /// </summary>
    public static class LocaleAccessor
    {
        /// <summary>
        /// Being const, each value is copied into callers at compile time, so changing one requires
        /// rebuilding them.
        /// </summary>
        public const string UI_SETTLEMENT_LABEL = "UI_SETTLEMENT_LABEL";
        public const string UI_SETTLEMENT_STAT_ALERT = "UI_SETTLEMENT_STAT_ALERT";
        public const string UI_SETTLEMENT_STAT_DEBT = "UI_SETTLEMENT_STAT_DEBT";
        public const string UI_SETTLEMENT_STAT_HAPPINESS = "UI_SETTLEMENT_STAT_HAPPINESS";
        public const string UI_SETTLEMENT_STAT_POP = "UI_SETTLEMENT_STAT_POP";
        public const string UI_SETTLEMENT_STAT_PRODUCTION = "UI_SETTLEMENT_STAT_PRODUCTION";
        public const string UI_SETTLEMENT_STAT_SENTINELS = "UI_SETTLEMENT_STAT_SENTINELS";
        public const string UI_SETTLEMENT_STAT_UPKEEP = "UI_SETTLEMENT_STAT_UPKEEP";
    }
}
