/*
 * Vehicle inventory for mechs. The base constructor loads the slots and subscribes to settings,
 * and then only the owner categories are replaced here.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryVehicleMech : InventoryVehicle
    {
        public InventoryVehicleMech(string propertyName, int vehicleIndex) : base(propertyName, vehicleIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.Mech;
            OwnerEnums = new[] { TechnologyCategoryEnum.Mech, TechnologyCategoryEnum.AllVehicles };
        }
    }
}
