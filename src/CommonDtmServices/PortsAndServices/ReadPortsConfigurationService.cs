using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmServiceBase;
using CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration;
using CommonDtmShared.PortsAndServices.Models.ProductConfiguration;
using RENLAVO.SysDev.Architecture;
using Tools.CyberSecurity;

namespace CommonDtmServices.PortsAndServices
{
    /// <summary>
    /// Reads the root port configuration through the base service, then fetches each interface's
    /// service file and its live service states through PortManagerService.
    /// </summary>
    public class ReadPortsConfigurationService : ReadPortsConfigurationServiceBase
    {
        private const string ServiceId = "ReadPortsConfigurationService";
        private const string SubServiceId = "PortManagerService";
        private const string SubServiceActionId = "ReadFile";
        private readonly IDeviceBrick _ownerDeviceBrick;

        public ReadPortsConfigurationService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            _ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        #region Service

        /// <summary>
        /// Method to get port and service configurations
        /// </summary>
        /// <param name="arguments">not applicable here</param>
        /// <returns>parts and services details under productConfiguration if successful returns null in case of communication or data received from drive will be empty or exception failure</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;

            try
            {
                // The base result's first item must be a Configuration. Anything else, or any
                // exception, leaves the result null.
                var response = base.DoExecute();
                if (response != null && response.Length > 0)
                {
                    var rootConfiguration = response[0] as Configuration;

                    if (rootConfiguration != null)
                    {
                        var interfaceDataModel = ReadInterfaceFiles(rootConfiguration);

                        result = new object[] { interfaceDataModel };
                    }
                }
            }
            catch (Exception)
            {
                //empty block
            }

            return result;
        }

        /// <summary>
        /// Method to read all interface files from dtm
        /// </summary>
        /// <param name="rootConfiguration">all interface details are part of this model</param>
        /// <returns>configured interface list with corresponding services</returns>
        private Dictionary<Interface, Services> ReadInterfaceFiles(Configuration rootConfiguration)
        {
            var interfaceConfiguration = new Dictionary<Interface, Services>();

            foreach (var interfaceDetails in rootConfiguration.Interfaces.Interface)
            {
                var subServicesResponse = kernel.ServicesManager.ExecuteInternalService(SubServiceId,
                                    SubServiceActionId, interfaceDetails.Name, interfaceDetails.Services.Filename, typeof(Services));

                // The live status is attached to the interface even if its file read fails, so the
                // interface object is updated whether or not it ends up in the dictionary.
                SetInterfaceCurrentStatus(interfaceDetails);

                if (subServicesResponse != null && subServicesResponse.Length > 0)
                {
                    if (subServicesResponse[0] is Services serviceObject && serviceObject.Service.Count > 0)
                    {
                        interfaceConfiguration.Add(interfaceDetails, serviceObject);
                    }
                }
            }

            return interfaceConfiguration;
        }
        #endregion

        #region Comms

        /// <summary>
        /// Get current services status via communication service
        /// </summary>
        /// <param name="interfaceDetails">interface with list of services</param>
        private void SetInterfaceCurrentStatus(Interface interfaceDetails)
        {
            // Matches the interface to a channel by ModelId, using the first match only. If no
            // channel matches, InterfaceDataModel is left unchanged.
            var channelDetails = AllChannelDetailsList.Find(channel => channel.ModelId.Equals(interfaceDetails.ModelId));

            if (channelDetails != null)
            {
                var subServicesResponse = kernel.ServicesManager.ExecuteInternalService(SubServiceId, "GetAllServices", channelDetails.ChannelUid);
                if (subServicesResponse != null && subServicesResponse.Length > 0)
                {
                    if (subServicesResponse[0] is List<ServiceDataModel> serviceDataModels)
                    {
                        interfaceDetails.InterfaceDataModel = serviceDataModels;
                    }
                }
            }
        }

        #endregion
    }
}
