namespace NomNom.Enums;

/// <summary>
/// Names are the save's TeleporterType strings and translation keys; the numbers are not used.
/// </summary>
public enum TeleporterTypeEnum
{
    Freighter,
}
