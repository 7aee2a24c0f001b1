using System;
using ParametersManager.Valorizations.Parameters;

using DriveTransportServices.DriveTransportTypes;

using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicServicesCommon
{
    /// <summary>
    /// update group reading the value of its parameters from the device
    /// </summary>
    public class UpdateReadGroup : UpdateGroup
    {
        /// <summary>
        /// maximum of parameters authorized in the group
        /// </summary>
        private const int MaxParamInGroup = 90;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="protocolsManager">the protocol manager</param>
        /// <param name="changeOwner">the owner of the function</param>
        public UpdateReadGroup(IProtocolsManagerPort protocolsManager, IDeviceBrick changeOwner)
            : base(MaxParamInGroup, protocolsManager, changeOwner)
        {
        }

        ///<inheritdoc />
        public override bool AddOneParam(IParameter paramToAdd, short address)
        {
            return AddOneParameterIfPossible(paramToAdd, address);
        }

        ///<inheritdoc />
        public override bool RemoveOneParam(IParameter paramToRemove)
        {
            return RemoveOneParamIfPossible(paramToRemove);
        }

        ///<inheritdoc />
        public override void ClearAllParams()
        {
            Clear();
        }

        ///<inheritdoc />
        public override RefreshResult PerformOnUpdateStep()
        {
            RefreshResult retVal = RefreshResult.Success;
            // A cleared or emptied group sends nothing and reports Success.
            if (Addresses != null && Addresses.Length != 0)
            {
                retVal = ReadParameters();
            }
            return retVal;
        }

        ///<inheritdoc />
        public override bool Connect()
        {
            // No connection state is kept here; each step reads through protocolsManager.
            return true;
        }

        ///<inheritdoc />
        public override bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// read the value of all the parameters of the group from the device
        /// and update the parameters with the values read successfully
        /// </summary>
        /// <returns>TimeOut if nothing could be read or the read failed, Success otherwise</returns>
        private RefreshResult ReadParameters()
        {
            RefreshResult retVal = RefreshResult.Success;
            object[] answer = null;
            try
            {
                object[] addressesToRead = Array.ConvertAll<short, object>(Addresses, address => address);

                // This is skipped while the manager is null or reports a timeout. The answer then
                // stays null and the step returns TimeOut.
                if (protocolsManager != null && !protocolsManager.IsInTimeout())
                {
                    answer = protocolsManager.ExecuteCommunicationService("ReadParamsNonCons", addressesToRead);
                }

                if (answer == null)
                {
                    retVal = RefreshResult.TimeOut;
                }
                else if (answer.Length == 2 && (bool)answer[0])
                {
                    // A reply is expected as a success flag followed by the results. A false flag
                    // or any other shape keeps Success but changes no parameter.
                    ReadParamResult[] readResults = (ReadParamResult[])answer[1];

                    // only trust the answer when every address got its result
                    if (readResults != null && readResults.Length == addressesToRead.Length)
                    {
                        // Result i belongs to Parameters[i], the same index as the address sent.
                        for (int i = 0; i < readResults.Length; i++)
                        {
                            IParameter parameter = Parameters[i];
                            // Only results equal to the enum's default value are applied. Any
                            // other result leaves that parameter unchanged.
                            if (readResults[i].result == default(eReadWriteParam))
                            {
                                // A value that Convert.ToUInt32 rejects, such as a negative one,
                                // throws here. The catch then skips all remaining results.
                                ChangeParamValue(parameter, Convert.ToUInt32(readResults[i].value));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                retVal = RefreshResult.TimeOut;
            }
            return retVal;
        }
    }
}
