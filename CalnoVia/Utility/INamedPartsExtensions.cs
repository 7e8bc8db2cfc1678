using System;
using CalnoVia.Text;
namespace CalnoVia.Utility;

/// <summary>
/// Helpers for joining strings and for reading values whose keys are a shared prefix followed by a
/// number.
/// </summary>
public static class INamedPartsExtensions
{
   /// <summary>
   /// Caps the slots GetPartsByPrefix fills, so part numbers can only be 0 to 9.
   /// </summary>
   private const int kMaxNumberedParts = 10;

   /// <summary>
   /// Combines multiple strings together with a separator ("||"). 
   /// This could be used to combine validation errors with a combinator that can be broken apart during display.
   /// </summary>
   /// <param name="strings"></param>
   /// <param name="startIndex"></param>
   /// <returns></returns>
   public static string Concatenate(this string[] strings, int startIndex)
   {
      // A null array gives an empty string, and so does a startIndex at or past the end.
      if (strings == null) return string.Empty;
      var sb = StringBuilderPool.Get();
      try
      {
         for (int i = startIndex; i < strings.Length; i++)
         {
            if (i > startIndex)
            {
               // An empty element leaves the builder ending in "|| ". Dropping that trailing space
               // keeps the spacing single, so {"a","","c"} gives "a || || c".
               if (sb.EndsWith("|| ")) --sb.Length;
               sb.Append(" || ");
            }
            var s = strings[i];
            if (!s.IsNullOrEmpty())
               sb.Append(s);
         }
         return sb.ToString();
      }
      finally
      {
         StringBuilderPool.Return(sb);
      }
   }

   /// <summary>
   /// Get the highest number in a sequence of names.
   /// </summary>
   /// <param name="parts">dictionary of key value pairs. keys from this dictionary will be compared with the prefix.</param>
   /// <param name="prefix">the prefix of values to compare with</param>
   /// <returns></returns>
   public static int GetHighestPartNumber(this INamedParts parts, string prefix)
   {
      // Starts at 0, so with no matching key the result is 0 and negative numbers never win.
      var highest = 0;
      foreach (var pair in parts)
      {
         if (pair.Key.StartsWithIgnoreCase(prefix))
         {
            var number = GetPartNumber(pair.Key, prefix);
            highest = Math.Max(number, highest);
         }
      }
      return highest;
   }

   /// <summary>
   /// Get values in a numbered sequence.
   /// </summary>
   /// <param name="parts">dictionary of key value pairs. keys from this dictionary will be compared with the prefix.</param>
   /// <param name="prefix">the prefix of values to compare with</param>
   /// <param name="startIndex">the index to start at.</param>
   /// <returns></returns>
   public static string?[] GetPartsByPrefix(this INamedParts parts, string prefix, int startIndex)
   {
      string?[]? array = null;
      var highest = 0;
      foreach (var pair in parts)
      {
         if (pair.Key.StartsWithIgnoreCase(prefix))
         {
            var number = GetPartNumber(pair.Key, prefix);
            // Numbers outside 0 to 9 fall into slot 0, so "Name12" with prefix "Name" overwrites
            // whatever "Name0" stored. When two keys give the same number, the later one wins.
            if (number < 0 || number >= kMaxNumberedParts) number = 0;
            if (array == null) array = new string[kMaxNumberedParts];
            array[number] = pair.Value;
            highest = Math.Max(number, highest);
         }
      }
      if (array == null) return Array.Empty<string>();
      // make a new array the correct size, ignore the above size
      // because only used kMaxNumberedParts upper limit as protection.
      var result = new string?[highest + 1];
      // Entries below startIndex stay null. A lone key equal to the prefix counts as 1, so the
      // result is {null, value}.
      for (int i = startIndex; i <= highest; i++)
      {
         result[i] = array[i];
      }
      return result;
   }

   /// <summary>
   /// Get the number after a prefix in a named element, or 1 when the key has nothing after the prefix.
   /// </summary>
   /// <param name="key">The key in the dictionary collection. Numbered.</param>
   /// <param name="prefix">The prefix to look for.</param>
   /// <returns></returns>
   private static int GetPartNumber(string key, string prefix)
   {
      // A key with nothing after the prefix counts as part 1.
      if (key.Length <= prefix.Length)
         return 1;
      return key.ParseInt(prefix.Length, key.Length - prefix.Length);
   }
}
