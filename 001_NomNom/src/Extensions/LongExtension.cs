/*
 * Range checks on long: 10 counts as between 0 and 10 only when inclusive is true; the tuple form
 * forwards to the first overload.
 */
namespace NomNom.Extensions;

public static class LongExtension
{
    public static bool IsBetween(this long self, long lower, long upper, bool inclusive = false)
    {
        return inclusive ?
            (lower <= self && self <= upper) :
            (lower < self && self < upper);
    }

    public static bool IsBetween(this long self, (long lower, long upper) range, bool inclusive = false)
    {
        return self.IsBetween(range.lower, range.upper, inclusive);
    }
}
