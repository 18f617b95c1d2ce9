using Newtonsoft.Json;
using Prism.Mvvm;

namespace NomNom.Assistant;

public class Inventory : BindableBase
{
    [JsonProperty("name")]
    public string Name
    {
        get; set;
    }

    /// <summary>
    /// A JSON null is skipped, which leaves the enum at its default, Unknown.
    /// </summary>
    [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
    public NomNom.Enums.AssistantInventoryTypeEnum Type
    {
        get; set;
    }

    [JsonProperty("subType", NullValueHandling = NullValueHandling.Ignore)]
    public NomNom.Enums.AssistantSubInventoryTypeEnum SubType
    {
        get; set;
    }

    [JsonProperty("slots")]
    public Slot[] Slots
    {
        get; set;
    }

    /// <summary>
    /// Never serialized; every inventory starts selected. A change is told, so that the dialog can tell whether any is left.
    /// </summary>
    [JsonIgnore]
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
    private bool _isSelected = true;
}
