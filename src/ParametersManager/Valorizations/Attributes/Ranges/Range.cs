using System;
using System.Collections.Generic;
using System.Threading;

using ParametersManager.Descriptors.DataTypes;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class describing a range adapted to <see cref="Attribute"/>
   /// activation filter. A range contains two lists of <see cref="NumericRange"/>,
   /// one to represents ranges allowed for the attribute, the other to indicate 
   /// forbidden ranges. The ranges can be checked or not.</summary>
   /// 
   /// <seealso cref="IRange"/>
   public class Range : IValueRange, IRange
   {
      #region Private fields

      /// <summary>Represents the list of ranges and values being allowed.</summary>
      private InternalRange internalRange = null;

      /// <summary>Represents 2 bitwise constants to indicate, first if the <see cref="Range"/> is a default static range
      /// (a default range created at generation, which is cloned before any modification <see cref="SetDefaultStaticRange"/>) 
      /// and second if the <see cref="Range"/> should be checked or not <see cref="CheckRangeEnabled"/>.</summary>
      private RangeConstants.RangeState state = RangeConstants.RangeState.None;

      /// <summary>Object defining the lock used when methods want to change internal Range</summary>
      private readonly object internalRangelock = new Object ();
      #endregion
      #region Constructor(s)

      /// <summary>Constructor initializing the lists.</summary>
      public Range ()
      {
         // The state starts as None, so this setter turns on only the CheckRangeEnabled flag.
         CheckRangeEnabled = true; // By default we check range
      }

      /// <summary>Constructor initializing the lists.</summary>
      public Range (IDataType dataType)
         : this ()
      {            
         // The dataType argument must not be null. Its range text is parsed at once into allowed
         // and forbidden entries.
         this.UpdateInternalRange (dataType, dataType.GetRange ());
      }
      #endregion
      #region IRange Members

      public IList<IValueRange> AllowedValues
      {
         get
         {
            InitializeInternalRange ();
            lock (internalRangelock)
            {
               // The caller receives a snapshot copy of the list. Changing that list does not
               // change this range, although the contained range objects are still shared.
               return new List<IValueRange> (internalRange.AllowedValues);
            }
         }
      }

      public IList<IValueRange> ForbiddenValues
      {
         get
         {
            InitializeInternalRange ();
            lock (internalRangelock)
            {
               return new List<IValueRange> (internalRange.ForbiddenValues);
            }
         }
      }

      /// <summary>
      /// The value is added to the allowed side and cut out of the forbidden side, so the two sides
      /// never disagree about it. Cloning comes first, so a shared default range is never mutated.
      /// </summary>
      public void AddAllowedValue (object allowedValue)
      {
         InitializeInternalRange ();
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();

            AddToValues (this.internalRange.AllowedValues, allowedValue);
            RemoveFromValues (this.internalRange.ForbiddenValues, allowedValue);
         }
      }

      /// <summary>
      /// Unlike AddAllowedValue, the forbidden side is left untouched. The parser relies on this,
      /// so "+{5}-{5}" keeps both entries, and 5 is then rejected because forbidden entries win.
      /// </summary>
      public void AddRawAllowedValue (object allowedValue)
      {
         InitializeInternalRange ();
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();

            this.AddToValues (this.internalRange.AllowedValues, allowedValue);
         }
      }

      public void AddForbiddenValue (object forbiddenValue)
      {
         InitializeInternalRange ();
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();

            this.AddToValues (this.internalRange.ForbiddenValues, forbiddenValue);
            this.RemoveFromValues (this.internalRange.AllowedValues, forbiddenValue);
         }
      }

      public void AddRawForbiddenValue (object forbiddenValue)
      {
         InitializeInternalRange ();
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();

            this.AddToValues (this.internalRange.ForbiddenValues, forbiddenValue);
         }
      }

      /// <summary>
      /// Removing an allowed value does not simply drop it; it is made explicitly forbidden.
      /// </summary>
      public void RemoveAllowedValue (object allowedValue)
      {
         AddForbiddenValue (allowedValue);
      }

      /// <summary>
      /// Removing a forbidden value makes that value explicitly allowed.
      /// </summary>
      public void RemoveForbiddenValue (object forbiddenValue)
      {
         AddAllowedValue (forbiddenValue);
      }

      /// <summary>Getter and setter methods for <see cref="IRange.CheckRangeEnabled"/> property.
      /// Get whether the range is in use or not. If the range is 
      /// globally enabled, it checks if the checkRangeEnabled returned result.</summary>
      public bool CheckRangeEnabled
      {
         get
         {
            return _isCheckRangeEnabled (state);
         }
         set
         {
            // The flag is toggled only when it differs from the requested value, because the XOR
            // would otherwise flip a state that already matches.
            if (_isCheckRangeEnabled (state) != value)
            {
               state ^= RangeConstants.RangeState.CheckRangeEnabled;
            }
         }
      }

      /// <summary>Getter method for <see cref="IRange.IsDefaultRange"/> property.
      /// Get whether the range is static default range (default range from xml data model appended at generation)
      /// and cannot be modified or whether range is none static (default range computed at the runtime of the program). 
      /// If no default range is defined and a range is added so it's not default and won't be updated.</summary>
      public bool IsDefaultRange
      {
         // This stays true until the first modification, when PrepareInternalRangeForModification
         // clones the shared range and clears the flag.
         get
         {
            return _isDefaultStaticRange (state);
         }
      }
      #endregion
      #region Private methods

      /// <summary>Method ensuring that internal range containing all the allowed and forbidden ranges
      /// is initialized.</summary>
      private void InitializeInternalRange ()
      {
         if (this.internalRange == null)
         {
            this.internalRange = new InternalRange ();
         }
      }
      #endregion
      #region IValueRange Members

      /// <summary>
      /// Forbidden entries take priority over allowed ones. A value passes only when no forbidden
      /// entry contains it and at least one allowed entry does. With checking disabled, every value
      /// passes.
      /// </summary>
      public bool IsInRange (object valueToCheck)
      {
         bool isInRange = false;
         bool resultForbiddenValue = false;

         if (CheckRangeEnabled)
         {
            // When the internal range is still null and checking is enabled, every value is
            // rejected.
            if (internalRange != null)
            {
               lock (internalRangelock)
               {
                  foreach (IValueRange forbiddenValue in internalRange.ForbiddenValues)
                  {
                     // If the value is in at least one forbidden value, we can exit the function, the value won't be authorized          
                     if (forbiddenValue.IsInRange (valueToCheck))
                     {
                        resultForbiddenValue = true;
                        break;
                     }
                  }

                  // The value to check isn't in any forbidden values
                  if (resultForbiddenValue == false)
                  {
                     // And we check is we can find it in the allowed values
                     foreach (IValueRange allowedValue in internalRange.AllowedValues)
                     {
                        if (allowedValue.IsInRange (valueToCheck))
                        {
                           isInRange = true;
                           break;
                        }
                     }
                  }
               }
            }
         }
         else
         {
            isInRange = true;
         }
         return isInRange;
      }
      #endregion
      #region Private methods
      /// <summary>
      /// Only the first range that contains the value is changed, so the value stays in any later
      /// overlapping range. For example, removing 5 from [1,10] leaves [1,4] and [6,10].
      /// </summary>
      private void RemoveFromValues (List<IValueRange> values, object value)
      {
         IValueRange rangeToRemove = null;

         foreach (IValueRange range in values)
         {
            // We can find a IValueRange containing the value to remove
            if (range.IsInRange (value))
            {
               rangeToRemove = range;
               break;
            }
         }

         // If we have a range to modify, we delete and we add the result to the values list
         if (rangeToRemove != null)
         {
            // We have a range which contain an enumeration of values
            if (typeof (SetRange).IsInstanceOfType (rangeToRemove))
            {
               SetRange setRange = (SetRange) rangeToRemove;
               setRange.RemoveValue (value);

               // An empty set is dropped so the list never keeps an entry that matches nothing.
               if (setRange.Count == 0)
               {
                  values.Remove (setRange);
               }
            }
            else if (typeof (NumericRange).IsInstanceOfType (rangeToRemove))
            {
               IValueRange[] newValues = ((NumericRange) rangeToRemove).Split (value);
               values.Remove (rangeToRemove);
               values.AddRange (newValues);
            }
         }
      }

      /// <summary>
      /// New values always go into the first set found in the list, and a new set is created only
      /// when the list has none. A value already covered by any range, numeric or set, is not added
      /// again.
      /// </summary>
      private void AddToValues (ICollection<IValueRange> values, object value)
      {
         bool isInRange = false;
         SetRange setRange = null;

         foreach (IValueRange range in values)
         {
            if (typeof (ISetRange).IsInstanceOfType (range))
            {
               setRange = (SetRange) range;
               break;
            }
         }

         foreach (IValueRange range in values)
         {
            if (range.IsInRange (value))
            {
               isInRange = true;
               break;
            }
         }

         // The current value is not in any values, we add it
         if (isInRange == false)
         {
            // No SetRange instance found, create and add new
            if (setRange == null)
            {
               setRange = new SetRange ();
               values.Add (setRange);
            }
            setRange.AddValue (value);
         }
      }

      private static bool _isCheckRangeEnabled (RangeConstants.RangeState s)
      {
         return ((s & RangeConstants.RangeState.CheckRangeEnabled) == RangeConstants.RangeState.CheckRangeEnabled);
      }

      private static bool _isDefaultStaticRange (RangeConstants.RangeState s)
      {
         return ((s & RangeConstants.RangeState.DefaultStaticRange) == RangeConstants.RangeState.DefaultStaticRange);
      }

      /// <summary>
      /// This is copy-on-write for a default static range that other Range instances share. The
      /// first edit clones it and clears the flag, so later edits touch only this instance's copy.
      /// Callers already hold internalRangelock, and Monitor locks are reentrant, so locking again
      /// here is allowed.
      /// </summary>
      private void PrepareInternalRangeForModification ()
      {
         if (_isDefaultStaticRange(state) && internalRange!=null)
         {
            lock (internalRangelock)
            {
               internalRange = internalRange.Clone ();
               this.state &= ~RangeConstants.RangeState.DefaultStaticRange;
            }
         }
      }

      private void UpdateInternalRange (IDataType dataType, string newRange)
      {
         // Clear empties the lists first; on a default static range it clones before clearing, so
         // the shared default is not wiped.
         this.Clear ();

         // A null or empty text leaves the range with no entries, so IsInRange rejects everything
         // while checking is enabled.
         if (!string.IsNullOrEmpty(newRange))
         {
            char[] str = newRange.ToCharArray();

            bool isAllowed = false;
            int idxBegin = 0;
            int idxEnd = 0;

            // The text is a sequence of segments. Each segment is an optional '+' (allowed) or '-'
            // (forbidden) followed by [min,max] or {a,b,...}, and a missing sign means allowed.
            // For example, "+[1,10]-{5}" allows 1 to 10 and forbids 5. The j = idxEnd, j++ step
            // resumes just after the closing bracket.
            for (int j = 0; j < str.Length; j = idxEnd, j++)
            {
               // Move to the next position
               if (str[j] == '+')
               {
                  isAllowed = true;
                  idxBegin = j + 1;
               }
               else if (str[j] == '-')
               {
                  isAllowed = false;
                  idxBegin = j + 1;
               }
               else
               {
                  // it's fine, we are already at the right position
                  isAllowed = true;
                  idxBegin = j;
               }

               // Is this a Range ?
               if (str[idxBegin] == '[')
               {
                  try
                  {
                     // Find range end index
                     idxEnd = newRange.IndexOf(']', idxBegin + 1);

                     // If the closing ']' is missing, IndexOf returns -1 and Substring throws. An
                     // item with fewer than two bounds throws on range[1]. Either way the catch
                     // stops parsing and keeps the segments already added.
                     string[] range = newRange.Substring(idxBegin + 1, idxEnd - idxBegin - 1).Split(AttributsConstants.rangeValueSep, StringSplitOptions.RemoveEmptyEntries);

                     // Add range item
                     NumericRange newNumericRange = dataType.CreateValueRange(dataType.ParseStringValue(range[0]), dataType.ParseStringValue(range[1]));

                     if (isAllowed)
                     {
                        // Allowed
                        this.AddAllowedValueRange(newNumericRange);
                     }
                     else
                     {
                        // Not allowed
                        this.AddForbiddenValueRange(newNumericRange);
                     }
                  }
                  catch
                  {
                     break;
                  }
               }
               else if (str[idxBegin] == '{')
               {
                  // Is this a Set ?
                  // Find set end index
                  try
                  {
                     idxEnd = newRange.IndexOf('}', idxBegin + 1);

                     // Set items are added raw, so an allowed set and a forbidden set that share a
                     // value do not cancel each other while the text is parsed.
                     string[] set = newRange.Substring(idxBegin + 1, idxEnd - idxBegin - 1).Split(AttributsConstants.setValueSep, StringSplitOptions.RemoveEmptyEntries);

                     foreach (string item in set)
                     {
                        object setItem = dataType.ParseStringValue(item);

                        if (isAllowed)
                        {
                           this.AddRawAllowedValue(setItem);
                        }
                        else
                        {
                           this.AddRawForbiddenValue(setItem);
                        }
                     }
                  }
                  catch
                  {
                     break;
                  }
               }
               else
               {
                  // not a begin pattern (should never happen)
                  break;
               }
            }
         }
      }

      /// <summary>Add a range of allowed value.</summary>
      /// <param name="range">New allowed range.</param>
      public void AddAllowedValueRange (NumericRange range)
      {
         InitializeInternalRange ();

         // Lock borrowed value, to avoid threading problem
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();
            this.internalRange.AllowedValues.Add (range);
         }
      }

      /// <summary>Add a range of forbidden value.</summary>
      /// <param name="range">New forbidden range.</param>
      public void AddForbiddenValueRange (NumericRange range)
      {
         InitializeInternalRange ();

         // Lock borrowed value, to avoid threading problem
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();
            this.internalRange.ForbiddenValues.Add (range);
         }
      }

      /// <summary>Add a range of allowed value.</summary>
      /// <param name="range">New allowed range.</param>
      public void AddAllowedRange (IValueRange range)
      {
         InitializeInternalRange ();

         // Lock borrowed value, to avoid threading problem
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();
            this.internalRange.AllowedValues.Add (range);
         }
      }

      /// <summary>Add a range of forbidden value.</summary>
      /// <param name="range">New forbidden range.</param>
      public void AddForbiddenRange (IValueRange range)
      {
         InitializeInternalRange ();

         // Lock borrowed value, to avoid threading problem
         lock (internalRangelock)
         {
            this.PrepareInternalRangeForModification ();
            this.internalRange.ForbiddenValues.Add (range);
         }
      }

      /// <summary>Clear all values in range, whether they're checked or forbidden. You will have to call
      /// <see cref="CheckRangeEnabled"/> after this method is called to set whether the range must be checked or not.</summary>
      public void Clear ()
      {
         if (this.internalRange != null)
         {
            // Lock borrowed value, to avoid threading problem
            lock (internalRangelock)
            {
               this.PrepareInternalRangeForModification ();
               this.internalRange.AllowedValues.Clear ();
               this.internalRange.ForbiddenValues.Clear ();
            }
         }
      }

      /// <summary>Getter method for <see cref="IRange.InternalRange"/> property.</summary>
      public InternalRange InternalRange
      {
         // This returns the live object rather than a copy. It may be null, or it may be a default
         // range shared with other instances.
         get
         {
            return internalRange;
         }
      }

      /// <summary>Set the default static range (default range from xml data model appended at generation)
      /// and set the flag so this range will not be updatable <see cref="IRange.UpdateRange"/>.</summary>
      /// <param name="defaultStaticRange">The internal range of the new range.</param>
      public void SetDefaultStaticRange (InternalRange defaultStaticRange)
      {
         // The default range is stored by reference, not copied. The flag makes the first
         // modification clone it.
         internalRange = defaultStaticRange;
         state |= RangeConstants.RangeState.DefaultStaticRange;
      }

      /// <summary>Update the range. If <paramref name="newRange"/> is the range of <paramref name="dataType"/> and a default range exists,
      /// the default static range is used. Otherwise it computes every allowed and forbidden ranges and update the values.</summary>
      /// <param name="dataType">Metatype needed to read information from <paramref name="newRange"/> string.</param>
      /// <param name="newRange">New range reader string to create new range.</param>
      public virtual void UpdateRange (IDataType dataType, string newRange)
      {
         // When the text equals the data type's own range and a default range exists, that default
         // is shared instead of parsing the text again.
         if (dataType.GetRange() == newRange
            && dataType.GetDefaultRange() != null)
         {
            SetDefaultStaticRange(dataType.GetDefaultRange().InternalRange);
         }
         else
         {
            UpdateInternalRange(dataType, newRange);
         }
      }
      #endregion
   }
}
