/*
 * Decides, from the current status label in the extra-data model, whether a drive run should be
 * blocked. DoExecute returns the negation of CheckIfRunAuthorized, so true in its single result
 * slot means the run is blocked.
 */
using System;
using System.Diagnostics;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.ControlPanel
{
    /// <summary>
    /// This service is executed before each DTM run action. This allows to check if it is authorized to launch the drive to run
    /// </summary>
    public class RunAuthorizationService : SynchronousService
    {
        #region Constants

        private const string ServiceId = "SynchronizeStatesDriveService";
        protected readonly DeviceBrick _deviceBrick;

        private const string NLP = "NLP"; //No Load Present
        private const string NST = "NST"; //No seating detected

        private const string CurrentStatusLabelPath = "MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label";
        #endregion
        public RunAuthorizationService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // A direct cast: an owner that is not a DeviceBrick throws InvalidCastException here.
            _deviceBrick = (DeviceBrick)serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool authorization = false;
            try
            {
                // With null or empty arguments the label is not checked and false is returned; any
                // exception also leaves false.
                if (arguments != null && arguments.Length != 0)
                {
                    authorization = !CheckIfRunAuthorized();
                }
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }
            return new object[] { authorization };
        }

        /// <summary>
        /// Blocks the run for an empty or missing label, and for NLP or NST in any letter case;
        /// every other label is allowed. Example: "nlp" gives false here and true from DoExecute.
        /// An exception keeps the initial true.
        /// </summary>
        protected virtual bool CheckIfRunAuthorized()
        {
            bool isAuthorized = true;
            try
            {
                string currentStatus = (_deviceBrick?.ExtraDataParametersManager.GetElement(CurrentStatusLabelPath) as IAttribute)?.AsString();
                if (!string.IsNullOrEmpty(currentStatus))
                {
                    if (string.Equals(currentStatus, NLP, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isAuthorized = false;
                    }
                    else if (string.Equals(currentStatus, NST, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isAuthorized = false;
                    }
                }
                else
                {
                    isAuthorized = false;
                }
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }

            return isAuthorized;
        }
    }
}
