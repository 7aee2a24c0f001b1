using System;

namespace ParametersManager.Valorizations.Attributes.Ranges
{
   /// <summary>Class containing the bitwise constants concerning <see cref="Range"/> states.</summary>
   class RangeConstants
   {
      /// <summary>Flags specifying the state of a <see cref="Range"/>.</summary>
      [Flags()]
      public enum RangeState
      {
         /// <summary>Default state.</summary>
         None = 0,
         /// <summary>Flag indicating if the <see cref="Range"/> is a default static range.</summary>
         DefaultStaticRange = 0x01,
         /// <summary>Flag indicating if the ranges have to be checked.</summary>
         CheckRangeEnabled = 0x02
      }
   }
}
