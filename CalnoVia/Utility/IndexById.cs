using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace CalnoVia.Utility;

/// <summary>
/// Store items by ID in an array that provides constant time lookup. 
/// Each ID takes up the size of a pointer.
/// As an ID indexed array, the memory would be ID * pointer size.
/// The array grows in fixed blocks, so it is not reallocated each time a new item is added.
/// </summary>
/// <typeparam name="T"></typeparam>
public class IndexById<T> : IIndexById<T>
   where T : class
{
   /// <summary>
   /// Capacity grows in multiples of this block size.
   /// </summary>
   private const int kAllocSize = 1024;
   private T[]? items;
   /// <summary>
   /// Starts at 0, so Length is 1 and slot 0 is scanned even when the index is empty.
   /// </summary>
   private int highestID = 0;

   public IndexById() : this(kAllocSize)
   {
   }

   public IndexById(int capacity)
   {
      Capacity = capacity;
   }

   public T this[int ID]
   {
      get { return GetItem(ID); }
   }

   /// <summary>
   /// Width of array
   /// </summary>
   public int Capacity
   {
      get
      {
         if (items != null) return items.Length;
         return 0;
      }
      set
      {
         // Array.Resize keeps existing items up to the new size and creates the array when it is
         // null.
         Array.Resize(ref items, value);
      }
   }

   /// <summary>
   /// The number of items added.
   /// </summary>
   public int Count { get; private set; }

   /// <summary>
   /// The highest ID, to know when to terminate searching.
   /// </summary>
   public int HighestID
   {
      get { return highestID; }
   }

   /// <summary>
   /// The upper bound - greater than the HighestID as the upper bound is not inclusive.
   /// </summary>
   public int Length
   {
      get { return highestID + 1; }
   }

   /// <summary>
   /// Store an item by ID.
   /// </summary>
   /// <param name="item"></param>
   /// <param name="ID"></param>
   public void AddItem(T item, int ID)
   {
      if (ID >= Capacity)
         Capacity = ((kAllocSize - (ID % kAllocSize)) + ID);
      if (ID > highestID) highestID = ID;
      items![ID] = item;
      // Count counts calls, so storing twice under the same ID adds two.
      Count++;
   }

   /// <summary>
   /// Lookup the item by ID. This is constant time since it is an array and 
   /// the ID is the index of the array.
   /// </summary>
   /// <param name="ID"></param>
   /// <returns></returns>
   public T GetItem(int ID)
   {
      // Capacity always exceeds highestID, so the bound check keeps the index inside the array. An
      // empty slot throws instead of returning null.
      if (ID <= highestID && items![ID] != null)
         return items[ID];
      throw new RecordNotFoundException($"{typeof(T).Name}[{ID}] not found");
   }

   /// <summary>
   /// Lookup the item by ID. This is constant time since it is an array and 
   /// the ID is the index of the array.
   /// </summary>
   /// <param name="ID">The ID to search by</param>
   /// <returns>The item or null if not found.</returns>
   public T? GetItemOrNull(int ID)
   {
      if (ID <= highestID && items![ID] != null)
         return items[ID];
      return null;
   }

   /// <summary>
   /// Lookup the item by ID. This is constant time since it is an array and 
   /// the ID is the index of the array.
   /// </summary>
   /// <param name="ID">The ID to search by</param>
   /// <param name="item">The item returned. Can be null if false.</param>
   /// <returns>True if an item was found for the ID</returns>
   public bool TryGetItem(int ID, [MaybeNullWhen(false)] out T? item)
   {
      if (ID <= highestID && items![ID] != null)
      {
         item = items[ID];
         return true;
      }
      item = null;
      return false;
   }

   IEnumerator IEnumerable.GetEnumerator()
   {
      return GetEnumerator();
   }

   /// <summary>
   /// Get an enumerator to enumerate the non-null items.
   /// </summary>
   /// <returns>an enumerator to enumerate through the items</returns>
   public IEnumerator<T> GetEnumerator()
   {
      // Empty index: nothing to scan.
      if (Count == 0) yield break;
      // skip the null items
      for (int i = 0; i <= highestID; i++)
      {
         // ReSharper disable once ConditionIsAlwaysTrueOrFalse
         if (items![i] is not null) yield return items[i];
      }
   }
}
