/*
 * Vehicle inventory for submarines. The base constructor loads the slots and subscribes to
 * settings, and then only the owner categories are replaced here.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryVehicleSubmarine : InventoryVehicle
    {
        public InventoryVehicleSubmarine(string propertyName, int vehicleIndex) : base(propertyName, vehicleIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.Submarine;
            OwnerEnums = new[] { TechnologyCategoryEnum.Submarine, TechnologyCategoryEnum.AllVehicles };
        }
    }
}
