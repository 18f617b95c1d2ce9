/*
 * Sequence helpers for hex checks, slot searches over inventories, index tests and a recursive
 * tree lookup; ForEach and Move forward to MoreLinq.
 */
using NomNom.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NomNom.Extensions;

public static class IEnumerableExtensions
{
    public static bool IsHex(this IEnumerable<char> self)
    {
        if (self == null)
        {
            return false;
        }

        var local = self;

        // Only a lowercase "0x" prefix is stripped; "0X..." fails on the X.
        if (self.ElementAtOrDefault(0) == '0' && self.ElementAtOrDefault(1) == 'x')
        {
            // Prefixed hex strings: 0x102F698BA23E3C5D
            local = self.Skip(2);
        }

        // All is true on an empty sequence, so "" and a bare "0x" both count as hex.
        return local.All(e => (e >= '0' && e <= '9') || (e >= 'a' && e <= 'f') || (e >= 'A' && e <= 'F'));
    }

    public static IEnumerable<InventorySlot> GetAllSlotsWithItem(this IEnumerable<Inventory> input, params string[] ids)
    {
        IEnumerable<InventorySlot> result = null;

        // Results are chained inventory by inventory and then id by id; an id given twice
        // contributes its slots twice.
        foreach (var inventory in input)
        {
            foreach (var id in ids)
            {
                var thisResult = inventory.GetAllSlotsWithItem(id);

                if (thisResult.Any())
                {
                    result = result == null ? thisResult : result.Concat(thisResult);
                }
            }
        }

        // With no match at all, an empty array is returned, never null.
        return result ?? Array.Empty<InventorySlot>();
    }

    public static IEnumerable<InventorySlot> GetAllSlotsWithTechnology(this IEnumerable<Inventory> input, params string[] ids)
    {
        IEnumerable<InventorySlot> result = null;

        // Only inventories flagged IsTechInstallable are searched; otherwise this works like
        // GetAllSlotsWithItem.
        foreach (var inventory in input.Where(e => e.IsTechInstallable))
        {
            foreach (var id in ids)
            {
                var thisResult = inventory.GetAllSlotsWithTechnology(id);

                if (thisResult.Any())
                {
                    result = result == null ? thisResult : result.Concat(thisResult);
                }
            }
        }

        return result ?? Array.Empty<InventorySlot>();
    }

    /// <summary>
    /// Determines whether or not the specified index is within the
    /// collection range.
    /// </summary>
    /// <returns>True if within collection range, false otherwise.</returns>
    internal static bool ContainsIndex<T>(this IEnumerable<T> self, int index)
    {
        // For a sequence that is not a collection, Count() walks the whole sequence on each call.
        return index >= 0 && index < self.Count();
    }

    public static bool ContainsItem(this IEnumerable<Inventory> input, string id)
    {
        return input.GetAllSlotsWithItem(id).Any();
    }

    public static long GetTotalAmount(this IEnumerable<Inventory> input, string id)
    {
        // Sums Amount across every matching slot of every inventory.
        return input.GetAllSlotsWithItem(id).Sum(s => s.Amount);
    }

    public static void ForEach<T>(this IEnumerable<T> self, Action<T> action)
    {
        MoreLinq.MoreEnumerable.ForEach(self, action);
    }

    public static IEnumerable<T> Move<T>(this IEnumerable<T> self, int count, int fromIndex, int toIndex)
    {
        // The arguments are reordered: callers pass count first, while MoreLinq takes fromIndex,
        // count, toIndex.
        return MoreLinq.MoreEnumerable.Move(self, fromIndex, count, toIndex);
    }

    public static TreeNode FindChild(this IEnumerable<TreeNode> input, string path)
    {
        // Each level is checked in full before any node's children, and then the children are
        // searched depth-first in node order; null means no path matched.
        var result = input.FirstOrDefault(n => n.Path == path);

        if (result is object)
        {
            return result;
        }

        foreach (var node in input)
        {
            var nodeResult = node.Children.FindChild(path);

            if (nodeResult is object)
            {
                return nodeResult;
            }
        }

        return null;
    }
}
