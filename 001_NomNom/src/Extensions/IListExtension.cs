/*
 * Inserts into a list that is already sorted, and removes and returns an item by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NomNom.Extensions;

public static class IListExtension
{
    public static void AddSorted<T>(this IList<T> self, T item) where T : IComparable<T>
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        // The end and start checks avoid a search: an item equal to the last goes after it, and
        // one equal to the first goes before it.
        if (self.Count == 0)
        {
            self.Add(item);
        }
        else if (self[self.Count - 1].CompareTo(item) <= 0)
        {
            self.Add(item);
        }
        else if (self[0].CompareTo(item) >= 0)
        {
            self.Insert(0, item);
        }
        else
        {
            // BinarySearch runs on a copy of the list; a negative result is the complement of the
            // insert point, so ~(-3) gives index 2.
            var index = self.ToList().BinarySearch(item);

            if (index < 0)
            {
                index = ~index;
            }

            self.Insert(index, item);
        }
    }

    public static T Pop<T>(this IList<T> self, int index)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        // The item is read before it is removed, so the removed item is returned; an invalid index
        // throws from the list.
        var result = self[index];
        self.RemoveAt(index);

        return result;
    }
}
