namespace NomNom.Models;

using NomNom.Enums;
using Newtonsoft.Json.Linq;
using System;

/// <summary>
/// Represents a <see cref="TechnologyCategoryEnum.Chest">Chest</see> <see cref="Inventory"/>.
/// </summary>
/// <inheritdoc />
public class InventoryChest : Inventory
{
    protected override JObject JInventory => (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.{_propertyName}");

    /// <summary>
    /// Initializes a new instance of the <see cref="InventoryChest"/> class.
    /// </summary>
    /// <inheritdoc />
    public InventoryChest(string propertyName, int jsonIndex) : base(propertyName, jsonIndex)
    {
        // The property name alone decides the chest kind. Cooking is tested before Magic, and any
        // other name becomes a plain cargo chest.
        if (propertyName.Contains("Cooking", StringComparison.OrdinalIgnoreCase))
        {
            CategoryEnum = InventoryCategoryEnum.General;
            OwnerEnum = TechnologyCategoryEnum.Cooking;
            OwnerEnums = [TechnologyCategoryEnum.Cooking];
        }
        else if (propertyName.Contains("Magic", StringComparison.OrdinalIgnoreCase))
        {
            CategoryEnum = InventoryCategoryEnum.Salvage;
            OwnerEnum = TechnologyCategoryEnum.Salvage;
            OwnerEnums = [TechnologyCategoryEnum.Salvage];
        }
        else
        {
            CategoryEnum = InventoryCategoryEnum.Cargo;
            // Only plain chests can be renamed, and only when the loaded save reports
            // IsVersion220Synthesis.
            IsNameable = Global.SaveContainer.IsVersion220Synthesis;
            OwnerEnum = TechnologyCategoryEnum.Chest;
            OwnerEnums = [TechnologyCategoryEnum.Chest];
        }

        // OwnerEnum and IsNameable are set first because SetInternationalizationProperties reads
        // them after Load.
        Load();
        SetInternationalizationProperties();
    }

    /// <inheritdoc />
    public override void SetInternationalizationProperties()
    {
        // Get display name.
        if (this.IsNameable)
        {
            // An empty name and the placeholder key are treated alike. JsonIndex 3 gives the
            // translated owner name followed by " 3".
            if (string.IsNullOrWhiteSpace(Name) || Name.Equals("BLD_STORAGE_NAME", StringComparison.Ordinal))
            {
                // Instead of using the raw translation for the unnamed value, which has a hardcoded number at the end, we'll use a 1-based index.
                DisplayName = $"{StaticI18N.GetTranslation(OwnerEnum.ToString())} {JsonIndex}";
            }
            else
            {
                DisplayName = Name;
            }
        }
        else
        {
            DisplayName = StaticI18N.GetTranslation(OwnerEnum.ToString());
        }
    }
}
