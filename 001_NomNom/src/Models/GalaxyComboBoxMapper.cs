namespace NomNom.Models;

/// <summary>
/// One entry of the galaxy list: its name as shown, and the colour of its galaxy type.
/// </summary>
public class GalaxyComboBoxMapper
{
    public string DisplayColor { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;
}
