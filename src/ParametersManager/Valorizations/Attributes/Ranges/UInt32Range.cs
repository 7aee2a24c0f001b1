using System;
using System.Globalization;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class verifying if a value is in a UInt32-type range.</summary>
   sealed class UInt32Range : NumericRange
   {
      #region Constructor(s)
      /// <summary>Constructor initializing the values with the minimum and ,ximum values.</summary>
      public UInt32Range ()
         : base (/*minValue:*/ (uint)0, /*maxValue:*/ uint.MaxValue)
      {}

      /// <summary>Constructor initializing the values with the minimum and maximum values.</summary>
      /// <param name="min">Minimum value.</param>
      /// <param name="max">Maximum value.</param>
      public UInt32Range (IComparable min, IComparable max)
         : base (min, max)
      {}
      #endregion
      #region Private methods

      /// <summary>Convert from string to type if necessary (it happens if the range declaration is with a string).</summary>
      protected override object ConvertToRangeType (object valueToCheck)
      {
         // The string is parsed invariantly with NumberStyles.Any, so "1,000" becomes 1000. An
         // unparsable string is returned as is, which makes IsInRange report false.
         object result;

         string s = valueToCheck as string;
         if (s != null)
         {
            uint res = 0;
            if (uint.TryParse (s, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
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
            // Negative numbers, numbers above uint.MaxValue and unconvertible types make Convert
            // throw. The raw object is then kept, and the uint type test rejects it.
            try
            {
               result = Convert.ToUInt32 (valueToCheck);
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
         // The (max, min) parameters are deliberately swapped into the constructor's (min, max)
         // order.
         return new UInt32Range (min, max);
      }

      /// <summary>
      /// The unboxing cast accepts only a boxed uint. Any other runtime type ends in the catch and
      /// yields 0.
      /// </summary>
      protected override IComparable GetPreviousValue (object value)
      {
         uint res;
         try
         {
            res = (uint) value - 1;
         }
         catch
         {
            res = 0;
         }
         return res;
      }

      protected override IComparable GetNextValue (object value)
      {
         uint res;
         try
         {
            res = (uint) value + 1;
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
