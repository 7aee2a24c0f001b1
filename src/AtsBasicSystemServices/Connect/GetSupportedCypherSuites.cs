using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;
using System.Collections.Generic;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// GetSupportedCypherSuites service
    /// </summary>
    public class GetSupportedCypherSuites : SynchronousService
    {
        private readonly SystemDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// GetSupportedCypherSuites service Id
        /// </summary>
        private const string ServiceId = "GetSupportedCypherSuites";

        /// <summary>
        /// Service constructor.
        /// </summary>
        /// <param name="serviceOwner">Device owning the service object.</param>
        public GetSupportedCypherSuites(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            this._systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// This method is called to perform the desired operation.
        /// </summary>
        /// <param name="arguments">List of arguments.</param>
        /// <returns>Supported cypher suites.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Default two-byte list, returned for every working protocol except the one matched
            // below.
            byte[] cypherSuites = new byte[2] { 0x00, 0x01 };

            try{
                // Case-insensitive match on the working physical protocol id. A null brick,
                // protocol manager or protocol gives no match and keeps the default.
                if(
                    "59629A40-285F-11DB-A98B-0800200C9A66".Equals(
                        this._systemDeviceBrick?.ProtocolsManager?.GetWorkingPhysicalProtocol(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // For that protocol, a separate two-byte array replaces the default.
                    var cypherSuitesNoSSE2 = new byte[2];
                    cypherSuites = cypherSuitesNoSSE2;
                }
            }
            catch (Exception){}
            
            // The second result item is always null.
            return new object[] { cypherSuites, null };
        }
    }
}
