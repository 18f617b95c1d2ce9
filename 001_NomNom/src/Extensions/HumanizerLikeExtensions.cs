/*
 * Maps between enum members and their int values.
 */
using System;
using System.Linq;

namespace NomNom.Extensions;

public static class HumanizerLikeExtensions
{
    public static TTargetEnum DenumerateTo<TTargetEnum>(this int self) where TTargetEnum : struct, IComparable, IFormattable
    {
        // Scans every member and keeps the first whose Convert.ToInt32 value equals self; with no
        // match, InvalidOperationException is thrown.
        var result =
            from value in Enum.GetValues(typeof(TTargetEnum)).Cast<Enum>()
            where Numerate(value) == self
            select value;

        var firstMatch = result.FirstOrDefault();

        if (firstMatch == null)
        {
            throw new InvalidOperationException($"Couldn't find any enum member that matches the integer {self.ToString()}");
        }

        return (TTargetEnum)(object)firstMatch;
    }

    public static int Numerate(this Enum self)
    {
        // Convert.ToInt32 throws OverflowException for an enum value outside the int range.
        return Convert.ToInt32(self);
    }
}
