using libNOM.data;
using System.Web;
using System.Windows;

namespace NomNom.Models
{
    public partial class ItemWrapper : ModelsBase
    {
        public long GetMaxAmount(Inventory inventory)
        {
            if (IsFamiliar)
            {
                if (IsTechnology)
                {
                    return Data.IsChargeable ? Data.ChargeAmount : 0;
                }
                else if (inventory is not null && inventory.OwnerEnum == NomNom.Enums.TechnologyCategoryEnum.Settlement)
                {
                    return Global.GetDatabase().Globals.Settlements.MaxProductionSlotUnits;
                }
                else if (IsSubstance)
                {
                    return Global.GetDatabase().Globals.Inventories.MaxAmountLimit;
                }
                else
                {
                    return Global.SaveContainer.IsVersion400Waypoint
                        ? 10 * Data.StackMultiplier
                        : Global.GetDatabase().Globals.Inventories.MaxAmountLimit;

                }
            }

            return 0;
        }

        public long GetMinAmount()
        {
            return IsFamiliar
                ? IsTechnology ? 0 : 1
                : -1;
        }
    }
}
