/*
 * Range checks on float that are exclusive unless inclusive is true; the tuple overload unpacks
 * (lower, upper) into the first overload.
 */
namespace NomNom.Extensions;

public static class FloatExtension
{
    public static bool IsBetween(this float self, float lower, float upper, bool inclusive = false)
    {
        return inclusive ?
            (lower <= self && self <= upper) :
            (lower < self && self < upper);
    }

    public static bool IsBetween(this float self, (float lower, float upper) range, bool inclusive = false)
    {
        return self.IsBetween(range.lower, range.upper, inclusive);
    }
}
