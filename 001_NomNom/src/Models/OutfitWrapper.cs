namespace NomNom.Models;

#region Using Directives

using Newtonsoft.Json.Linq;

using libNOM.collect.Enums;

#endregion

/// <summary>
/// Wraps one outfit of the save: index -1 is the outfit being worn, any other index an entry of
/// PlayerStateData.Outfits. Where each one lives is the collection item's business (Data.JsonPath),
/// so the worn outfit has one place only.
/// </summary>
public class OutfitWrapper : ModelsBase
{
    #region Consts

    private const string I18N_OUTFIT_CURRENT = "SUIT_OUTFIT_CURRENT";
    private const string I18N_OUTFIT_SAVED = "SUIT_OUTFIT_SAVED";

    #endregion

    #region Fields

    private readonly int _index;

    private string _displayName = string.Empty;

    #endregion

    #region Properties

    public libNOM.collect.CollectionItem Data { get; }

    public string DisplayName
    {
        get => _displayName;
        set => SetProperty(ref _displayName, value);
    }

    public int Index => _index;

    #endregion

    #region Constructors

    public OutfitWrapper(JObject json, int index)
    {
        _index = index;

        Data = Global.OutfitCollection.GetOrAdd(json, index);

        SetInternationalizationProperties();
    }

    #endregion

    #region Overrides

    public override string ToString()
    {
        return $"Outfit [{_index}]";
    }

    public override void SetInternationalizationProperties()
    {
        DisplayName = _index < 0
            ? StaticI18N.GetTranslation(I18N_OUTFIT_CURRENT)
            : StaticI18N.GetTranslation(I18N_OUTFIT_SAVED, _index + 1);
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        Data.Export(json, format, path);

        SetInternationalizationProperties();
    }

    #endregion
}
