namespace NomNom.Enums;

/// <summary>
/// Each value is the vehicle's index in the save's VehicleOwnership array.
/// </summary>
public enum VehicleTypeEnum
{
    Buggy,
    Bike,
    Truck,
    WheeledBike,
    Hovercraft,
    Submarine,
    Mech,
}
