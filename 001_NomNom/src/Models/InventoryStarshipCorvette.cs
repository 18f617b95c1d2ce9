/*
 * Represents one inventory of a corvette in the save. It reads the same ShipOwnership[index] path
 * and uses the same label keys as the standard starship, and differs only in its owner categories.
 * Owners are set before Load, and the label is derived after it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryStarshipCorvette : Inventory
    {
        private const string I18N_GENERAL = "SHIP_INVENTORY_LABEL";
        private const string I18N_TECH = "SHIP_TECH_INVENTORY_LABEL";
        private const string I18N_CARGO = "SHIP_CARGO_INVENTORY_LABEL";

        protected override JObject JInventory
        {
            // Same lookup as the standard starship, so the index must point at the corvette's
            // entry in ShipOwnership.
            get { return (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[{JsonIndex}].{_propertyName}"); }
        }

        public InventoryStarshipCorvette(string propertyName, int shipIndex) : base(propertyName, shipIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.Corvette;
            // Pairs Corvette with the shared ship groups, including AllShipsExceptAlien.
            OwnerEnums = new[] { TechnologyCategoryEnum.Corvette, TechnologyCategoryEnum.AllShips, TechnologyCategoryEnum.AllShipsExceptAlien };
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
