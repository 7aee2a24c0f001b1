using System;
using System.Globalization;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class verifying if a value is in a UInt16-type range.</summary>
   sealed class UInt16Range : NumericRange
   {
      #region Constructor(s)
      /// <summary>Constructor initializing the values with the minimum and ,ximum values.</summary>
      public UInt16Range ()
         : base (/*minValue:*/ (ushort)0, /*maxValue:*/ ushort.MaxValue)
      {}

      /// <summary>Constructor initializing the values with the minimum and maximum values.</summary>
      /// <param name="min">Minimum value.</param>
      /// <param name="max">Maximum value.</param>
      public UInt16Range (IComparable min, IComparable max)
         : base (min, max)
      {}
      #endregion
      #region Methods protégées

      /// <summary>Convert from string to type if necessary (it happens if the range declaration is with a string).</summary>
      protected override object ConvertToRangeType (object valueToCheck)
      {
         // Strings are parsed with the invariant culture and NumberStyles.Any, so "1,000" gives
         // 1000 and " 42 " gives 42. Input that cannot be parsed comes back unchanged, and the
         // type test in IsInRange then rejects it instead of throwing.
         object result;

         string s = valueToCheck as string;
         if (s != null)
         {
            ushort res = 0;
            if (ushort.TryParse (s, NumberStyles.Any, CultureInfo.InvariantCulture, out res))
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
            // Convert throws for an unconvertible type or a value outside 0..65535, for example
            // 70000. The original object is then returned and fails the ushort type test.
            try
            {
               result = Convert.ToUInt16 (valueToCheck);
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
         // The arguments arrive as (max, min) and go to the (min, max) constructor in swapped
         // order, which is the order GetNewRange passes them in.
         return new UInt16Range (min, max);
      }

      /// <summary>
      /// If value is not a boxed ushort, the unboxing cast throws and 0 is returned. The same holds
      /// for GetNextValue.
      /// </summary>
      protected override IComparable GetPreviousValue (object value)
      {
         ushort res;
         try
         {
            res = (ushort) ((ushort) value - 1);
         }
         catch
         {
            res = 0;
         }
         return res;
      }

      protected override IComparable GetNextValue (object value)
      {
         ushort res;
         try
         {
            res = (ushort) ((ushort) value + 1);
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
