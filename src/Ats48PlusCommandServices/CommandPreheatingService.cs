/*
 * Requests preheating by setting its flag in the shared command status, and the background service
 * sends it. Unlike the second-motor service, it does not check IsOnline first.
 */
using ArchitectureLayer.Architecture;
using System;

namespace Ats48PlusCommandServices
{
    public class CommandPreheatingService : CommandBaseService
    {
        #region Fields

        public const string ServiceId = "PreheatingCommandService";

        #endregion

        #region Constructor

        public CommandPreheatingService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        { 

        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = true;
            try
            {
                if (CommandStatus != null)
                {
                    // Commands asigments
                    CommandStatus.IsPreHeatCommandActive = true;
                }
                else
                {
                    // Returns false only when the shared status is unavailable; an exception while
                    // setting the flag still returns true.
                    result = false;
                }
            }
            catch (Exception)
            {
            }

            return new object[] { result };
        }

        #endregion
    }
}
