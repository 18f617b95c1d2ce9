namespace NomNom.Extensions;

public static class ArrayExtension
{
    /// <summary>
    /// Row by row: all of y = 0 from x = 0 up, then y = 1, and so on, the order in which a grid of Width columns shows them.
    /// </summary>
    public static IEnumerable<T> ToEnumerable<T>(this T[,] self)
    {
        for (var y = 0; y < self.GetLength(1); y++)
        {
            for (var x = 0; x < self.GetLength(0); x++)
            {
                yield return self[x, y];
            }
        }
    }

    /// <summary>
    /// The elements left, right, above and below [x, y] that lie inside the array.
    /// </summary>
    public static IEnumerable<T> AdjacentElements<T>(this T[,] self, int x, int y)
    {
        foreach (var (dx, dy) in new[] { (-1, 0), (1, 0), (0, -1), (0, 1) })
        {
            if ((x + dx).IsValidIndex(self.GetLength(0)) && (y + dy).IsValidIndex(self.GetLength(1)))
            {
                yield return self[x + dx, y + dy];
            }
        }
    }
}
