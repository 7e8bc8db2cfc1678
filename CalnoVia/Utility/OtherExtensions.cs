using System;
using System.Collections.Generic;
using System.Linq;

namespace CalnoVia.Utility;

/// <summary>
/// A handful of random extensions.
/// </summary>
public static class OtherExtensions
{
    public static void Add<T>(this List<T> list, IEnumerable<T> items)
    {
        list.AddRange(items);
    }

    /// <summary>
    /// Finds a repeating sequence in an array of integers.
    /// </summary>
    /// <param name="array">An array of integers.</param>
    /// <returns>A tuple of (Int32, Int32)</returns>
    public static (Int32 index, Int32 length) FindRepeatingSequence(this int[] array) =>
        array.FindRepeatingSequence(array.Length);

    /// <summary>
    /// Finds a repeating sequence in an array of integers.
    /// </summary>
    /// <param name="array">An array of integers.</param>
    /// <param name="count">The number of items in the array to look at.</param>
    /// <returns>A tuple of (Int32, Int32)</returns>
    public static (Int32, Int32) FindRepeatingSequence(this int[] array, int count)
    {
        for (var start = 0; start < count; start++)
        {
            // Lengths go up to half the remaining items so both copies fit. Example: for 1,2,1,2
            // start 0 finds length 2, giving (0, 2).
            for (var len = 1; len <= (count - start) / 2; len++)
            {
                var repeated = true;
                for (var i = 0; i < len; i++)
                {
                    if (array[i + start] != array[i + len + start])
                    {
                        repeated = false;
                        break;
                    }
                }
                if (repeated)
                {
                    // The earliest start wins, and within it the shortest repeat.
                    return (start, len);
                }
            }
        }

        // (-1, 0) means no adjacent repeat was found within count items.
        return (-1, 0);
    }

    public static DateTime GetDate(this string s)
    {
        try
        {
            // Ten or more characters are read as separated yyyy-mm-dd, otherwise as packed
            // yyyymmdd. Example: "2020-03-05" and "20200305" both give March 5.
            if (s.Length >= 10)
            {
                // Month and day of zero are raised to 1, so "2020-00-00" gives January 1.
                return new(int.Parse(s.Substring(0, 4)), Math.Max(int.Parse(s.Substring(5, 2)), 1), Math.Max(int.Parse(s.Substring(8, 2)), 1));
            }
            else
            {
                return new(int.Parse(s.Substring(0, 4)), Math.Max(int.Parse(s.Substring(4, 2)), 1), Math.Max(int.Parse(s.Substring(6, 2)), 1));
            }
        }
        catch (Exception)
        {
            // Any parse or range failure yields DateTime.MinValue instead of throwing.
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// Return the index of the largest value in the object IList.
    /// </summary>
    /// <param name="list">An anytype IList</param>
    /// <returns>The index of the highest value.</returns>
    public static int IndexOfHighestValue<T>(this IList<T> list)
        where T : IComparable
    {
        if (list.Count < 1)
        {
            throw new ArgumentOutOfRangeException("list", "Empty list");
        }
        int index = 0;
        var highestValue = list[0];
        for (int iCount = 1; iCount < list.Count; iCount++)
        {
            // Strict comparison keeps the first index when the highest value repeats.
            if (list[iCount].CompareTo(highestValue) > 0)
            {
                highestValue = list[iCount];
                index = iCount;
            }
        }
        return index;
    }


    /// <summary>
    /// Return the index of the smallest value in the object IList.
    /// </summary>
    /// <param name="list">An anytype IList</param>
    /// <returns>The index of the lowest value.</returns>
    public static int IndexOfLowestValue<T>(this IList<T> list)
        where T : IComparable
    {
        if (list.Count < 1)
        {
            throw new ArgumentOutOfRangeException("list", "Empty list");
        }
        int index = 0;
        var lowestValue = list[0];
        for (int iCount = 1; iCount < list.Count; iCount++)
        {
            // Strict comparison keeps the first index when the lowest value repeats.
            if (list[iCount].CompareTo(lowestValue) < 0)
            {
                lowestValue = list[iCount];
                index = iCount;
            }
        }
        return index;
    }

    /// <summary>
    /// Pad left a number with a specified number of zeros.
    /// </summary>
    public static string PadNumber(this int number, int length) =>
        number.ToString("D" + length.ToString());


    /// <summary>
    /// A simplistic plural-maker.
    /// </summary>
    public static string Plural(this int number, string zero, string one, string many) =>
        number switch
        {
            0 => zero,
            1 => one,
            _ => many
        };

    /// <summary>
    /// Pop objects off the stack until an "equal" one is found.
    /// </summary>
    public static T PopUntil<T>(this Stack<T> stack, T item)
    {
        // Checking first leaves the stack unchanged when the item is absent instead of emptying
        // it.
        if (!stack.Contains(item))
        {
            throw new ArgumentException("stack does not contain item");
        }
        T result;
        T top;
        do
        {
            // The matching item is popped too and returned; everything above it is discarded.
            top = result = stack.Pop();
        }
        while (!top!.Equals(item));
        return result;
    }

    /// <summary>
    /// Round an optional multiple of a number up.
    /// </summary>
    public static int RoundUpToMultiple(this int number, int multipleOf)
    {
        if (number < 0)
        {
            // Negative numbers round toward zero. Example: -7 to a multiple of 3 gives -6.
            int number2 = Math.Abs(number) % multipleOf;
            return number + number2;
        }

        int remainder = number % multipleOf;
        if (remainder != 0)
        {
            // Example: 7 to a multiple of 3 has remainder 1, giving 2 + 7 = 9.
            return (multipleOf - remainder) + number;
        }

        return number;
    }

    /// <summary>
    /// Return "0" or "1" from a boolean.
    /// </summary>
    public static string ZeroOrOne(this bool value) => (value ? "1" : "0");
}
