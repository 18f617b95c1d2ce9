using libNOM.io.Enums;
using libNOM.io.Interfaces;
using NomNom.Enums;
using NomNom.Models;

namespace NomNom
{
    public static partial class Global
    {
        /// <summary>
        /// The platform whose saves are shown, with its folder.
        /// </summary>
        public static IPlatform? Platform { get; set; }

        public static PlatformWrapper? PlatformWrapper { get; set; }

        /// <summary>
        /// The account data of the platform, loaded with a save.
        /// </summary>
        public static IContainer? AccountContainer { get; set; }

        /// <summary>
        /// The loaded save; setting it also sets SaveContainer.
        /// </summary>
        public static ContainerWrapper? SaveContainerWrapper
        {
            get;
            set
            {
                field = value;
                SaveContainer = value?.Data;
            }
        }

        public static IContainer SaveContainer { get; set; } = null!;

        /// <summary>
        /// The JSON key of the save's active context, in step with SaveContainer.ActiveContext.
        /// </summary>
        public static string SaveContainerContext => SaveContainer?.ActiveContext == SaveContextQueryEnum.Expedition ? "ExpeditionContext" : "BaseContext";

        /// <summary>
        /// Writes the loaded save and account data where edits have marked them unsynced, then announces it with SavedEvent.
        /// </summary>
        public static void Write()
        {
            if (SaveContainerWrapper is { IsSynced: false } save)
                save.Write();

            if (AccountContainer is { IsSynced: false } account)
                Platform?.Write( account );

            EventAggregator.GetEvent<SavedEvent>().Publish();
        }

        /// <summary>
        /// All inventories of the owner at that index in the loaded save, as its model holds them.
        /// </summary>
        public static IEnumerable<Inventory> GetInventories( TechnologyCategoryEnum owner, int jsonIndex )
        {
            InventoryModelsBase? model = owner switch
            {
                TechnologyCategoryEnum.Suit => new Suit(),
                TechnologyCategoryEnum.Freighter => new FreighterWrapper(),
                TechnologyCategoryEnum.Weapon => new WeaponWrapper( jsonIndex ),
                TechnologyCategoryEnum.Exocraft or TechnologyCategoryEnum.Colossus or TechnologyCategoryEnum.Mech or TechnologyCategoryEnum.Submarine => new VehicleWrapper( jsonIndex ),
                TechnologyCategoryEnum.Settlement => new SettlementWrapper( jsonIndex ),
                _ => null,
            };

            return model?.Inventories ?? Enumerable.Empty<Inventory>();
        }
    }
}
