/*
 * Builds and caches lists of parameter paths for two Ethernet parameter groups of the
 * "DeviceParameters" model, and keeps the "DriveProtocol" parameter in line with the current
 * communication protocol. Initialize must run first because it creates the two cache lists, and
 * the getters only fill a list that exists and is empty; without it they return null.
 * ReleaseHandler drops both lists, after which the getters return null until Initialize runs
 * again. Each public method swallows any exception, so failures show only as empty, partial or
 * unchanged results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtsOptimumParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

// ReSharper disable once CheckNamespace
namespace AtsOptimumParameterManager.BasicEthernetParametersHandlers
{
    /// <summary>
    /// Parameter data comes from the parameters manager brick reached through GpHandlerObj; with a
    /// null handler the getters return their lists unfilled and the protocol update does nothing.
    /// </summary>
    public class BasicEthernetParametersHandler
    {
        #region Declarations

        /// <summary>
        /// Cache of paths from the "EthernetParameterBasicGroup" group; null until Initialize and
        /// again after ReleaseHandler.
        /// </summary>
        private        List<string>  _ethernetBasicList;
        /// <summary>
        /// Cache of paths from the "EthernetDeviceParameterBasicGroup" group, with the same
        /// lifetime as the list above.
        /// </summary>
        private        List<string>  _ethernetBasicDeviceList;
        protected GpHandler GpHandlerObj;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:AtsOptimumParameterManager.BasicEthernetParametersHandlers.BasicEthernetParametersHandler"/> class.
        /// </summary>
        /// <param name="gpHandler">Gp handler.</param>
        public BasicEthernetParametersHandler(GpHandler gpHandler)
        {
            GpHandlerObj = gpHandler;
        }
        #endregion

        #region Methods
        #region Object Initializer / Destructor

        /// <summary>
        /// Initialize all required resources or objects
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Lists that already exist are kept, so calling Initialize again does not discard
                // paths already cached.
                if (_ethernetBasicList == null)
                {
                    _ethernetBasicList = new List<string>();
                }

                if (_ethernetBasicDeviceList == null)
                {
                    _ethernetBasicDeviceList = new List<string>();
                }
            }
            catch (Exception)
            { 

            }
        }


        /// <summary>
        /// releases all held resources when necessary
        /// </summary>
        public void ReleaseHandler()
        {
            try
            {
                if (_ethernetBasicList != null)
                {
                    _ethernetBasicList.Clear();
                    // Setting the field to null makes the getters return null until Initialize is
                    // called again, and Clear also empties any list a caller still holds from a
                    // getter.
                    _ethernetBasicList = null;
                }

                if (_ethernetBasicDeviceList != null)
                {
                    _ethernetBasicDeviceList.Clear();
                    _ethernetBasicDeviceList = null;
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Ethernet BASIC Offset Parameters List 

        /// <summary>
        /// GetEthernetBasicDtmParametersList
        /// </summary>
        /// <returns>The ethernet basic dtm parameters list.</returns>
        public List<string> GetEthernetBasicDtmParametersList()
        {
            
            try
            {
                // The list is filled only once: while it holds any path, later calls return it as
                // is, and if the group was missing or empty it stays empty so the next call
                // repeats the lookup.
                if (_ethernetBasicList != null && _ethernetBasicList.Count <= 0)
                {
                    // Current Device Model to be retrieved from Parameter Manager Brick
                    var ethernetModel = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters");

                    var listEthernetParameters = ethernetModel?.GetGroup("EthernetParameterBasicGroup")?.GetParameters()?.ToList();


                     if (listEthernetParameters != null)
                    {
                        foreach (var ethParameter in listEthernetParameters)
                        {
                            // Only each parameter's Path is kept, in the order the group returns
                            // them; if an exception stops the loop midway, the partly filled list
                            // counts as filled and is not retried.
                            _ethernetBasicList.Add(ethParameter.Path);
                        }
                    }
                }
            }
            catch (Exception)
            { 

            }

            // The cached list itself is returned, so a caller that changes it changes what later
            // calls see.
            return _ethernetBasicList;
        }

        /// <summary>
        /// GetEthernetBasicDeviceParametersList
        /// </summary>
        /// <returns>The EthernetBasic device Parameters</returns>
        public List<string> GetEthernetBasicDeviceParametersList()
        {

            try
            {
                // Follows the same fill-once rules as GetEthernetBasicDtmParametersList, but for
                // the device-level group.
                if (_ethernetBasicDeviceList != null && _ethernetBasicDeviceList.Count <= 0)
                {
                    // Current Device Model to be retrieved from Parameter Manager Brick
                    var ethernetModel = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters");

                    var listEthernetParameters = ethernetModel?.GetGroup("EthernetDeviceParameterBasicGroup")?.GetParameters()?.ToList();


                    if (listEthernetParameters != null)
                    {
                        foreach (var ethParameter in listEthernetParameters)
                        {
                            _ethernetBasicDeviceList.Add(ethParameter.Path);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return _ethernetBasicDeviceList;
        }

        #endregion


        #region UpdateCurrentProtocol
        public void UpdateCurrentProtocol()
        {
            try
            {
                if (GpHandlerObj != null)
                {
                    // A null at any step of this chain (brick, model, "IOScanningConfigurationEmb"
                    // configuration or "DriveProtocol" parameter) means the method changes
                    // nothing.
                    var driveProtocoloParameter = GpHandlerObj.GetParametersManagerBrick()?.GetModel(PmModuleConstants.DeviceParameters)?.GetConfiguration("IOScanningConfigurationEmb")?.GetParameter("DriveProtocol");

                    if (driveProtocoloParameter != null)
                    {
                        IExtendedAttribute driveProtocolValue = driveProtocoloParameter.GetAttribute("Value");
                        IExtendedAttribute driveProtocolFactoryValue = driveProtocoloParameter.GetAttribute("FactoryValue");
                        if (driveProtocolValue != null && driveProtocolFactoryValue != null)
                        {
                            // If no identifier string comes back, calling Equals on it throws, and
                            // the catch leaves both attributes as they were.
                            string currentCommProtocol = GpHandlerObj.GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol")?.AsString();

                            // The comparison ignores case; an identifier matching neither constant
                            // leaves the parameter unchanged.
                            if (currentCommProtocol.Equals(PmModuleConstants.mbTcpProtocolId, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Value and FactoryValue get the same name, so the factory default
                                // follows the detected protocol; Value is set through
                                // ChangeFromString and FactoryValue through ChangeFrom.
                                driveProtocolValue.ChangeFromString(this, "Modbus", true);
                                driveProtocolFactoryValue.ChangeFrom(this, "Modbus", true);
                            }
                            else if (currentCommProtocol.Equals(PmModuleConstants.eipProtocolId, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Same pair of updates for the eipProtocolId identifier.
                                driveProtocolValue.ChangeFromString(this, "EthernetIP", true);
                                driveProtocolFactoryValue.ChangeFrom(this, "EthernetIP", true);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { 

            }
        }
        #endregion
        #endregion
    }
}
