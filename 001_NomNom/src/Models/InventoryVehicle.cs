/*
 * Represents one inventory of a vehicle from the VehicleOwnership list and is the base for the
 * specific vehicle kinds. It never allows supercharging, and it allows resizing and slot-state
 * changes only while the restriction mode is Modding. The constructor sets those flags, the owners
 * and the slots. It then subscribes to settings changes so the flags follow the mode, and it
 * reuses the ship label keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using System;

namespace NomNom.Models
{
    public class InventoryVehicle : Inventory
    {
        private const string I18N_GENERAL = "SHIP_INVENTORY_LABEL";
        private const string I18N_TECH = "SHIP_TECH_INVENTORY_LABEL";
        private const string I18N_CARGO = "SHIP_CARGO_INVENTORY_LABEL";

        protected override JObject JInventory
        {
            get { return (JObject)JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.VehicleOwnership[{JsonIndex}].{_propertyName}"); }
        }

        /// <summary>
        /// Returns false for this class, and none of the vehicle subclasses shown override it.
        /// </summary>
        public override bool CanSupercharge { get { return false; } }

        public InventoryVehicle(string propertyName, int vehicleIndex) : base(propertyName, vehicleIndex)
        {
            // Evaluated once here; OnSettingsChangedEvent brings both flags back in line if the
            // mode changes later.
            IsResizable = Settings.ModeRestriction == RestrictionModeEnum.Modding;
            IsSlotStateChangeable = Settings.ModeRestriction == RestrictionModeEnum.Modding;

            OwnerEnum = TechnologyCategoryEnum.Exocraft;
            OwnerEnums = new[] { TechnologyCategoryEnum.Exocraft, TechnologyCategoryEnum.AllVehicles };
            Load();

            // The handler runs on the UI thread, so the change notifications it raises are raised
            // there.
            Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, Prism.Events.ThreadOption.UIThread);
            SetInternationalizationProperties();
        }

        private void OnSettingsChangedEvent(string propertyName)
        {
            // Other setting names are ignored, because only the restriction mode affects these two
            // flags.
            if (propertyName == nameof(Settings.ModeRestriction))
            {
                IsResizable = Settings.ModeRestriction == RestrictionModeEnum.Modding;
                IsSlotStateChangeable = Settings.ModeRestriction == RestrictionModeEnum.Modding;

                RaisePropertyChanged(nameof(IsResizable));
                RaisePropertyChanged(nameof(IsSlotStateChangeable));
            }
        }

        public override void SetInternationalizationProperties()
        {
            string displayName;

            switch (CategoryEnum)
            {
                case InventoryCategoryEnum.General:
                    displayName = StaticI18N.GetTranslation(I18N_GENERAL);
                    break;
                case InventoryCategoryEnum.Technology:
                    displayName = StaticI18N.GetTranslation(I18N_TECH);
                    break;
                case InventoryCategoryEnum.Cargo:
                    displayName = StaticI18N.GetTranslation(I18N_CARGO);
                    break;
                default:
                    // Any category other than the three above gets an empty label.
                    displayName = string.Empty;
                    break;
            }

            DisplayName = displayName;
        }
    }
}
