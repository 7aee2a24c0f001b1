using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Descriptors.DataTypes.Mixed;

namespace ParametersManager.Valorizations.Attributes.Mixed
{
   /// <summary>
   /// This class represent a mixed attribute ie an attribute considered as an enumerate value
   /// or as a numeric value considering the valuation
   /// </summary>
   public sealed class UInt16MixedAttribute : MixedAttribute<ushort>
   {
      /// <summary>
      /// This binds the mixed attribute to ushort. The data type must be a MixedType&lt;ushort&gt;,
      /// so a type built for another width cannot be passed here.
      /// </summary>
      public UInt16MixedAttribute (MixedType<ushort> myDataType, string myId, bool asConstant, string myInitialValue)
         : base (myDataType, myId, asConstant, myInitialValue)
      {
      }
   }
}
