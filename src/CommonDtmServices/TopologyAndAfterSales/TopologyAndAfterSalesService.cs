/*
 * Builds a map from the product's global configuration entry to its services list. DoExecute first
 * runs the base class's port-configuration read and takes the Configuration at its first element.
 * ReadGlobalFiles then asks the PortManagerService to read the file named by
 * Global.Services.Filename. GetGlobalCurrentStatus attaches the matching channel's current service
 * list to the same Global object. The result is null when no configuration is read; otherwise it
 * is an array holding a dictionary with at most one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonDtmShared.AdminTab;
using CommonDtmServices.Properties;
using CommonDtmShared.PortsAndServices.Models.ProductConfiguration;
using CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration;
using CommonDtmServiceBase;
using ArchitectureLayer.Services;
using System.Windows.Forms;


namespace CommonDtmServices.TopologyAndAfterSales
{
    /// <inheritdoc />
    public class TopologyAndAfterSalesService : ReadPortsConfigurationServiceBase
    {
        private const string ServiceId = "TopologyAndAfterSalesService";
        private const string SubServiceActionId = "ReadFile";
        private const string SubServiceId = "PortManagerService";
        private readonly RENLAVO.SysDev.Architecture.IDeviceBrick _ownerDeviceBrick;

        /// <summary>
        /// Initializes a new instance of the <see cref="TopologyAndAfterSalesService"/> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public TopologyAndAfterSalesService(ArchitectureLayer.Services.IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
		{
			_ownerDeviceBrick = serviceOwner as RENLAVO.SysDev.Architecture.IDeviceBrick;
        }
		#region Service Execution
		/// <summary>
		/// Executes the service.
		/// </summary>
		/// <returns>Status of the service.</returns>
		/// <param name="arguments">arguments</param>
		protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnedArguments = null;

            try
            {
                // Called without arguments; the base class supplies the configuration array.
                var configuration = base.DoExecute();
                if (configuration == null || configuration.Length == 0)
                    return returnedArguments;

                var rootConfiguration = configuration[0] as CommonDtmShared.PortsAndServices.Models.ProductConfiguration.Configuration;
                if (rootConfiguration == null)
                    return returnedArguments;

                // The dictionary may be empty when the services file could not be read; an
                // exception leaves the result null.
                returnedArguments = new object[] { ReadGlobalFiles(rootConfiguration) };
            }
            catch (Exception)
            {
                
            }

            return returnedArguments;
        }

        private Dictionary<Global, Services> ReadGlobalFiles(CommonDtmShared.PortsAndServices.Models.ProductConfiguration.Configuration rootConfiguration)
        {
            var returnDictionary = new Dictionary<Global, Services>();
            var global = rootConfiguration.Global;
            // ReadFile request carrying the global name, the services file name and the expected
            // result type Services.
            var returnedArguments = kernel.ServicesManager.ExecuteInternalService(SubServiceId, new object[] { SubServiceActionId, global.Name, global.Services.Filename, typeof(Services)});
            // Runs before the read result is checked, so GlobalDataModel can be updated even when
            // the file read fails.
            GetGlobalCurrentStatus(global);

            if (returnedArguments == null ||  returnedArguments.Length == 0)
                return returnDictionary;

            var serviceElements = returnedArguments[0] as Services;
            if (serviceElements == null)
                return returnDictionary;

            // Keyed by the Global object itself, so this single entry is the only one the
            // dictionary can hold.
            returnDictionary.Add(global,serviceElements );

            return returnDictionary;

        }

        private void GetGlobalCurrentStatus(CommonDtmShared.PortsAndServices.Models.ProductConfiguration.Global globalDetails)
        {
            //Fetch Channel ID from ModelID
            var matchingChannel = AllChannelDetailsList.Find(channel => channel.ModelId.Equals(globalDetails.ModelId));
            // The first channel whose ModelId equals the global's is used. Without a match, or
            // without a List<ServiceDataModel> reply, GlobalDataModel keeps its previous value.
            if (matchingChannel == null)
                return;
            var channelUid = matchingChannel.ChannelUid;
            // Asks the PortManagerService for all services of that channel, identified by its
            // ChannelUid.
            var returnedArguments = kernel.ServicesManager.ExecuteInternalService(SubServiceId, new object[] { "GetAllServices" ,channelUid});

            if (returnedArguments == null || returnedArguments.Length == 0)
                return;

            var serviceDetails = returnedArguments[0] as List<Tools.CyberSecurity.ServiceDataModel>;
            if (serviceDetails == null)
                return;

            globalDetails.GlobalDataModel = serviceDetails;

        }

		#endregion
	}
}
