using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Descriptors.DataTypes.Mixed;

namespace ParametersManager.Valorizations.Attributes.Mixed
{
   /// <summary>
   /// This class represent a mixed attribute ie an attribute considered as an enumerate value
   /// or as a numeric value considering the valuation
   /// </summary>
   public sealed class UInt32MixedAttribute : MixedAttribute<uint>
   {
      /// <summary>
      /// This binds the mixed attribute to uint. Only a MixedType&lt;uint&gt; is accepted as the
      /// data type, which ties the attribute to that width.
      /// </summary>
      public UInt32MixedAttribute (MixedType<uint> myDataType, string myId, bool asConstant, string myInitialValue)
         : base (myDataType, myId, asConstant, myInitialValue)
      {
      }
   }
}
