using System.Collections.ObjectModel;
using libNOM.io.Interfaces;

namespace NomNom.Models;

/// <summary>
/// The platform whose saves are shown, with one SlotWrapper for each of its slots.
/// </summary>
public class PlatformWrapper
{
    public PlatformWrapper(IPlatform data)
    {
        Data = data;

        foreach (var index in data.GetSaveContainers().Select(c => c.SlotIndex).Distinct().Order())
        {
            Slots.Add(new SlotWrapper(this, index));
        }
    }

    public IPlatform Data { get; }

    public ObservableCollection<SlotWrapper> Slots { get; } = [];
}
