namespace NomNom.Interfaces;

/// <summary>
/// A model or view model that sets its displayed texts from the translations, again on each culture switch.
/// </summary>
public interface IInternationalization
{
    void SetInternationalizationProperties();
}
