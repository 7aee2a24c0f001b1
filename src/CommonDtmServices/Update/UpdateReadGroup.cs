/*
 * Reads the group's parameter values from the drive in one non-consistent batch request, and
 * writes each successful reply back into the matching parameter's Value attribute. Membership
 * management comes from UpdateGroup with a cap of 90 parameters, and Connect and Disconnect do
 * nothing and report success. PerformOnUpdateStep is the per-cycle entry point and reports TimeOut
 * when no reply comes back.
 */
using System;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmServices.Update
{
    /// <summary>
    /// Description of UpdateReadGroup.
    /// </summary>
    public class UpdateReadGroup : UpdateGroup
    {
        #region Fields

        /// <summary>
        /// Maximum number of parameters to read at a time.
        /// </summary>
        private const int MaxParamInGroup = 90;

        #endregion

        #region Constructors

        /// <summary>
        /// The cap of 90 sizes the base arrays and bounds AddOneParam. Fill compares it against the
        /// accumulated byte size instead.
        /// </summary>
        public UpdateReadGroup(IProtocolsManagerPort protocolsManager, IDeviceBrick changeOwner) : base(MaxParamInGroup,
            protocolsManager, changeOwner)
        {
        }

        #endregion

        #region UpdateGroup Members

        /// <summary>
        /// Adds a parameter to group.
        /// </summary>
        public override bool AddOneParam(IParameter paramToAdd, short address)
        {
            bool res = false;
            try
            {
                // Returns false once 90 parameters are held. It also returns false for a parameter
                // already present, because the base dictionary Add throws and the base class
                // catches the exception.
                res = AddOneParameterIfPossible(paramToAdd, address);
            }
            catch (Exception )
            {
            }
            return res;
        }


        /// <summary>
        /// Removes a parameter from group.
        /// </summary>
        public override bool RemoveOneParam(IParameter paramToRemove)
        {
            bool res = false;
            try
            {
                res = RemoveOneParamIfPossible(paramToRemove);
            }
            catch (Exception )
            {
            }
            return res;
        }

        /// <summary>
        /// Clears group.
        /// </summary>
        public override void ClearAllParams()
        {
            try
            {
                // Leaves Parameters and Addresses null until the next add or fill rebuilds them
                // from the emptied dictionary.
                Clear();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Performs next step of update.
        /// </summary>
        public override RefreshResult PerformOnUpdateStep()
        {
            RefreshResult res = RefreshResult.Success;
            try
            {
                // When there are no addresses, no request is made and Success is returned.
                if (Addresses.Length > 0)
                {
                    res = ReadParameters();
                }
            }
            catch (Exception )
            {
            }
            return res;
        }

        /// <summary>
        /// Connects to server.
        /// </summary>
        public override bool Connect()
        {
            return true;
        }

        /// <summary>
        /// Disconnects from server.
        /// </summary>
        public override bool Disconnect()
        {
            return true;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Reads parameters.
        /// </summary>
        private RefreshResult ReadParameters()
        {
            RefreshResult res = RefreshResult.Success;
            object[] paramBack = null;
            // Cast Addresses to object[]
            object[] paramsAdrrToRead = Array.ConvertAll(Addresses, obj => (object)obj);
            try
            {
                // trying to read all addresses at once
                if(protocolsManager != null && !protocolsManager.IsInTimeout())
                {   
                    paramBack = protocolsManager.ExecuteCommunicationService("ReadParamsNonCons", paramsAdrrToRead);
                }
                if (paramBack != null)
                {
                    bool readOk;
                    // The reply must hold a bool success flag followed by the per-address results.
                    // Any other shape counts as a failed read, yet Success is still returned.
                    if (paramBack.Length >= 2 && paramBack[0] is bool)
                    {
                        readOk = (bool) paramBack[0];
                    }
                    else
                    {
                        readOk = false;
                    }
                    if (readOk)
                    {
                        ReadParamResult[] tabReadReply = paramBack[1] as DriveTransportServices.DriveTransportTypes.ReadParamResult[];
                        if (tabReadReply != null)
                        {
                            for (int i = 0; i < tabReadReply.Length; i++)
                            {
                                // Values are applied only when there is exactly one result per
                                // requested address, so a reply of another length changes nothing.
                                // Entries whose result is not rwpOk keep their old value.
                                if(tabReadReply.Length == paramsAdrrToRead.Length)
                                {
                                    IParameter param = Parameters[i];
                                    if (tabReadReply[i].result == eReadWriteParam.rwpOk)
                                    {
                                        // Every value is converted to UInt32 before it is stored,
                                        // whatever the parameter's own type.
                                        UInt32 newValue = Convert.ToUInt32(tabReadReply[i].value);
                                        ChangeParamValue(param, newValue);

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    res = RefreshResult.TimeOut;
                }

            }
            catch (Exception )
            {
                // Any thrown exception, including a failed conversion, is reported as a timeout.
                // Values applied before it remain.
                res = RefreshResult.TimeOut;
            }
            return res;
        }

        #endregion
    }
}
