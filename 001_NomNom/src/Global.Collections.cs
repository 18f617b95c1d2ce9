using libNOM.collect;

namespace NomNom
{
    public static partial class Global
    {
        // The folders of the exported objects, by kind, under the collection folder of the settings.

        public static string PATH_COLLECTION_BASE => Path.Combine( Settings.PathCollection!, "base" );

        public static string PATH_COLLECTION_COMPANION => Path.Combine( Settings.PathCollection!, "companion" );

        public static string PATH_COLLECTION_FREIGHTER => Path.Combine( Settings.PathCollection!, "freighter" );

        public static string PATH_COLLECTION_FRIGATE => Path.Combine( Settings.PathCollection!, "frigate" );

        public static string PATH_COLLECTION_OUTFIT => Path.Combine( Settings.PathCollection!, "outfit" );

        public static string PATH_COLLECTION_PLACE => Path.Combine( Settings.PathCollection!, "place" );

        public static string PATH_COLLECTION_SETTLEMENT => Path.Combine( Settings.PathCollection!, "settlement" );

        public static string PATH_COLLECTION_SQUADRON => Path.Combine( Settings.PathCollection!, "squadron" );

        public static string PATH_COLLECTION_STARSHIP => Path.Combine( Settings.PathCollection!, "starship" );

        public static string PATH_COLLECTION_VEHICLE => Path.Combine( Settings.PathCollection!, "vehicle" );

        public static string PATH_COLLECTION_WEAPON => Path.Combine( Settings.PathCollection!, "weapon" );

        // The collections are read from their folders when first used, and again when rebuilt; their items find the save's
        // objects under its active context.

        public static BaseCollection BaseCollection { get => field ??= new( PATH_COLLECTION_BASE, GetSaveContainerContext ); private set; }

        public static void BuildBaseCollection() => BaseCollection = new( PATH_COLLECTION_BASE, GetSaveContainerContext );

        public static CompanionCollection CompanionCollection { get => field ??= new( PATH_COLLECTION_COMPANION, GetSaveContainerContext ); private set; }

        public static void BuildCompanionCollection() => CompanionCollection = new( PATH_COLLECTION_COMPANION, GetSaveContainerContext );

        public static FreighterCollection FreighterCollection { get => field ??= new( PATH_COLLECTION_FREIGHTER, GetSaveContainerContext ); private set; }

        public static void BuildFreighterCollection() => FreighterCollection = new( PATH_COLLECTION_FREIGHTER, GetSaveContainerContext );

        public static FrigateCollection FrigateCollection { get => field ??= new( PATH_COLLECTION_FRIGATE, GetSaveContainerContext ); private set; }

        public static void BuildFrigateCollection() => FrigateCollection = new( PATH_COLLECTION_FRIGATE, GetSaveContainerContext );

        public static OutfitCollection OutfitCollection { get => field ??= new( PATH_COLLECTION_OUTFIT, GetSaveContainerContext ); private set; }

        public static void BuildOutfitCollection() => OutfitCollection = new( PATH_COLLECTION_OUTFIT, GetSaveContainerContext );

        public static PlaceCollection PlaceCollection { get => field ??= new( PATH_COLLECTION_PLACE, GetSaveContainerContext ); private set; }

        public static void BuildPlaceCollection() => PlaceCollection = new( PATH_COLLECTION_PLACE, GetSaveContainerContext );

        public static SettlementCollection SettlementCollection { get => field ??= new( PATH_COLLECTION_SETTLEMENT, GetSaveContainerContext ); private set; }

        public static void BuildSettlementCollection() => SettlementCollection = new( PATH_COLLECTION_SETTLEMENT, GetSaveContainerContext );

        public static SquadronPilotCollection SquadronPilotCollection { get => field ??= new( PATH_COLLECTION_SQUADRON, GetSaveContainerContext ); private set; }

        public static void BuildSquadronPilotCollection() => SquadronPilotCollection = new( PATH_COLLECTION_SQUADRON, GetSaveContainerContext );

        public static StarshipCollection StarshipCollection { get => field ??= new( PATH_COLLECTION_STARSHIP, GetSaveContainerContext ); private set; }

        public static void BuildStarshipCollection() => StarshipCollection = new( PATH_COLLECTION_STARSHIP, GetSaveContainerContext );

        public static VehicleCollection VehicleCollection { get => field ??= new( PATH_COLLECTION_VEHICLE, GetSaveContainerContext ); private set; }

        public static void BuildVehicleCollection() => VehicleCollection = new( PATH_COLLECTION_VEHICLE, GetSaveContainerContext );

        public static WeaponCollection WeaponCollection { get => field ??= new( PATH_COLLECTION_WEAPON, GetSaveContainerContext ); private set; }

        public static void BuildWeaponCollection() => WeaponCollection = new( PATH_COLLECTION_WEAPON, GetSaveContainerContext );

        private static string? GetSaveContainerContext() => SaveContainerContext;
    }
}
