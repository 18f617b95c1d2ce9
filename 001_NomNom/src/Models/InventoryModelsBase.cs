using System.Collections.ObjectModel;
using NomNom.Extensions;

namespace NomNom.Models;

/// <summary>
/// A model that owns inventories: the subclass names them in FillInventories, each as a label and its place in the save.
/// </summary>
public abstract class InventoryModelsBase : ModelsBase
{
    public ObservableCollection<Inventory> Inventories { get; } = [];

    protected abstract void FillInventories();

    protected void AddToInventories<T>(IEnumerable<(string, string)> inventories) where T : Inventory
    {
        Add<T>(inventories.Select(i => new object[] { i.Item2 }));
    }

    protected void AddToInventories<T>(IEnumerable<(string, int)> inventories) where T : Inventory
    {
        Add<T>(inventories.Select(i => new object[] { i.Item2 }));
    }

    protected void AddToInventories<T>(IEnumerable<(string, string, int)> inventories) where T : Inventory
    {
        Add<T>(inventories.Select(i => new object[] { i.Item2, i.Item3 }));
    }

    // The inventory types take their place in the save through their constructors.
    private void Add<T>(IEnumerable<object[]> arguments) where T : Inventory
    {
        foreach (var argument in arguments)
            Inventories.Add((T)Activator.CreateInstance(typeof(T), argument)!);
    }

    /// <summary>
    /// The base stats are held by the first inventory.
    /// </summary>
    protected double GetBaseStat(string id)
    {
        return Inventories[0].GetBaseStat(id);
    }

    protected virtual void SetBaseStat(string id, double value)
    {
        Inventories[0].SetBaseStat(id, value);
    }

    protected bool GetIsTechInstalled(params string[] ids)
    {
        return Inventories.GetAllSlotsWithTechnology(ids).Any();
    }
}
