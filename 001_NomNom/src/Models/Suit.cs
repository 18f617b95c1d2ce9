/*
 * Exposes the player's exosuit energy, health and shield values from the loaded save JSON, and
 * derives a maximum health from installed technology. Each value getter reads the document under
 * Global.SaveContainerContext.PlayerStateData on every call. Each setter writes the new value in
 * place, passes the written token to OnSetSaveProperty, then raises change notification. The
 * constructor calls FillInventories, which registers the exosuit inventories whose slots HealthMax
 * later counts. Powerglove state and icon are looked up by item id.
 */
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using NomNom.Extensions;

namespace NomNom.Models
{
    public class Suit : InventoryModelsBase
    {
        private const string ITEM_ATLASSUIT = "^ATLASSUIT";
        private const string ITEM_POWERGLOVE = "^POWERGLOVE";
        private const string ITEM_STARSUIT = "^STARSUIT";
        private const string ITEM_UP_SHLD1 = "^UP_SHLD1";
        private const string ITEM_UP_SHLD2 = "^UP_SHLD2";
        private const string ITEM_UP_SHLD3 = "^UP_SHLD3";
        private const string ITEM_UP_SHLD4 = "^UP_SHLD4";
        private const string ITEM_UP_SHLDX = "^UP_SHLDX";
        private const string ITEM_UP_SNSUIT = "^UP_SNSUIT";

        /// <summary>
        /// The save document is fetched on each access rather than cached in a field.
        /// </summary>
        private static JObject JObject => Global.SaveContainer.GetJsonObject();

        public Suit()
        {
            FillInventories();
        }

        //
        // Energy
        //

        public int Energy {
            get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Energy")!.Value<int>();
            set {
                // The assignment expression evaluates to the JToken stored in the save, so that
                // token is what OnSetSaveProperty receives.
                OnSetSaveProperty(JObject[Global.SaveContainerContext]!["PlayerStateData"]!["Energy"] = value);
                RaisePropertyChanged(nameof(Energy));
            }
        }

        //
        // Health
        //

        public int Health {
            get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Health")!.Value<int>();
            set {
                OnSetSaveProperty(JObject[Global.SaveContainerContext]!["PlayerStateData"]!["Health"] = value);
                RaisePropertyChanged(nameof(Health));
            }
        }

        public int HealthMax {
            get {
				// Base health numbers come from the game database, not from the save.
				var suit = Global.SaveContainerWrapper.Database.Globals.Suit.Health;

                // Each slot holding a matching technology counts once, so the same technology in
                // two slots adds two steps.
                var atlasSuitSlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_ATLASSUIT).Count();
                var starSuitSlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_STARSUIT).Count();

                var shld1SlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_UP_SHLD1).Count();
                var shld2SlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_UP_SHLD2).Count();
                var shld3SlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_UP_SHLD3).Count();
                var shld4SlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_UP_SHLD4).Count();
                var shldxSlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_UP_SHLDX).Count();

                var snSuitSlotsCount = Inventories.GetAllSlotsWithTechnology(ITEM_UP_SNSUIT).Count();

				// Assigning to long without a cast means both operands are integral, so this
				// division truncates; with 100 default hit points over 4 default containers each
				// step is 25.
				long hitPerGrowth = suit.DefaultHitPoints / suit.DefaultHealthContainers;

				// get the maximum health to trim
				var maxHealth = hitPerGrowth * suit.MaxHealthContainers;

				// With 25 per step, 100 default hit points, 3 matching slots and 8 max containers:
				// 100 + 25 × 3 = 175, capped at 25 × 8 = 200, giving 175.
				var totalHealth = suit.DefaultHitPoints +
                                    hitPerGrowth  *
                                    (atlasSuitSlotsCount +
                                     starSuitSlotsCount +
                                     shld1SlotsCount +
                                     shld2SlotsCount +
                                     shld3SlotsCount +
                                     shld4SlotsCount +
                                     shldxSlotsCount +
                                     snSuitSlotsCount);

                // The cap is applied before narrowing back to int.
                return (int)Math.Min(totalHealth, maxHealth);
            }
        }

        //
        // Shield
        //

        public int Shield {
            get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Shield")!.Value<int>();
            set {
                OnSetSaveProperty(JObject[Global.SaveContainerContext]!["PlayerStateData"]!["Shield"] = value);
                RaisePropertyChanged(nameof(Shield));
            }
        }

        //
        // Powerglove
        //

        public bool IsTechInstalledPowerglove => GetIsTechInstalled(ITEM_POWERGLOVE);

        /// <summary>
        /// Null when the item id is not found in Global.
        /// </summary>
        public BitmapSource? IconPowerglove => Global.GetItem(ITEM_POWERGLOVE)?.Icon;

        protected override void FillInventories()
        {
            // Each pair supplies two names per inventory to AddToInventories; the first two are
            // always registered.
            var tuples = new List<(string map, string io)> {
                ("Exosuit", "Inventory"),
                ("ExosuitTechOnly", "Inventory_TechOnly"),
            };

            // The cargo inventory is only registered when the save is not IsVersion400Waypoint.
            if (!Global.SaveContainer.IsVersion400Waypoint)
            {
                tuples.Add(("ExosuitCargo", "Inventory_Cargo"));
            }

            AddToInventories<InventorySuit>(tuples);
        }

        /// <summary>
        /// Nothing here depends on translated text, so this is a no-op.
        /// </summary>
        public override void SetInternationalizationProperties() { }
    }
}
