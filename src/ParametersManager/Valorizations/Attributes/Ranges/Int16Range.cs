using System;
using System.Globalization;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class verifying if a value is in a Int16-type range.</summary>
   sealed class Int16Range : NumericRange
   {
      #region Constructor(s)
      /// <summary>Constructor initializing the values with the minimum and ,ximum values.</summary>
      public Int16Range ()
         : base (/*minValue:*/ short.MinValue, /*maxValue:*/ short.MaxValue)
      {}

      /// <summary>Constructor initializing the values with the minimum and maximum values.</summary>
      /// <param name="min">Minimum value.</param>
      /// <param name="max">Maximum value.</param>
      public Int16Range (IComparable min, IComparable max)
         : base (min, max)
      {}
      #endregion
      #region Private methods

      /// <summary>Convert from string to type if necessary (it happens if the range declaration is with a string).</summary>
      protected override object ConvertToRangeType (object valueToCheck)
      {
         // Parsing uses the invariant culture with NumberStyles.Any. A string such as "40000",
         // which lies outside -32768..32767, fails to parse and is returned as is.
         object result;

         string s = valueToCheck as string;
         if (s != null)
         {
            short res = 0;
            if (short.TryParse (s, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
            {
               result = res;
            }
            else
            {
               result = valueToCheck;
            }
         }
         else
         {
            try
            {
               // Values outside the short range or of unconvertible types make Convert throw. The
               // unchanged object is then returned, and IsInRange rejects it on type.
               result = Convert.ToInt16 (valueToCheck);
            }
            catch
            {
               result = valueToCheck;
            }
         }
         return result;
      }

      /// <summary>Create a new instance by the type.</summary>
      protected override NumericRange CreateNumericRange (IComparable max, IComparable min)
      {
         // The arguments come in as (max, min) and are swapped back into the (min, max)
         // constructor order.
         return new Int16Range (min, max);
      }

      /// <summary>
      /// The unboxing cast requires a boxed short. Anything else ends in the catch and returns 0.
      /// </summary>
      protected override IComparable GetPreviousValue (object value)
      {
         short res;
         try
         {
            res = (short) ((short) value - 1);
         }
         catch
         {
            res = 0;
         }
         return res;
      }

      protected override IComparable GetNextValue (object value)
      {
         short res;
         try
         {
            res = (short) ((short) value + 1);
         }
         catch
         {
            res = 0;
         }
         return res;
      }
      #endregion
   }
}
