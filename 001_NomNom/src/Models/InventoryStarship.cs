/*
 * Represents one inventory of a standard starship in the loaded save. It reads its JSON from that
 * ship's entry in the ownership list, gives it owner categories and sets a translated label. The
 * constructor fixes the owners, calls Load, and only then derives the display name from the
 * category.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryStarship : Inventory
    {
        private const string I18N_GENERAL = "SHIP_INVENTORY_LABEL";
        private const string I18N_TECH = "SHIP_TECH_INVENTORY_LABEL";
        private const string I18N_CARGO = "SHIP_CARGO_INVENTORY_LABEL";

        protected override JObject JInventory
        {
            // Resolves on every read to ShipOwnership[JsonIndex] under the save context, then to
            // the property name given at construction; a path that matches nothing gives null.
            get { return (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[{JsonIndex}].{_propertyName}"); }
        }

        public InventoryStarship(string propertyName, int shipIndex) : base(propertyName, shipIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.Ship;
            // Pairs the ship category with the two shared ship groups.
            OwnerEnums = new[] { TechnologyCategoryEnum.Ship, TechnologyCategoryEnum.AllShips, TechnologyCategoryEnum.AllShipsExceptAlien };
            Load();
            SetInternationalizationProperties();
        }

        public override void SetInternationalizationProperties()
        {
            string displayName;

            switch (CategoryEnum)
            {
                case InventoryCategoryEnum.General:
                    displayName = StaticI18N.GetTranslation(I18N_GENERAL);
                    break;
                case InventoryCategoryEnum.Technology:
                    displayName = StaticI18N.GetTranslation(I18N_TECH);
                    break;
                case InventoryCategoryEnum.Cargo:
                    displayName = StaticI18N.GetTranslation(I18N_CARGO);
                    break;
                default:
                    // Any category other than the three above gets an empty label.
                    displayName = string.Empty;
                    break;
            }

            DisplayName = displayName;
        }
    }
}
