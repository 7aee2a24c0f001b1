/*
 * Checks values against an inclusive [min, max] interval whose typed behaviour comes from
 * subclasses. Subclasses convert inputs, give the next or previous value and build new instances.
 * The IsInRange, IsBeforeRange and IsAfterRange checks first convert the input, then require it to
 * have min's runtime type before comparing. Split removes one value and returns zero, one or two
 * pieces. GetNewRange turns a single-point piece into a SetRange.
 */
using System;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class verifying if a value is in a range defined by a min and a
   /// max value.</summary>
   public abstract class NumericRange : IValueRange, INumericRange
   {
      #region Private fields
      private readonly Type baseType;
      private IComparable maxValue;
      private IComparable minValue;
      #endregion
      #region Constructor(s)
      /// <summary>Constructor initializing the values with the minimum and maximum values.</summary>
      /// <param name="minValue">Minimum value.</param>
      /// <param name="maxValue">Maximum value.</param>
      protected NumericRange (IComparable minValue, IComparable maxValue)
      {
         this.MINValue = minValue;
         this.MAXValue = maxValue;

         // Comparisons later accept only values of this runtime type. A null min throws here.
         baseType = MINValue.GetType ();
      }
      #endregion
      #region Public properties
      /// <summary>
      /// The bounds are set only by the constructor. Reads and writes lock on the instance.
      /// </summary>
      private IComparable MAXValue
      {
         get
         {
            lock(this)
            {
               return this.maxValue;
            }
         }
         set
         {
            lock(this)
            {
               this.maxValue = value;
            }
         }
      }

      private IComparable MINValue
      {
         get
         {
            lock(this)
            {
               return this.minValue;
            }
         }
         set
         {
            lock(this)
            {
               this.minValue = value;
            }
         }

      }
      public object MaxValue
      {
         get
         {
            return this.MAXValue;
         }
      }

      public object MinValue
      {
         get
         {
            return this.MINValue;
         }
      }
      #endregion
      #region Methods

      #region IValueRange
      /// <summary>Convert from string to type if necessary (it happens if the range declaration is with a string).</summary>
      protected abstract object ConvertToRangeType (object valueToCheck);

      /// <summary>Create a new instance by the type.</summary>
      protected abstract NumericRange CreateNumericRange (IComparable max, IComparable min);

      protected abstract IComparable GetPreviousValue (object value);

      protected abstract IComparable GetNextValue (object value);
      
      public bool IsInRange (object valueToCheck)
      {
         bool inRange = false;

         object val = ConvertToRangeType (valueToCheck);

         // The type test runs first and && short-circuits, so CompareTo never receives an
         // unconverted foreign value. Bounds are inclusive: for [3,10] and 10, min compares -1 and
         // max compares 0, so the result is true.
         if (baseType.IsInstanceOfType (val) &&
              this.MINValue.CompareTo (val) <= 0 &&
              this.MAXValue.CompareTo (val) >= 0)
         {
            inRange = true;
         }
         return inRange;
      }

      public bool IsBeforeRange (object valueToCheck)
      {
         bool inRange = false;
         object val = ConvertToRangeType (valueToCheck);
         // For [3,10], the value 2 gives true. A value that cannot be converted is neither before,
         // in nor after the range.
         if (baseType.IsInstanceOfType (val) &&
              this.MINValue.CompareTo (val) > 0)
         {
            inRange = true;
         }
         return inRange;
      }

      public bool IsAfterRange (object valueToCheck)
      {
         bool inRange = false;
         object val = ConvertToRangeType (valueToCheck);
         if (baseType.IsInstanceOfType (val) &&
              this.MAXValue.CompareTo (val) < 0)
         {
            inRange = true;
         }
         return inRange;
      }

      /// <summary>
      /// The value goes to CompareTo without ConvertToRangeType, so it must already have the
      /// range's type.
      /// </summary>
      public virtual IValueRange[] Split (object value)
      {
         // case where the value split the first value. (eg: [3,10] with value = 3)
         IValueRange[] result;
         if (this.MINValue.CompareTo (value) == 0)
         {
            IComparable newMin = GetNextValue (this.MINValue);
            IValueRange newRange = GetNewRange (newMin, this.MAXValue);

            // For [3,4] split at 3, GetNewRange(4,4) gives SetRange{4}. For [3,3], newMin 4
            // exceeds max 3, so the result is an empty array.
            if (newRange != (null))
               result = new IValueRange[] {newRange};
            else
               result = new IValueRange[0];
         }
         else
         if (this.MAXValue.CompareTo (value) == 0)
         {
            IComparable newMax = GetPreviousValue (this.MAXValue);
            IValueRange newRange = GetNewRange (this.MINValue, newMax);
            if (newRange != (null))
               result = new IValueRange[] {newRange};
            else
               result = new IValueRange[0];
         }
         else
         {
            // For [3,10] split at 6, the result is [3,5] and [7,10]. For [3,5] split at 4, each
            // side collapses to a SetRange: {3} and {5}.
            IComparable newMin = GetNextValue (value);
            IComparable newMax = GetPreviousValue (value);
            IValueRange range1 = GetNewRange (this.MINValue, newMax);
            IValueRange range2 = GetNewRange (newMin, this.MAXValue);
            result = new IValueRange[] {range1, range2};
         }
         return result;
      }

      /// <summary>
      /// Returns a SetRange for a single point, a new typed range when max &gt; min, and null when
      /// max &lt; min.
      /// </summary>
      private IValueRange GetNewRange (IComparable min, IComparable max)
      {
         IValueRange valueRange = null;
         if (max.CompareTo (min) == 0)
         {
            valueRange = new SetRange (max);
         }
         else if (max.CompareTo (min) > 0)
         {
            // Arguments go in (max, min) order, matching the abstract signature. Subclasses pass
            // them back as (min, max).
            valueRange = this.CreateNumericRange (max, min);
         }
         return valueRange;
      }
      #endregion
      #endregion
   }
}
