/*
 * Integer range and index checks, plus conversion between an int and its 32 bits.
 */
using System.Collections;

namespace NomNom.Extensions;

public static class IntegerExtension
{
    public static bool IsBetween(this int self, int lower, int upper, bool inclusive = false)
    {
        return inclusive ?
            (lower <= self && self <= upper) :
            (lower < self && self < upper);
    }

    public static bool IsValidIndex(this int self, int count)
    {
        // Valid indexes run from 0 to count - 1, so count 0 admits none.
        return 0 <= self && self < count;
    }

    public static BitArray ToBitArray(this int self)
    {
        // The value 5 gives 32 bits with bits 0 and 2 set.
        return new BitArray(new[] { self });
    }

    /// <summary>
    /// The reverse of ToBitArray: bit 0 is the least significant bit.
    /// </summary>
    public static int ToInteger(this BitArray self)
    {
        var result = new int[1];
        // CopyTo throws ArgumentException if the BitArray holds more than 32 bits.
        self.CopyTo(result, 0);

        return result[0];
    }
}
