/*
 * Extension helpers that split sequences, shuffle a list in place and write 2D points to a text
 * file. SplitAtFirst and the pairwise SplitToSequences walk the source more than once, so the
 * source must yield the same elements on each pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

public static class IEnumerableUtilities
{
    /// <summary>
    /// Counts the elements before the first match, then returns lazy Take and Skip over the source.
    /// For example, [1,2,3,4] split at t &gt; 2 gives ([1,2],[3,4]); with no match the second part
    /// is empty.
    /// </summary>
    public static (IEnumerable<T>, IEnumerable<T>) SplitAtFirst<T>(this IEnumerable<T> collection, Predicate<T> first)
    {
        int i = 0;
        foreach (T t in collection)
        {
            if (first(t)) break;
            i++;
        }
        return (collection.Take(i), collection.Skip(i));
    }

    /// <summary>
    /// Collects each maximal run of consecutive elements that pass the predicate and drops the
    /// rest. For example, [1,5,6,2,7] with x &gt; 4 gives [[5,6],[7]].
    /// </summary>
    public static List<List<T>> SplitToSequences<T>(this IEnumerable<T> collection, Predicate<T> predicate)
    {
        bool first = true;
        List<List<T>> result = new List<List<T>>();
        foreach (var element in collection)
        {
            if (predicate(element))
            {
                if (first)
                {
                    first = false;
                    result.Add(new List<T>());
                }
                result.Last().Add(element);
            }
            else
            {
                first = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Groups runs in which every adjacent pair passes, adding a pair's first element only when it
    /// opens a run. For example, [1,2,3,7,8] with current - previous == 1 gives [[1,2,3],[7,8]];
    /// empty or one-element input gives no runs.
    /// </summary>
    public static List<List<T>> SplitToSequences<T>(this IEnumerable<T> collection, Predicate<(T previous, T current)> predicate)
    {
        bool first = true;
        List<List<T>> result = new List<List<T>>();
        if (collection.Count() == 0)
        {
            return result;
        }
        T previous = collection.First();
        bool added = false;
        foreach (var element in collection.Skip(1))
        {
            if (predicate((previous, element)))
            {
                if (first)
                {
                    first = false;
                    result.Add(new List<T>());
                }
                if (!added)
                {
                    result.Last().Add(previous);
                }
                result.Last().Add(element);
                added = true;
            }
            else
            {
                first = true;
                added = false;
            }
            previous = element;
        }
        return result;
    }


    /// <summary>
    /// Shuffles the list in place (Fisher-Yates), drawing from UnityEngine.Random.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // The int overload of Range excludes its maximum, so j runs from 0 to i inclusive and
            // an element may stay where it is.
            int j = UnityEngine.Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    public static void WriteInFile(this IEnumerable<Vector2> valueRecords, string filename)
    {
        List<string> lines = new List<string>();
        foreach (Vector2 values in valueRecords)
        {
            // Writes one tab-separated line per point, turning commas from culture-specific
            // decimal formatting into dots.
            lines.Add(string.Format("{0}\t{1}", values.x, values.y).Replace(",", "."));
        }
        // Creates the file, or overwrites it if it exists.
        File.WriteAllLines(filename, lines.ToArray());
    }
}
