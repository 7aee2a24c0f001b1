/*
 * Abstract base for an attribute that can be valued either as an enumerated code or as a number.
 * It adds the enumerated lookups and stepping operations to Attribute. Every member except the
 * constructor is abstract, so each typed subclass supplies the behaviour. The constructor passes
 * the data type, id, constant flag and initial value straight to the Attribute base.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;

namespace ParametersManager.Valorizations.Attributes.Mixed
{
   /// <summary>
   /// This class represent a mixed attribute ie an attribute considered as an enumerate value
   /// or as a numeric value considering the valuation
   /// </summary>
   public abstract class AbstractMixedAttribute : Attribute, IEnumerableAttribute, IIncrementable
   {
      #region properties
      public abstract bool NumericAttributeCheckRangeChecked { get; set; }
      #endregion
      public AbstractMixedAttribute (IDataType myDataType, string myId, bool asConstant, string myInitialValue)
         :
         base (myDataType, myId, asConstant, myInitialValue)
      {
      }

      #region IEnumerableAttribute Members

      /// <summary>
      /// The lookups below translate between codes, displayed values and raw values; how they do so
      /// is defined only by subclasses.
      /// </summary>
      public abstract IEnumerable<string> GetPossibleDisplayedValues ();

      public abstract string GetDisplayedValueFromCode (string code);

      public abstract string GetCodeFromValue (string value);

      public abstract string GetCodeValueFromDisplayedValue (string displayedValue);

      public abstract string GetRawValueByCode (string code);

      #endregion
      #region IIncrementable Members

      /// <summary>
      /// The step arrives as an object and the result is a bool; subclasses decide what a step
      /// means and when false is returned.
      /// </summary>
      public abstract bool Increment (object sender, object step);

      public abstract bool Decrement (object sender, object step);

      #endregion
   }
}
