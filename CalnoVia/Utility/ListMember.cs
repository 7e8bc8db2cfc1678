/*
 * Wraps a list that is only allocated on the first Add; until then Count is zero and enumeration
 * walks a shared empty list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace CalnoVia.Utility;
public class ListMember<T> : IEnumerable<T>
{
   /// <summary>
   /// Shared by every instance with the same T, and only read while items is null.
   /// </summary>
   protected static List<T> emptyList = new List<T>();

   /// <summary>
   /// Lets the compiler treat items as non-null after Add returns.
   /// </summary>
   [MemberNotNull(nameof(items))]
   public T Add(T item)
   {
      if (items == null)
         items = new List<T>();
      items.Add(item);
      return item;
   }

   protected List<T>? items;

   public int Count
   {
      get
      {
         if (items != null) return items.Count;
         return default;
      }
   }

   public IEnumerator<T> GetEnumerator()
   {
      if (items == null)
         return (IEnumerator<T>)emptyList.GetEnumerator();
      return (IEnumerator<T>)items.GetEnumerator();
   }

   IEnumerator IEnumerable.GetEnumerator()
   {
      return GetEnumerator();
   }
}
