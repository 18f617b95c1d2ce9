using Newtonsoft.Json;

namespace NomNom.Models.Database
{
    public class Title
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// May hold %NAME%, replaced by the player's name.
        /// </summary>
        [JsonProperty("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Shown while locked; may hold %NUM%, replaced by UnlockedByStatValue.
        /// </summary>
        [JsonProperty("UnlockDescription")]
        public string UnlockDescription { get; set; }

        /// <summary>
        /// Shown once unlocked; may hold %NUM%.
        /// </summary>
        [JsonProperty("AlreadyUnlockedDescription")]
        public string AlreadyUnlockedDescription { get; set; }

        /// <summary>
        /// Key of the LeveledStats entry that unlocks the title.
        /// </summary>
        [JsonProperty("UnlockedByStat")]
        public string UnlockedByStat { get; set; }

        [JsonProperty("UnlockedByStatValue")]
        public long UnlockedByStatValue { get; set; }
    }

    public class Wiki
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("Icon")]
        public string Icon { get; set; }
    }
}
