using System.Globalization;

namespace NomNom.Interfaces;

/// <summary>
/// A model whose name the user edits; names are cut to the longest text identifier the save holds.
/// </summary>
public interface IRenamable
{
    public static int MaxLength { get; } = int.Parse(Properties.Resources.MaxTextIdentifierLength, CultureInfo.InvariantCulture);

    string AdjustName(string? name)
    {
        return name is null ? string.Empty : name[..Math.Min(name.Length, MaxLength)];
    }
}
