namespace NomNom.Enums;

/// <summary>
/// Each value is the vehicle's index in the save's VehicleOwnership array.
/// </summary>
public enum VehicleTypeEnum
{
    Hovercraft,
    Truck,
    Submarine,
    Mech,
}
