/*
 * Computes the 3D cross product of two MathNet vectors as a new dense vector; vectors of any other
 * length throw ArgumentException.
 */
using MathNet.Numerics.LinearAlgebra;
using System;

namespace NomNom.Extensions;

public static class VectorExtension
{
    public static Vector<double> CrossProduct(this Vector<double> self, Vector<double> other)
    {
        if (self == null)
        {
            throw new ArgumentNullException(nameof(self));
        }

        if (other == null)
        {
            throw new ArgumentNullException(nameof(other));
        }

        if (self.Count == 3 && other.Count == 3)
        {
            int x1 = 0;
            int y1 = 1;
            int z1 = 2;

            // Each component uses the other two axes: (1,0,0)×(0,1,0) gives x 0, y 0 and z 1*1-0*0
            // = 1.
            double x3 = self[y1] * other[z1] - self[z1] * other[y1];
            double y3 = self[z1] * other[x1] - self[x1] * other[z1];
            double z3 = self[x1] * other[y1] - self[y1] * other[x1];

            // Swapping the operands flips every sign.
            return Vector<double>.Build.DenseOfArray(new[] { x3, y3, z3 });
        }
        else
        {
            throw new ArgumentException("Cross product can only be computed if the number of directions in both vectors is three.");
        }
    }
}
