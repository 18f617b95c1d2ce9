/*
 * Compares objects by identity, ignoring any Equals or GetHashCode override; null hashes to 0.
 */
using System.Collections.Generic;

namespace NomNom.Extensions;

public class ReferenceEqualityComparer : EqualityComparer<object>
{
    public override bool Equals(object x, object y)
    {
        // Both operands are typed object, so == compares references.
        return x == y;
    }

    public override int GetHashCode(object obj)
    {
        return obj == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
    }
}
