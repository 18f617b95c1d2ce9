/*
 * Gives a starship inventory of unrecognized type no owner category, while keeping the base owner
 * list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryStarshipUnknown : InventoryStarship
    {
        public InventoryStarshipUnknown(string propertyName, int shipIndex) : base(propertyName, shipIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.None;
        }
    }
}
