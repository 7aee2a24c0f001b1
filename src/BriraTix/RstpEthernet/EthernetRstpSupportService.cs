using System;
using System.Globalization;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;


namespace BriraTix.RstpEthernet
{
    /// <summary>
    /// Sets SupportRstpFunction to 2 (upgraded ring protocol) or 1, based on card version,
    /// historical count and the legacy flag.
    /// </summary>
    public class EthernetRstpSupportService : SynchronousService
    {
        #region Constants

        /// <summary>
        /// Identifier of the Service
        /// </summary>
        public const string ServiceId = "EthernetRstpSupportService";
        #endregion
        #region Fields
        private readonly IDeviceBrick _currentDevice;
        private ParametersManager.Valorizations.Attributes.IAttribute _supportRstpAttrib;
        private const string SupportRstpFunction = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#SupportRstpFunction|ATB#value";
        private const int RstpSupportVgp = 16;
        private const int FoshRstpSupportVgp = 1;
        private const double EthernetCardVersionSupportNewRstp = 1.15;
        private string _ethernetCardVersion;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public EthernetRstpSupportService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _currentDevice = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Method that builds and returns the service
        /// </summary>
        /// <param name="arguments">The input arguments : </param>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool isSuccess = false;
            // Looked up on every call; the null-conditional ChangeFrom calls below skip the write
            // when the attribute is missing.
            _supportRstpAttrib = _currentDevice.ExtraDataParametersManager.GetAttribute(SupportRstpFunction);
            /* If legacy card then SupportRstp(1 = legcy rstp, 2 = upgraded rstp), else SupportRstp(1 = fosh, 2 = upgraded rstp)
             * For newly generation card (which supports additional array of Rstp parameters), we need to check whether the historical count is non-zero */

            if (arguments != null && arguments.Length == 3)
            {
                _ethernetCardVersion = Convert.ToString(arguments[0]);
                string historicalCount = Convert.ToString(arguments[1]);
                // If the third argument is not a bool, nothing is written but true is still
                // returned.
                if(arguments[2] is bool)
                {
                    bool isLegacyRstpSupported = (bool)arguments[2];
                    if(isLegacyRstpSupported)
                    {
                        // Legacy cards need a count of at least 1, new cards at least 16, and both
                        // need card version 1.15 or higher. A count that is not numeric makes
                        // Convert.ToInt32 throw.
                        if (!string.IsNullOrEmpty(historicalCount) && Convert.ToInt32(historicalCount) >= FoshRstpSupportVgp && IsIpclVersionSupportsNewRstp())
                        {
                            _supportRstpAttrib?.ChangeFrom(this, 2);
                        }
                        else
                        {
                            _supportRstpAttrib?.ChangeFrom(this, 1);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(historicalCount) && Convert.ToInt32(historicalCount) >= RstpSupportVgp && IsIpclVersionSupportsNewRstp())
                        {
                            _supportRstpAttrib?.ChangeFrom(this, 2);
                        }
                        else
                        {
                            _supportRstpAttrib?.ChangeFrom(this, 1);
                        }
                    }
                }
                isSuccess = true;
            }
            return new object[] { isSuccess };
        }

        private bool IsIpclVersionSupportsNewRstp()
        {
            bool isNewRstpSupported = false;
            double ethCardVersion;
            // Parsed with the invariant culture; an unparsable or null version counts as not
            // supported. For example, "1.2" parses to 1.2, which is at least 1.15, so it is
            // supported.
            if (_ethernetCardVersion != null && double.TryParse(_ethernetCardVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out ethCardVersion))
            {
                if (ethCardVersion >= EthernetCardVersionSupportNewRstp)
                {
                    isNewRstpSupported = true;
                }
            }
            return isNewRstpSupported;
        }
    }
}
