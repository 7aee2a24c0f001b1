/*
 * Builds lists of parameter paths for option-board handlers and keeps the Profibus DPV1 menu group
 * in line with the drive identification. The abstract OptionBoardParametersHandler subscribes to
 * the system device's TopologyApplied event in its constructor and forwards each event to
 * UpdateObParametersToMainParameterGroup. Each subclass creates its list in Initialize, fills it
 * from DeviceParameters groups in GetParameterList, and clears and drops it in ReleaseHandler, so
 * GetParameterList returns null outside that window. The advanced Ethernet and Profinet handlers
 * leave the topology hook empty, while the Profibus handler adds its group to MainGfxMenu or
 * removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtsOptimumParameterManager.OperationHandlers;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;


namespace AtsOptimumParameterManager.OptionBoardParametersHandlers
{
    public class AdvancedEthernetParametersHandler : OptionBoardParametersHandler
    {
        /// <summary>
        /// Filled the first time GetParameterList finds it empty, and reused after that.
        /// </summary>
        private List<string> _ethernetAdvanceList;
        public AdvancedEthernetParametersHandler(GpHandler gpHandler) : base(gpHandler)
        {
        }

        public override void Initialize()
        {
            try
            {
                // The null check keeps a repeated Initialize from dropping a list that is already
                // filled.
                if (_ethernetAdvanceList == null)
                {
                    _ethernetAdvanceList = new List<string>();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void ReleaseHandler()
        {
            try
            {
                _ethernetAdvanceList?.Clear();
                _ethernetAdvanceList = null;
            }
            catch (Exception)
            {
            }
        }

        public override List<string> GetParameterList()
        {
            try
            {
                // Fills only an existing empty list, so group changes after the first fill are not
                // picked up until ReleaseHandler and Initialize run again.
                if (_ethernetAdvanceList != null && _ethernetAdvanceList.Count <= 0)
                {
                    var pmModel = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters");
                    // ToList makes a new list, so adding the master parameters below does not
                    // change the group itself.
                    var advParametersAndMasterList = pmModel?.GetGroup("EthernetParameterAdvancedGroup")?.GetParameters()?.ToList();
                    var advMasterParameters = pmModel?.GetGroup("EthernetParameterAdvancedMasterGroup")?.GetParameters()?.ToList();
                    if (advMasterParameters != null)
                    {
                        // Master parameters follow the advanced ones in order; if the advanced
                        // group is missing, the master ones are not added either.
                        advParametersAndMasterList?.AddRange(advMasterParameters);
                    }

                    if (advParametersAndMasterList != null)
                    {
                        foreach (var parameter in advParametersAndMasterList)
                        {
                            _ethernetAdvanceList.Add(parameter.Path);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return _ethernetAdvanceList;
        }

        public override void UpdateObParametersToMainParameterGroup()
        {
            // empty
        }
    }

    public abstract class OptionBoardParametersHandler
    {
        /// <summary>
        /// May be null, in which case the constructor subscribes to nothing.
        /// </summary>
        protected GpHandler GpHandlerObj;

        protected OptionBoardParametersHandler(GpHandler gpHandler)
        {
            GpHandlerObj = gpHandler;
            // Only a SystemDeviceBrick offers TopologyApplied; for any other device type, the
            // topology hook is never called from here.
            var systemDeviceBrick = GpHandlerObj?.GetSystemDevice() as SystemDeviceBrick;
            if (systemDeviceBrick != null)
                systemDeviceBrick.TopologyApplied += TopologyApplied;
        }

        public abstract void Initialize();
        public abstract void ReleaseHandler();
        public abstract List<string> GetParameterList();

        /// <summary>
        /// Called on every TopologyApplied event raised after construction.
        /// </summary>
        public abstract void UpdateObParametersToMainParameterGroup();

        /// <summary>
        ///  subscribed to TopologyApplied in base class 
        /// </summary>
        private void TopologyApplied()
        {
            UpdateObParametersToMainParameterGroup();
        }
    }

    public class ProfibusDPVParameterHandler : OptionBoardParametersHandler
    {
        private ParametersManager.Valorizations.Groups.IGroup _profibusParametersGroup;
        private List<string> _profibusDpv1Parameters;
        /// <summary>
        /// Compared with Drive_O1CT; only an equal value keeps the Profibus group under
        /// MainGfxMenu.
        /// </summary>
        private UInt16 profibusO1CtValue = 15;

        private readonly string _profibusParametersGroupId = "ProfibusDPV1Parameters";

        public ProfibusDPVParameterHandler(GpHandler gpHandler) : base(gpHandler)
        {

        }

        public override void Initialize()
        {
            try
            {
                // The group is resolved once here; GetParameterList and the topology update both
                // use this cached reference.
                _profibusParametersGroup = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters")
                    ?.GetGroup(_profibusParametersGroupId);

                if (_profibusDpv1Parameters == null)
                {
                    _profibusDpv1Parameters = new List<string>();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void ReleaseHandler()
        {
            try
            {
                _profibusDpv1Parameters?.Clear();
                _profibusDpv1Parameters = null;
            }
            catch (Exception)
            {
            }
        }

        public override List<string> GetParameterList()
        {
            try
            {
                // Adds only paths not yet in the list, so repeated calls avoid duplicates but
                // still pick up parameters added to the group later.
                if (_profibusParametersGroup != null && _profibusDpv1Parameters != null)
                {
                    foreach (var parameter in _profibusParametersGroup.GetParameters())
                    {
                        if (!_profibusDpv1Parameters.Contains(parameter.Path))
                        {
                            _profibusDpv1Parameters.Add(parameter.Path);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return _profibusDpv1Parameters;
        }

        public override void UpdateObParametersToMainParameterGroup()
        {
            try
            {
                if (GpHandlerObj != null)
                {
                    // Example: a Drive_O1CT of 15 adds the group if it is not already a subgroup;
                    // any other value removes it by id.
                    UInt16 drive_O1CTValue =
                        GpHandlerObj.IdentificationParamHandler.GetValue("Drive_O1CT");
                    var mainMenu = GpHandlerObj.GetParametersManagerBrick()?.GetModel("DeviceParameters")
                        ?.GetGroup("MainGfxMenu");
                    if (mainMenu != null)
                    {
                        if (drive_O1CTValue == profibusO1CtValue)
                        {
                            // The Contains check stops the same group from being added twice when
                            // topology is applied repeatedly.
                            if (!mainMenu.GetSubgroups().Contains(_profibusParametersGroup))
                            {
                                mainMenu.AddSubGroup(_profibusParametersGroup);
                            }
                        }
                        else
                        {
                            mainMenu.RemoveSubGroup(_profibusParametersGroupId);
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the RAM ADRC parameter's Value from its displayed factory value. Does nothing
        /// unless the element is a DeviceParameter with a Value attribute, and swallows any
        /// exception, including one from a null GpHandlerObj.
        /// </summary>
        public void UpdateADRCParameter()
        {
            try
            {
                var parameterPath = "MDL#DeviceParameters|CFG#RAM|PRM#ADRC";

                var pmParametersParam = GpHandlerObj.GetDtmDeviceBrick()?.ParametersManager.GetElement(parameterPath) as ParametersManager.Valorizations.Parameters.IParameter;

                if (pmParametersParam != null)
                {
                    var profibusParameter = pmParametersParam as DeviceParameter;

                    var adrcValueAttribute = GpHandlerObj.GetDtmDeviceBrick().ParametersManager
                        .GetElement($"{parameterPath}|ATB#Value") as IAttribute;

                    if (profibusParameter != null && adrcValueAttribute != null)
                    {
                        string displayedFactoryValue = profibusParameter.DisplayedFactoryValue;

                        // Writes the displayed factory text through the attribute's
                        // displayed-string method rather than as a raw value.
                        adrcValueAttribute.ChangeFromDisplayedString(this, displayedFactoryValue, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public class ProfinetParameterHandler : OptionBoardParametersHandler
    {

        /// <summary>
        /// Null before Initialize and after ReleaseHandler; GetParameterList then returns null.
        /// </summary>
        private List<string> _profinetParameters;
        private readonly string _profinetParametersGroupId = "ProfinetParametersList";
        private ParametersManager.Valorizations.Groups.IGroup _profinetParametersGroup;

        public ProfinetParameterHandler(GpHandler gpHandler) : base(gpHandler)
        {
        }

        public override void Initialize()
        {
            {
                try
                {
                    // This cached group reference is read by every later GetParameterList call;
                    // when the group is missing it is null, and the list then stays empty.
                    _profinetParametersGroup = GpHandlerObj?.GetParametersManagerBrick()?.GetModel("DeviceParameters")
                        ?.GetGroup(_profinetParametersGroupId);

                    if (_profinetParameters == null)
                    {
                        _profinetParameters = new List<string>();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public override List<string> GetParameterList()
        {
            try
            {
                // As in the Profibus handler, only paths not already listed are added.
                if (_profinetParametersGroup != null && _profinetParametersGroup != null)
                {
                    foreach (var parameter in _profinetParametersGroup.GetParameters())
                    {
                        if (!_profinetParameters.Contains(parameter.Path))
                        {
                            _profinetParameters.Add(parameter.Path);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return _profinetParameters;
        }

        public override void ReleaseHandler()
        {
            try
            {
                _profinetParameters?.Clear();
                _profinetParameters = null;
            }
            catch (Exception)
            {
            }
        }
        public override void UpdateObParametersToMainParameterGroup()
        {
            //Empty
        }
    }
}
