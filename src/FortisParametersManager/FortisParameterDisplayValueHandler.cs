/*
 * Names the enumeration parameters whose values the common display-value handler shows as numbers
 * instead of labels. The property returns one shared list, so a caller's changes to it persist for
 * every later reader.
 */
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmInterfaces;
using System.Collections.Generic;

namespace FortisParametersManager
{
    class FortisParameterDisplayValueHandler : DtmParameterDisplayValueHandler
    {
        private readonly List<string> _enumParametersWithNumericDisplay = new List<string>() { "TBR", "TBR2", "TFO", "LO1S", "TAR", "USB", "INTP", "INR", "URES", "R1S", "R2S", "DO1S", "TRES", "INRT" };
        public FortisParameterDisplayValueHandler(IBaseHandlerManager baseHandlerManager) : base(baseHandlerManager)
        {
        }

        public override List<string> EnumParamtersWithNumericDisplay
        {
            get
            {
                return _enumParametersWithNumericDisplay;
            }
        }
    }
}
