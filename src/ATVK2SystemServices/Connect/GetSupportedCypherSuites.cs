using ATVK2SystemServices.Properties;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace ATVK2SystemServices.Connect
{
    /// <summary>
    /// "GetSupportedCypherSuites" service, used to get the values of the supported numbers of cyphersuites to prepare login.
    /// </summary>
    public class GetSupportedCypherSuites : SynchronousService
    {
        #region Fields

        private const string ServiceId = "GetSupportedCypherSuites";
        private readonly SystemDeviceBrick _systemDeviceBrick;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GetSupportedCypherSuites" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public GetSupportedCypherSuites(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does the execute.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>Array of byte overview empty if no cybersuites supported.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // The result is a two-byte array. { 0x00, 0x01 } is the default set; { 0x00, 0x00 }
            // means no cipher suite is offered.
            const byte byte0 = 0x00;
            const byte byte1 = 0x01;

            // get one tab of 2 byte values to express the supported cyphers.
            var basicSecurity = new[] { byte0, byte1 };

            try
            {
                //Support NO cipher suite if "59629A41-285F-11DB-A98B-0800200C9A66" should never see the cypher suite
                var physicalLink = _systemDeviceBrick?.ProtocolsManager?.GetWorkingPhysicalProtocol();
                // The match is case-insensitive against this one physical protocol identifier. On
                // any other link, or when no link is known, the default suites are kept.
                if (physicalLink != null && physicalLink.Equals("59629A41-285F-11DB-A98B-0800200C9A66", StringComparison.InvariantCultureIgnoreCase))
                {
                    basicSecurity = new[] { byte0, byte0 };
                }
            }
            catch (Exception)
            {
                // do nothing.
            }
            // The second slot is always null, so callers must only read index 0.
            return new object[] { basicSecurity, null };
        }

        #endregion
    }
}
