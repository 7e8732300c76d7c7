/*
 * Shuffles any indexable list in place with a Fisher–Yates pass, swapping each slot with a random
 * slot at or after it, using Unity's global random generator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class IListExtensions
{
    public static void Shuffle<T>(this IList<T> ts)
    {
        var count = ts.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            // The int overload of Range excludes its upper bound, so r falls in i..count-1; an
            // empty or one-item list never enters the loop.
            var r = UnityEngine.Random.Range(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }
}
