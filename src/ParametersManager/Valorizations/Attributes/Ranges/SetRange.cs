using System;
using System.Collections;
using System.Collections.Generic;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class verifying if a value is in a range defined by a list of values allowed.
   /// It's the default range (whithout delimiter) as <code>{2,4,10}</code>.</summary>
   sealed class SetRange : IValueRange, ISetRange
   {
      #region Private fields
      /// <summary>
      /// The rank only ever increases and is never reused after a removal, so sorting by rank
      /// always reproduces insertion order.
      /// </summary>
      private int rank;
      /// <summary>
      /// Keys are the stored values and the entries are their ranks. Membership uses the boxed
      /// value's Equals with no conversion, so a boxed int 5 does not match a boxed ushort 5,
      /// unlike NumericRange.
      /// </summary>
      private Hashtable values = new Hashtable();
      #endregion
      #region Constructor(s)
      /// <summary>Create a default set.</summary>
      public SetRange ()
      { }

      /// <summary>Constructor initializing the list with values.</summary>
      /// <param name="defaultValues">Array of <see cref="object"/> containing the default values.</param>
      public SetRange(params object[] defaultValues)
      {
         foreach (object o in defaultValues)
         {
            // Hashtable.Add throws on a duplicate, so the values passed to this constructor must
            // be distinct.
            values.Add(o, rank++);
         }
      }
      #endregion

      #region Public methods/properties
      public List<object> Values
      {
         get
         {
            lock (values)
            {
               List<object> listValues = new List<object>();

               // Order values
               ArrayList orderedValues = new ArrayList (values);
               // Hashtable enumeration has no defined order, so entries are sorted by rank to
               // return values in insertion order.
               orderedValues.Sort (new SetRangeValueComparer ());

               foreach (DictionaryEntry entry in orderedValues)
               {
                  listValues.Add (entry.Key);
               }

               return listValues;
            }
         }
      }

      /// <summary>Count the list of values.</summary>
      public int Count
      {
         get
         {
            lock (values)
            {
               return values.Count;
            }
         }
      }

      ///<summary>Add a value to the range</summary>
      public void AddValue(object valueToAdd)
      {
         lock (values)
         {
            // Adding a duplicate does nothing and keeps the value's original rank.
            if (!values.Contains(valueToAdd))
            {
               values.Add(valueToAdd, rank++);
            }
         }
      }

      /// <summary>Remove a value from the range</summary>
      public void RemoveValue(object valueToRemove)
      {
         lock (values)
         {
            if (values.Contains(valueToRemove))
            {
               values.Remove(valueToRemove);
            }
         }
      }

      public bool IsInRange(object valueToCheck)
      {
         lock (values)
         {
            return (values.Contains(valueToCheck));
         }
      }

      class SetRangeValueComparer : Comparer<DictionaryEntry>
      {
         public override int Compare (DictionaryEntry x, DictionaryEntry y)
         {
            return ((int) x.Value).CompareTo (y.Value);
         }
      }
      #endregion
   }
}
