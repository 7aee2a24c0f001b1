using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Descriptors.DataTypes.Mixed;

namespace ParametersManager.Valorizations.Attributes.Mixed
{
   /// <summary>
   /// This class represent a mixed attribute ie an attribute considered as an enumerate value
   /// or as a numeric value considering the valuation
   /// </summary>
   public sealed class Int16MixedAttribute : MixedAttribute<short>
   {
      /// <summary>
      /// This binds the mixed attribute to short. Only a MixedType&lt;short&gt; is accepted as the
      /// data type, so other widths are excluded.
      /// </summary>
      public Int16MixedAttribute (MixedType<short> myDataType, string myId, bool asConstant, string myInitialValue)
         : base (myDataType, myId, asConstant, myInitialValue)
      {
      }
   }
}
