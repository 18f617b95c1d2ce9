/*
 * String helpers: substring search with a chosen comparison, case-insensitive enum lookup by
 * member name, checks for empty, "^" or hex seed values, a marker-based substring cut, and
 * repetition.
 */
using Humanizer;
using System;
using System.Linq;
using System.Text;

namespace NomNom.Extensions;

public static class StringExtension
{
    public static bool Contains(this string self, string value, StringComparison comparisonType)
    {
        // A null self makes the lifted comparison null >= 0, which is false.
        return self?.IndexOf(value, comparisonType) >= 0;
    }

    public static TTargetEnum DehumanizeToString<TTargetEnum>(this string input) where TTargetEnum : struct, IComparable, IFormattable
    {
        return (TTargetEnum)input.DehumanizeToStringPrivate(typeof(TTargetEnum), OnNoMatch.ThrowsException);
    }

    public static Enum DehumanizeToString(this string input, Type targetEnum, OnNoMatch onNoMatch = OnNoMatch.ThrowsException)
    {
        return (Enum)input.DehumanizeToStringPrivate(targetEnum, onNoMatch);
    }

    private static object DehumanizeToStringPrivate(this string input, Type targetEnum, OnNoMatch onNoMatch)
    {
        // Matching is on the member name, ignoring case, so "lush" finds BiomeEnum.Lush.
        var result =
            from value in Enum.GetValues(targetEnum).Cast<Enum>()
            where value.ToString().Equals(input, StringComparison.OrdinalIgnoreCase)
            select value;

        var firstMatch = result.FirstOrDefault();

        // Without ThrowsException a miss returns null, which the non-generic overload passes on as
        // a null Enum.
        if (firstMatch == null && onNoMatch == OnNoMatch.ThrowsException)
        {
            throw new NoMatchFoundException($"Couldn't find any enum member that matches the string {input}");
        }

        return firstMatch;
    }

    public static bool IsEmptyOrUnassigned(this string self)
    {
        // A lone "^" counts as unassigned, just like null or empty.
        return string.IsNullOrEmpty(self) || self.Equals("^");
    }

    public static bool IsWhiteSpaceOrUnassigned(this string self)
    {
        return string.IsNullOrWhiteSpace(self) || self.Equals("^");
    }

    public static bool IsValidHexSeed(this string self)
    {
        // The length limit allows two extra characters for a "0x" prefix, which IsHex accepts.
        return !string.IsNullOrWhiteSpace(self)
            && self.Length <= Global.GetDatabase().Globals.Seeds.MaxHexLength + 2L
            && self.IsHex();
    }

    public static string Substring(this string self, out int index, int startIndex, string startValue, string terminationValue = null)
    {
        index = startIndex;

        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        if (string.IsNullOrEmpty(startValue))
        {
            return string.Empty;
        }

        int start = self.IndexOf(startValue, index, StringComparison.Ordinal);

        // When startValue is not found, index keeps startIndex and the result is empty.
        if (start < 0)
        {
            return string.Empty;
        }

        // The cut starts two characters past the end of startValue. For "key: value;" from 0 with
        // "key" and ";", start is 0, the cut begins at 5 and the end marker is at 10, so "value"
        // is returned and index becomes 10.
        index = startIndex = start + startValue.Length + 2;

        if (terminationValue != null)
        {
            int end = self.IndexOf(terminationValue, startIndex, StringComparison.Ordinal);

            if (end >= 0)
            {
                index = end;
                int length = end - startIndex;

                return self.Substring(startIndex, length);
            }
        }

        return self.Substring(startIndex);
    }

    public static string Repeat(this string self, int n)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        // The capacity is Length times n, checked so that overflow throws; "ab" repeated 3 times
        // gives "ababab".
        return new StringBuilder(checked(self.Length * n)).Insert(0, self, n).ToString();
    }
}
