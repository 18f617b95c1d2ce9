/*
 * Binds a freighter inventory to the object named by the property name under PlayerStateData in
 * the current save context, and caps its height at 13. After loading, it derives the display name
 * from the inventory category. The constructor sets the owner first, then runs Load, then the
 * translation step.
 */
namespace NomNom.Models;

using NomNom.Enums;
using Newtonsoft.Json.Linq;

/// <summary>
/// Represents a <see cref="TechnologyCategoryEnum.Freighter">Freighter</see> <see cref="Inventory"/>.
/// </summary>
/// <inheritdoc />
public class InventoryFreighter : Inventory
{
    /// <summary>
    /// Translation keys looked up by SetInternationalizationProperties, one for each category that
    /// gets a label.
    /// </summary>
    private const string I18N_GENERAL = "SHIP_INVENTORY_LABEL";
    private const string I18N_TECH = "SHIP_TECH_INVENTORY_LABEL";
    private const string I18N_CARGO = "SHIP_CARGO_INVENTORY_LABEL";

    protected override JObject JInventory => (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.{_propertyName}");

    public override long HeightMax => 13;

    /// <summary>
    /// Initializes a new instance of the <see cref="InventoryFreighter"/> class.
    /// </summary>
    /// <inheritdoc />
    public InventoryFreighter(string propertyName) : base(propertyName)
    {
        OwnerEnum = TechnologyCategoryEnum.Freighter;
        OwnerEnums = [TechnologyCategoryEnum.Freighter];

        // The display name is computed only after Load. Any category other than General,
        // Technology or Cargo yields an empty name.
        Load();
        SetInternationalizationProperties();
    }

    /// <inheritdoc />
    public override void SetInternationalizationProperties()
    {
        // Get display name.
        DisplayName = CategoryEnum switch
        {
            InventoryCategoryEnum.General => StaticI18N.GetTranslation(I18N_GENERAL),
            InventoryCategoryEnum.Technology => StaticI18N.GetTranslation(I18N_TECH),
            InventoryCategoryEnum.Cargo => StaticI18N.GetTranslation(I18N_CARGO),
            _ => string.Empty
        };
    }
}
