using System.Collections.ObjectModel;

namespace NomNom.Extensions;

public static class ObservableCollectionExtension
{
    public static void AddRange<T>(this ObservableCollection<T> self, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            self.Add(item);
        }
    }
}
