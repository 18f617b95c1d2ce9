/*
 * Gives a vehicle inventory of unrecognized type no owner category, while keeping the base owners
 * Exocraft and AllVehicles.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryVehicleUnknown : InventoryVehicle
    {
        public InventoryVehicleUnknown(string propertyName, int vehicleIndex) : base(propertyName, vehicleIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.None;
        }
    }
}
