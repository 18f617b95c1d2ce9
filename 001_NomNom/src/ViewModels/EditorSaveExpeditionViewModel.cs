/*
 * Reads the current expedition (season) from the loaded save and exposes its number, remix,
 * final-reward flag, start and end times, localized name and milestone list for binding. Every
 * read goes through JObject, which fetches the save's JSON anew. Season values try
 * CommonStateData.SeasonData first and fall back to PlayerStateData.SeasonalData. The constructor
 * fills the milestone list and the name only when one of those two objects exists; otherwise the
 * list stays empty and SeasonName stays null.
 */
using Newtonsoft.Json.Linq;
using NomNom.Models;
using System.Collections.ObjectModel;

namespace NomNom.ViewModels
{
    public class EditorSaveExpeditionViewModel : ModelsBase
    {
        private static JObject JObject => Global.SaveContainer.GetJsonObject();
        private static JObject JObjectSeason => JObject.SelectToken("CommonStateData.SeasonData") as JObject;
        private static JObject JObjectSeasonal => JObject.SelectToken("PlayerStateData.SeasonalData") as JObject;

        /// <summary>
        /// -1 stands for a save that has neither season object, or no SeasonNumber in either of
        /// them.
        /// </summary>
        public int SeasonNumber => JObjectSeason?.SelectToken("SeasonNumber")?.Value<int>() ?? JObjectSeasonal?.SelectToken("SeasonNumber")?.Value<int>() ?? -1;
        public int RemixNumber => JObjectSeason?.SelectToken("RemixNumber")?.Value<int>() ?? JObjectSeasonal?.SelectToken("RemixNumber")?.Value<int>() ?? -1;
        public string SeasonName { get; private set; }
        public bool HasCollectedFinalReward
        {
            get => JObject.SelectToken("CommonStateData.SeasonState.HasCollectedFinalReward")?.Value<bool>() ?? false;
            // Writes straight into the save JSON through the indexer chain, which needs
            // CommonStateData.SeasonState to exist.
            set => OnSetSaveProperty(JObject["CommonStateData"]["SeasonState"]["HasCollectedFinalReward"] = value);
        }
        public DateTime StartTime
        {
            get
            {
                var time = JObjectSeason?.SelectToken("StartTimeUTC")?.Value<long>() ?? JObjectSeasonal?.SelectToken("StartTimeUTC")?.Value<long>() ?? 0;
                // The stored value counts seconds since the Unix epoch in UTC, so a missing value
                // of 0 becomes 1 January 1970 00:00 UTC, shown in local time.
                return DateTimeOffset.FromUnixTimeSeconds(time).ToLocalTime().DateTime;
            }
        }
        public DateTime EndTime
        {
            get
            {
                var time = JObjectSeason?.SelectToken("EndTimeUTC")?.Value<long>() ?? JObjectSeasonal?.SelectToken("EndTimeUTC")?.Value<long>() ?? 0;
                return DateTimeOffset.FromUnixTimeSeconds(time).ToLocalTime().DateTime;
            }
        }
        public ObservableCollection<ExpeditionMilestone> Collection { get; } = [];

        public EditorSaveExpeditionViewModel()
        {
            if (JObjectSeason is null && JObjectSeasonal is null)
                return;

            BuildCollection();
            SetInternationalizationProperties();
        }

        private void BuildCollection()
        {
            Collection.Clear();
            var index = 0;
            // index counts across all stages, while StageIndex and MilestoneIndex come from each
            // token; two stages of three milestones each give indices 0 to 5.
            foreach (var token in (JObjectSeason ?? JObjectSeasonal).SelectTokens("Stages[*].Milestones[*]"))
            {
                var stageIndex = token.SelectToken("StageIndex").Value<int>();
                var milestoneIndex = token.SelectToken("MilestoneIndex").Value<int>();
                Collection.Add(new(index, stageIndex, milestoneIndex));
                index++;
            }
        }

        public override void SetInternationalizationProperties()
        {
            var season = JObjectSeason ?? JObjectSeasonal;
            var storedName = season?.SelectToken("SeasonName")?.Value<string>();
            // The first character of the stored name is dropped to form the translation key, so
            // "XNAME" gives "NAME"; a missing name gives an empty key.
            var key = storedName?[1..] ?? string.Empty;
            SeasonName = StaticI18N.GetTranslation(key);
        }
    }
}
