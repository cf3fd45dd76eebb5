using System.Collections.Generic;
using System.Linq;

public static class EnumerableExtensions
{
    // A uniformly picked element; default when there is none.
    public static T Random<T>(this IEnumerable<T> source)
    {
        List<T> list = source.ToList();
        if (list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
