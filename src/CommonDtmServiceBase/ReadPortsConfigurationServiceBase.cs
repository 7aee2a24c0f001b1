using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmShared.PortsAndServices.Models.ProductConfiguration;
using RENLAVO.SysDev.Architecture;
using Tools.CyberSecurity;

namespace CommonDtmServiceBase
{
    /// <summary>
    /// Base class for DTM services retrieving ports and services configuration throughout the product. Derived DTM may or not override this base class depending up the requirements
    /// </summary>
    public class ReadPortsConfigurationServiceBase : SynchronousService
    {
        /// <summary>
        /// The file is read through the PortManagerService sub-service with the "ReadFile" action.
        /// </summary>
        private const string SubServiceActionId = "ReadFile";
        private const string SubServiceId = "PortManagerService";
        private string masterConfigurationFileName = "ProductCfg.xml";
        /// <summary>
        /// Default master file, replaced when the caller passes a name and a path.
        /// </summary>
        private string masterConfigurationFilePath = "Proc:/Drive/Desc/ProductCfg.xml";
        private readonly IDeviceBrick _ownerDeviceBrick;
        protected List<ChannelDetails> AllChannelDetailsList;

        /// <summary>
        /// Base class constructor
        /// </summary>
        /// <param name="serviceId">service Identification Name</param>
        /// <param name="serviceOwner">Service owner, either Device Brick or DTM</param>
        public ReadPortsConfigurationServiceBase(string serviceId, IServiceOwner serviceOwner) : base(serviceId, serviceOwner)
        {
            _ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Base class Function which runs the service
        /// </summary>
        /// <param name="arguments">array containing optional arguments to configuration file names for reading i.e Master product configuration</param>
        /// <returns>Product configuration of equipment in .Net object form</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            // ReSharper disable once InvokeAsExtensionMethod
            object[] results = null;
            try
            {
                // No file is read unless at least one secure channel was found first, so a product
                // without channels yields null.
                if (PopulateAllChannelDetails())
                {
                    // Both arguments are needed; a non-string argument becomes null and is passed
                    // on as it is.
                    if (arguments != null && arguments.Length >= 2)
                    {
                        masterConfigurationFileName = arguments[0] as string;
                        masterConfigurationFilePath = arguments[1] as string;
                    }
                    else
                    {
                        masterConfigurationFileName = "ProductCfg.xml";
                        masterConfigurationFilePath = "Proc:/Drive/Desc/ProductCfg.xml";
                    }
                    object[] rootFileResults = ReadRootFileConfiguration();
                    if (rootFileResults != null && rootFileResults.Length > 0)
                    {
                        // Only a Configuration in the first slot is returned; anything else leaves
                        // the result null.
                        if ((rootFileResults[0] as Configuration) is Configuration configuration)
                        {
                            results = new object[] { configuration };
                        }                        
                    }
                }
            }
            catch (Exception)
            {
                // no logging here. let the upper most calling method do that
            }
            return results;
        }

        private object[] ReadRootFileConfiguration()
        {
            // ReSharper disable once InvokeAsExtensionMethod
            return kernel.ServicesManager.ExecuteInternalService(SubServiceId, new object[]{SubServiceActionId, masterConfigurationFileName, masterConfigurationFilePath, typeof(Configuration)});
        }

        /// <summary>
        /// Reads the secure connect channels through the secure connect manager service
        /// </summary>
        /// <returns>true if successfully able to read otherwise false</returns>
        private bool PopulateAllChannelDetails()
        {
            // Asks SecureConnectManagerService for all channels with the "GetAllChannelUid"
            // action.
            object[] rootFileResults = kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", new object[]{"GetAllChannelUid"});
            if (rootFileResults != null && rootFileResults.Length > 0)
            {
                if ((rootFileResults[0] as List<ChannelDetails>) is List<ChannelDetails> allChannelDetailsList)
                {
                    // A reply that is not a channel list keeps the list from an earlier run, so a
                    // later call can still succeed on old data.
                    AllChannelDetailsList = allChannelDetailsList;
                };
            }
            // An empty list counts as failure, just like a null one.
            return AllChannelDetailsList != null && AllChannelDetailsList.Count > 0;
        }
    }
}
