using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryVehicleTruck : InventoryVehicle
    {
        public InventoryVehicleTruck(string propertyName, int vehicleIndex) : base(propertyName, vehicleIndex)
        {
            // Saves with the IsVersion550WorldsPartII flag treat the truck as Colossus and still
            // accept Exocraft technology.
            OwnerEnum = (Global.SaveContainer.IsVersion550WorldsPartII ? TechnologyCategoryEnum.Colossus : TechnologyCategoryEnum.Exocraft);
            OwnerEnums = Global.SaveContainer.IsVersion550WorldsPartII ? new[] { TechnologyCategoryEnum.Colossus, TechnologyCategoryEnum.Exocraft, TechnologyCategoryEnum.AllVehicles } : new[] { TechnologyCategoryEnum.Exocraft, TechnologyCategoryEnum.AllVehicles };
            // The slots were loaded once by the base constructor; loading does not depend on the
            // owners.
            SetInternationalizationProperties();
        }
    }
}
