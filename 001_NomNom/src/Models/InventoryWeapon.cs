/*
 * Represents a multitool's inventory, which is always treated as a technology inventory. Where its
 * JSON lives depends on the save version. Items can be added only when the inventory is tech-only
 * and the item is weapon technology.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryWeapon : Inventory
    {
        private const string I18N_GENERAL = "SHIP_INVENTORY_LABEL";

        protected override JObject JInventory
        {
            get
            {
                // Saves before the Synthesis version hold a single WeaponInventory, so JsonIndex
                // is ignored there; later saves keep one Store in each Multitools entry.
                if (!Global.SaveContainer.IsVersion220Synthesis)
                    return (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.WeaponInventory");
                else
                    return (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Multitools[{JsonIndex}].Store");
            }
        }

        public InventoryWeapon(int weaponIndex) : base(weaponIndex)
        {
            // No property name is passed to the base, so the category is fixed here before Load.
            CategoryEnum = InventoryCategoryEnum.Technology;
            OwnerEnum = TechnologyCategoryEnum.Weapon;
            OwnerEnums = new[] { TechnologyCategoryEnum.Weapon };
            Load();
            SetInternationalizationProperties();
        }

        public override void SetInternationalizationProperties()
        {
            string displayName;

            if (CategoryEnum == InventoryCategoryEnum.Technology)
            {
                // Reuses the ship inventory key for the label.
                displayName = StaticI18N.GetTranslation(I18N_GENERAL);
            }
            else
            {
                displayName = string.Empty;
            }

            DisplayName = displayName;
        }

        public override bool CanAddItem(ItemWrapper item)
        {
            if (IsTechOnly)
            {
                // The item must be technology owned by Weapon itself; shared owner groups do not
                // count.
                return (item.InventoryType == InventoryTypeEnum.Technology && item.InventoryOwner == OwnerEnum);
            }
            else
            {
                // An inventory that is not tech-only accepts no item at all.
                return false;
            }
        }
    }
}
