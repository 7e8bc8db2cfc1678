using System;
using System.Collections.Generic;
using CalnoVia.Text;
namespace CalnoVia.Utility;
/// <summary>
/// Sort lists where more than one is occurring
/// </summary>
/// <typeparam name="T"></typeparam>
public static class ListsSort<T>
   where T : IComparable<T>
{
   public static void Sort(List<List<T>> lists)
   {
      Sort(lists, 0);
   }

   private static void Sort(List<List<T>> lists, int listIndex)
   {
      // With at most one list left, there is nothing to compare against.
      if (listIndex >= lists.Count - 1) return;
      var matches = GetMatches(lists, listIndex);
      // find the list with the most matches
      var bestMatch = matches.IndexOfHighestValue();
      // With no best match index, the current list stays where it is and sorting moves on to the
      // next one.
      if (bestMatch != -1)
      {
         // add the best matching list to the current list
         listIndex = AdjustLists(lists, listIndex, bestMatch);
      }
      else
      {
         listIndex++;
      }
      // Recursion goes one level deeper per step, so its depth grows with the number of lists.
      if (listIndex < lists.Count) 
         Sort(lists, listIndex);
   }

   /// <summary>
   /// Merge the best match intersection between the two lists.
   /// Example: (2,3,5) and (3,4,7,12).
   /// If the list with the lowest count is the full subset of the longer
   /// list, then the larger list contains the subset at the start of
   /// the list, and the smaller list should be deleted.
   /// If the list with highest cont has the full subset, then the small
   /// list should be swapped with the larger list.
   /// 
   /// If the most intersection is a partial intersection, then fill
   /// whichever list did not move with the smaller list next item where
   /// the move occurred. If the move occurred in the last item it does not
   /// matter what is put after since the next iteration of the list should be
   /// sorted, so put the highest list in the next position.
   /// </summary>
   /// <param name="lists"></param>
   /// <param name="listIndex"></param>
   /// <param name="bestMatch"></param>
   /// <returns></returns>
   private static int AdjustLists(List<List<T>> lists, int listIndex, int bestMatch)
   {
      var subset = GetSubsetListOf(lists[listIndex], lists[bestMatch]);
      if (subset != null)
      {
         // When the current list is the prefix of the match, the longer list takes its place, so
         // the list kept is always the longer one.
         if (ReferenceEquals(subset, lists[listIndex]))
         {
            lists[listIndex] = lists[bestMatch];
         }
         lists.RemoveAt(bestMatch);
         // it will reevaluate the list again
         return listIndex;
      }
      else if (bestMatch != listIndex + 1)
      {
         var temp = lists[listIndex + 1];
         lists[listIndex + 1] = lists[bestMatch];
         lists[bestMatch] = temp;
      }
      return listIndex + 1;
   }

   /// <summary>
   /// Return the list that is the subset of the other.
   /// If the subset is correct then the largest list will match the smaller list
   /// completely.
   /// </summary>
   /// <param name="list1"></param>
   /// <param name="list2"></param>
   /// <returns></returns>
   private static List<T>? GetSubsetListOf(List<T> list1, List<T> list2)
   {
      List<T> larger;
      List<T> smaller;
      // On equal lengths list2 counts as the smaller one. Identical lists therefore return list2,
      // so the current list is kept and the duplicate is removed.
      if (list1.Count >= list2.Count)
      {
         larger = list1;
         smaller = list2;
      }
      else
      {
         larger = list2;
         smaller = list1;
      }
      // (2,3) against (2,3,5) returns (2,3). (2,3,5) against (3,4,7,12) returns null.
      for (int i = 0; i < smaller.Count; i++)
      {
         // null not possible since smaller length larger
         if (smaller[i].CompareTo(larger[i]) != 0)
            return null;
      }
      return smaller; // could be either one if they are equal.
   }

   /// <summary>
   /// Get the overlap of each list after this list with this list
   /// The matches will decrease consequently while getting closer to the last list.
   /// </summary>
   /// <param name="lists"></param>
   /// <param name="listIndex"></param>
   /// <returns></returns>
   private static List<int> GetMatches(List<List<T>> lists, int listIndex)
   {
      var list1 = lists[listIndex];
      var matches = new List<int>(lists.Count);
      // Entries at or before listIndex stay 0 so that match positions line up with list positions.
      for (int j = 0; j < lists.Count; j++)
      {
         int matching = 0;
         if (j > listIndex)
         {
            matching = GetMatches(list1, lists[j]);
         }
         matches.Add(matching);
      }
      return matches;
   }

   /// <summary>
   /// The number of inital matching objects between two lists.
   /// The best match can be subset but should not be partial unless there
   /// is no subset. This is because the best match partial may not have
   /// the best complementing match that completes a list. However, if all
   /// other matching lists are identical or the largest number of lists
   /// are identical, then that list will be selected. Sorting favors
   /// the largest list, so it will be the longest when the process is complete.
   /// </summary>
   /// <param name="list1"></param>
   /// <param name="list2"></param>
   /// <returns></returns>
   public static int GetMatches(List<T> list1, List<T> list2)
   {
      // Counts common leading items and stops at the first difference or at the end of the shorter
      // list. (2,3,5) and (2,3,7,9) give 2.
      int matching = 0;
      for (int k = 0; k < list1.Count; k++)
      {
         if (k < list2.Count)
         {
            if (list1[k].CompareTo(list2[k]) == 0)
            {
               matching += 1;
               continue;
            }
         }
         break;
      }
      return matching;
   }

   public static string ShowLists(List<List<T>> lists, List<T>? matches, int round)
   {
      var sb = StringBuilderPool.Get();
      try
      {
         sb.AppendLine().Append($"Round {round}").AppendLine();
         for (int j = 0; j < lists.Count; j++)
         {
            // '>' marks the list whose index equals round.
            if (j == round) sb.Append('>');
            sb.Append($"List {j}");
            if (matches != null)
            {
               // matches must hold at least lists.Count entries.
               sb.Append($", matches={matches[j]}");
            }
            sb.Append(" [");
            for (int k = 0; k < lists[j].Count; k++)
            {
               if (k > 0) sb.Append(", ");
               sb.Append(lists[j][k].ToString());
            }
            sb.AppendLine("]");
         }
         return sb.ToString();
      }
      finally
      {
         StringBuilderPool.Return(sb);
      }
   }
}
