using System;
using System.Collections.Generic;
using System.Globalization;
using ParametersManager.Descriptors.DataTypes.Mixed;

namespace ParametersManager.Valorizations.Attributes.Mixed
{
   /// <summary>
   /// Mixed attribute: it holds either a code of the type's named list or a plain number of
   /// type T. A code wins when text is both; AsObject gives the number an item stands for.
   /// </summary>
   public class MixedAttribute<T> : AbstractMixedAttribute where T : IComparable
   {
      private readonly MixedType<T> mixedType;

      public MixedAttribute (MixedType<T> myDataType, string myId, bool asConstant, string myInitialValue)
         : base (myDataType, myId, asConstant, myInitialValue)
      {
         this.mixedType = myDataType;
         this.NumericAttributeCheckRangeChecked = true;
      }

      private MixedType<T> MixedDataType => this.mixedType ?? (MixedType<T>) this.DataType;

      /// <summary>When false, plain numbers are taken without checking the range; codes still are.</summary>
      public override bool NumericAttributeCheckRangeChecked { get; set; }

      /// <summary>True while the attribute holds a code rather than a plain number.</summary>
      public bool IsEnumValue => this.StoredValue is string;

      protected override bool TryConvert (object newValue, out object converted)
      {
         converted = null;
         if (newValue is T)
         {
            converted = newValue;
         }
         else if (newValue is string text)
         {
            converted = this.MixedDataType.ParseStringValue (text);
         }
         else if (newValue is IConvertible)
         {
            try
            {
               converted = (T) Convert.ChangeType (newValue, typeof (T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
               converted = null;
            }
         }
         return converted != null;
      }

      protected override bool IsValueInRange (object storedValue)
      {
         if (storedValue is T && !this.NumericAttributeCheckRangeChecked)
         {
            return true;
         }
         return base.IsValueInRange (storedValue);
      }

      public override object AsObject ()
      {
         object stored = this.StoredValue;
         string code = stored as string;
         return code != null ? this.MixedDataType.EnumDataType.GetValueByCode (code)?.AsObject () : stored;
      }

      protected override string Display (object storedValue)
      {
         string code = storedValue as string;
         return code != null ? this.MixedDataType.EnumDataType.GetDisplayedValue (code) ?? code : this.Format (storedValue);
      }

      protected override object FromDisplayed (string displayedValue)
      {
         return this.MixedDataType.EnumDataType.GetCodeFromDisplayedValue (displayedValue) ?? displayedValue;
      }

      public override IEnumerable<string> GetPossibleDisplayedValues ()
      {
         return this.MixedDataType.EnumDataType.GetDisplayedValues ();
      }

      public override string GetDisplayedValueFromCode (string code)
      {
         return this.MixedDataType.EnumDataType.GetDisplayedValue (code);
      }

      public override string GetCodeFromValue (string value)
      {
         return this.MixedDataType.EnumDataType.GetCodeFromPossibleValue (value);
      }

      public override string GetCodeValueFromDisplayedValue (string displayedValue)
      {
         return this.MixedDataType.EnumDataType.GetCodeFromDisplayedValue (displayedValue);
      }

      public override string GetRawValueByCode (string code)
      {
         return this.MixedDataType.EnumDataType.GetValueByCode (code)?.AsString ();
      }

      public override bool Increment (object sender, object step)
      {
         return this.Step (sender, step, 1);
      }

      public override bool Decrement (object sender, object step)
      {
         return this.Step (sender, step, -1);
      }

      /// <summary>Steps from the number the attribute stands for; the result is a plain number.</summary>
      private bool Step (object sender, object step, int sign)
      {
         object current = this.AsObject ();
         if (current == null)
         {
            return false;
         }
         decimal next = Convert.ToDecimal (current, CultureInfo.InvariantCulture) + sign * Convert.ToDecimal (step, CultureInfo.InvariantCulture);
         try
         {
            return this.ChangeFrom (sender, (T) Convert.ChangeType (next, typeof (T), CultureInfo.InvariantCulture));
         }
         catch (OverflowException)
         {
            return false;
         }
      }
   }
}
