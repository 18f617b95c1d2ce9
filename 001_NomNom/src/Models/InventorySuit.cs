/*
 * Represents one suit inventory, read directly from PlayerStateData by property name. There is no
 * list index, so the base constructor receives only the name. The owner is set to the suit
 * category, the slots are loaded, and the label is then chosen from the category.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventorySuit : Inventory
    {
        private const string I18N_GENERAL = "SUIT_INVENTORY_LABEL";
        private const string I18N_TECH = "SUIT_TECH_INVENTORY_LABEL";
        private const string I18N_CARGO = "SUIT_CARGO_INVENTORY_LABEL";

        protected override JObject JInventory
        {
            // No index appears in the path, so every instance built with the same property name
            // reads the same object.
            get { return (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.{_propertyName}"); }
        }

        public InventorySuit(string propertyName) : base(propertyName)
        {
            OwnerEnum = TechnologyCategoryEnum.Suit;
            OwnerEnums = new[] { TechnologyCategoryEnum.Suit };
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
