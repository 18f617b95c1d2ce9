/*
 * Specializes the starship inventory for living ships by swapping in alien owner categories and
 * alien label keys. The base constructor loads the slots and, through virtual dispatch, already
 * runs this class's label override. After that, the owners are replaced and the label is computed
 * again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryStarshipLiving : InventoryStarship
    {
        private const string I18N_GENERAL = "ALIEN_SHIP_INV_LABEL";
        private const string I18N_TECH = "ALIEN_SHIP_TECH_INV_LABEL";
        private const string I18N_CARGO = "ALIEN_SHIP_CARGO_INV_LABEL";

        public InventoryStarshipLiving(string propertyName, int shipIndex) : base(propertyName, shipIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.AlienShip;
            // Leaves out AllShipsExceptAlien, which the other ship kinds include.
            OwnerEnums = new[] { TechnologyCategoryEnum.AlienShip, TechnologyCategoryEnum.AllShips };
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
