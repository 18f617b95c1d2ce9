/*
 * Range checks on double that are exclusive by default: 5 counts as between 1 and 5 only when
 * inclusive is true. NaN is never between.
 */
namespace NomNom.Extensions;

public static class DoubleExtension
{
    public static bool IsBetween(this double self, double lower, double upper, bool inclusive = false)
    {
        return inclusive ?
            (lower <= self && self <= upper) :
            (lower < self && self < upper);
    }

    public static bool IsBetween(this double self, (double lower, double upper) range, bool inclusive = false)
    {
        return self.IsBetween(range.lower, range.upper, inclusive);
    }
}
