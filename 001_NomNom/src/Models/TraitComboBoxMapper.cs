namespace NomNom.Models;

/// <summary>
/// One entry of a trait or perk list: the id stored in the save, and its text and colour as shown.
/// </summary>
public class TraitComboBoxMapper
{
    public string DisplayColor { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;

    public string Id { get; set; } = string.Empty;
}
