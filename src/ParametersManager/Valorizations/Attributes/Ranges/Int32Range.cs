using System;
using System.Globalization;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class verifying if a value is in a Int32-type range.</summary>
   sealed class Int32Range : NumericRange
   {
      #region Constructor(s)
      /// <summary>Constructor initializing the values with the minimum and ,ximum values.</summary>
      public Int32Range ()
         : base (/*minValue:*/ int.MinValue, /*maxValue:*/ int.MaxValue)
      {}

      /// <summary>Constructor initializing the values with the minimum and maximum values.</summary>
      /// <param name="min">Minimum value.</param>
      /// <param name="max">Maximum value.</param>
      public Int32Range (IComparable min, IComparable max)
         : base (min, max)
      {}
      #endregion
      #region Private methods

      /// <summary>Convert from string to type if necessary (it happens if the range declaration is with a string).</summary>
      protected override object ConvertToRangeType (object valueToCheck)
      {
         // Parsing uses NumberStyles.Any, so "(5)" gives -5 and "1,000" gives 1000. An unparsable
         // string is returned unchanged and fails the int type test.
         object result;

         string s = valueToCheck as string;
         if (s != null)
         {
            int res = 0;
            if (int.TryParse (s, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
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
               // A double argument is rounded by Convert, so 7.6 becomes 8. An unconvertible or
               // out-of-range value throws, and the raw object is returned.
               result = Convert.ToInt32 (valueToCheck);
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
         // The (max, min) parameter order is reversed here to match the (min, max) constructor.
         return new Int32Range (min, max);
      }

      /// <summary>
      /// Only a boxed int unboxes here. Any other type is caught and gives 0, as in GetNextValue.
      /// </summary>
      protected override IComparable GetPreviousValue (object value)
      {
         int res;
         try
         {
            res = (int) value - 1;
         }
         catch
         {
            res = 0;
         }
         return res;
      }

      protected override IComparable GetNextValue (object value)
      {
         int res;
         try
         {
            res = (int) value + 1;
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
