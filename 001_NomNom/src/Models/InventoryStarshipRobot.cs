/*
 * Specializes the starship inventory for robot ships by replacing the owner categories after the
 * base constructor has loaded the slots. Labels come from the standard starship keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;

namespace NomNom.Models
{
    public class InventoryStarshipRobot : InventoryStarship
    {
        public InventoryStarshipRobot(string propertyName, int shipIndex) : base(propertyName, shipIndex)
        {
            OwnerEnum = TechnologyCategoryEnum.RobotShip;
            OwnerEnums = new[] { TechnologyCategoryEnum.RobotShip, TechnologyCategoryEnum.AllShips, TechnologyCategoryEnum.AllShipsExceptAlien };
            SetInternationalizationProperties();
        }
    }
}
