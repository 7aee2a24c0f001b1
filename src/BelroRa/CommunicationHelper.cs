using System;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using RENLAVO.SysDev.Architecture;

namespace BelroRa
{
    /// <summary>
    /// Reads drive parameters by address through the "ReadParamsNonCons" service and detects shadow
    /// drive variants.
    /// </summary>
    internal class CommunicationHelper
    {
        #region Private Members

        private readonly IDeviceBrick _deviceBrick;

        /// <summary>
        /// Shadow drives are in  ASCII(C1CT) of, and A-00000
        /// Otherwise, the shadow drives cannot support non-conscutive parameters read and write
        /// </summary>
        const UInt16 ShadowC1Ct = 76;          //compared with LSB
        const UInt16 ShadowC1CtInternal = 26956;    //compared with MSB

        #endregion

        #region Constructor

        public CommunicationHelper(IDeviceBrick deviceBrick)
        {
            _deviceBrick = deviceBrick;
        }

        #endregion

        #region Internal Methods

        internal bool IsShadowDrive()
        {
            // Reads the single register at address 3401 and compares its first value with the two
            // shadow markers.
            UInt16[] nonConscParams = GetNonConscParametersFromDrive(new object[] { Convert.ToUInt16(3401) });
            if (nonConscParams != null && nonConscParams.Length != 0)
            {
                // Either marker counts as a shadow drive; an empty or failed read falls through to
                // false.
                if (nonConscParams[0] == ShadowC1Ct || nonConscParams[0] == ShadowC1CtInternal)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns one value per requested address in request order, or an empty array when the
        /// service result is null, has other than two elements, reports failure, or returns a count
        /// that differs from the request.
        /// </summary>
        internal UInt16[] GetNonConscParametersFromDrive(object[] nonConscParametersToRead)
        {
            // The service answers with exactly two elements: a success flag and the
            // ReadParamResult array.
            UInt16 reqOutputElements = 2;
            object[] retVals = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", nonConscParametersToRead);

            if ((retVals != null) &&
                (retVals.Length == reqOutputElements))
            {
                if ((retVals[0] is bool) &&
                    ((bool)retVals[0] == true))
                {
                    //retVals[1] is the array of ReadParamResult that contains the read values.
                    ReadParamResult[] readValues = retVals[1] as ReadParamResult[];

                    if ((readValues != null) && (readValues.Length == nonConscParametersToRead.Length))
                    {
                        UInt16[] readvalue = new UInt16[nonConscParametersToRead.Length];
                        for (int i = 0; i < nonConscParametersToRead.Length; i++)
                        {
                            // Each read value is cast to UInt16, so any higher bits are dropped.
                            UInt16 readVal = (UInt16)readValues[i].value;
                            readvalue[i] = readVal;
                        }

                        return readvalue;
                    }
                }
            }

            return new UInt16[0];
        }

        #endregion
    }
}
