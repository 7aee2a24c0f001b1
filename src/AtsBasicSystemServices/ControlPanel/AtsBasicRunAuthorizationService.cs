using ArchitectureLayer.Services;
using CommonDtmServices.ControlPanel;
using System;

namespace AtsBasicSystemServices.ControlPanel
{
    /// <summary>
    /// Run Authorization service
    /// Provides a method base to check if the Run button has to be disabled or not
    /// </summary>
    public class AtsBasicRunAuthorizationService : RunAuthorizationService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public AtsBasicRunAuthorizationService(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {
        }

        /// <summary>
        /// Run is refused when the label equals "NST" in any casing. It is also refused when the
        /// label is null or empty, which includes a missing brick or a missing attribute. Every
        /// other label allows Run.
        /// </summary>
        protected override bool CheckIfRunAuthorized()
        {
            // Starts as true, so an exception thrown while reading the label leaves Run
            // authorized.
            bool isRunAuthorized = true;
            try
            {
                // Check Ats Bascic State only 
                // ATV and Unknown State  remains not managed
                string atsbCurrentStateLabel =
                    (_deviceBrick?.ExtraDataParametersManager
                        .GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label")
                        as ParametersManager.Valorizations.Attributes.IAttribute)?.AsString();

                if (!string.IsNullOrEmpty(atsbCurrentStateLabel))
                {
                    if (string.Equals(atsbCurrentStateLabel,"NST", StringComparison.InvariantCultureIgnoreCase))
                    {
                        isRunAuthorized = false;
                    }
                }
                else
                {
                    isRunAuthorized = false;
                }
            }
            catch (Exception)
            {
            }

            return isRunAuthorized;
        }
    }
}
