using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Descriptors.DataTypes.Mixed;

namespace ParametersManager.Valorizations.Attributes.Mixed
{
   /// <summary>
   /// This class represent a mixed attribute ie an attribute considered as an enumerate value
   /// or as a numeric value considering the valuation
   /// </summary>
   public sealed class Int32MixedAttribute : MixedAttribute<int>
   {
      /// <summary>
      /// This binds the mixed attribute to int. The data type must be a MixedType&lt;int&gt;,
      /// matching the attribute's width.
      /// </summary>
      public Int32MixedAttribute (MixedType<int> myDataType, string myId, bool asConstant, string myInitialValue)
         : base (myDataType, myId, asConstant, myInitialValue)
      {
      }
   }
}
