/*
 * Checks whether a connected drive's live VGP and VFD compatibility values disagree with those
 * held in the device parameter model, and if they do, informs the user and disconnects.
 * LaunchCompatibilityCheck finds the root device, reads both pairs and stores a mode string.
 * ShowQuestionBox shows a dialog for that mode and then always runs the disconnect sequence. If
 * the motor is running, the sequence first clears the run permissions and uses timers driving the
 * nested StatusChecker to poll until the running state clears and the live HMIS value leaves
 * current injection and deceleration. It then flags the firmware inconsistency, commands the
 * disconnect, waits for the link to drop and issues the device-level Disconnect service and
 * function. The cached root and system device, parameter provider, RAM configuration and HMIS
 * parameter are shared between methods, so LaunchCompatibilityCheck must run before
 * ShowQuestionBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using System.Threading;
using BelroRa.Properties;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using BelroRa.Common.CompatibilityDialogBoxes;
using CommonDtmServices.BaseTransferService.Utilities;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using RENLAVO.FM.Architecture;

namespace BelroRa.Common
{
    /// <summary>
    /// The constructor does only the lookups that need no parent device. Everything that uses
    /// rootDevice or systemDevice needs LaunchCompatibilityCheck first, and ShowQuestionBox acts on
    /// the mode string that call leaves in m_InconsistentMode.
    /// </summary>
    public class CompatibilityMonitoring : IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Device this monitor was created for. Its ProtocolsManager carries the live VGP and VFD
        /// reads, and its parameter model supplies the device-side values and the read addresses.
        /// </summary>
        private DeviceBrick currentDevice;
        /// <summary>
        /// Protocol addresses of VGP and VFD, taken from the mbAddress attributes in the
        /// constructor. They stay 0 when an attribute is missing or is not a UInt16Attribute, and
        /// every live read in GetDriveCompatData uses them.
        /// </summary>
        public ushort _VGPParameterAddress = 0;
        public ushort _VFDParameterAddress = 0;
        /// <summary>
        /// Device-side VGP and VFD parsed by GetDtmCompatData. They keep their previous value (0 at
        /// start) when that method cannot find both attributes, and that value is still copied into
        /// the comparison array.
        /// </summary>
        public uint _VGPParameterValue = 0;
        public uint _VFDParameterValue = 0;
        /// <summary>
        /// Value DisplayModalDialogBox returns when no functions manager brick exists.
        /// </summary>
        private const int _UserChoiceIndex = 0;
        #region Const

        private const string PATH_CURRENT_DRIVE_IDENTIFICATION = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|";
        /// <summary>
        /// Model paths of the device-side VGP and VFD values, read as UInt16Attribute by
        /// GetDtmCompatData.
        /// </summary>
        public const String _VFDPath="MDL#DeviceParameters|CFG#RAM|PRM#VFD|ATB#Value";
        public const String _VGPPath="MDL#DeviceParameters|CFG#RAM|PRM#VGP|ATB#Value";
        /// <summary>
        /// Model paths of the protocol addresses used for the live VGP and VFD reads.
        /// </summary>
        public const String _VGPPathAdress="MDL#DeviceParameters|CFG#RAM|PRM#VGP|ATB#mbAddress";
        public const String _VFDPathAdress="MDL#DeviceParameters|CFG#RAM|PRM#VFD|ATB#mbAddress";
        public const String HMIS_VALUE_ATTRIBUTE = "MDL#DeviceParameters|CFG#RAM|PRM#HMIS|ATB#Value";
        private const string DEVICE_PARAMETERS = "DeviceParameters";
        /// <summary>
        /// Element path that the kernel's ElementsProvider resolves to the ParametersManagerBrick
        /// whose RAM configuration holds the cached HMIS parameter.
        /// </summary>
        private const string MODEL_PATH = "FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string HMIS_PARAMETER_NAME = "HMIS";
        /// <summary>
        /// Model HMIS value that GetHMISValue overwrites with DCB or DEC from the live reading and
        /// that CompatDisconnect resets to RDY.
        /// </summary>
        private const string HMIS_PATH = "MDL#DeviceParameters|CFG#RAM|PRM#HMIS|ATB#Value";
        private const string VALUE_ATTRIBUTE = "Value";
        private const string FACTORY_VALUE_ATTRIBUTE = "FactoryValue";

        /// <summary>
        /// Strings compared with the HMIS Value attribute by IsMotorInFlux and IsMotorInDCB. DCB is
        /// also what GetHMISValue writes for the current-injection state.
        /// </summary>
        private const string FLU_PARAMETER_NAME = "FLU";
        private const string ADC_PARAMETER_NAME = "ADC";
        private const string DC_CURRENT_INJECTION = "DCB";
    
        private const string RAM_CONFIGURATION = "RAM";
        /// <summary>
        /// RAM configuration looked up once from provider and then reused by both HMIS checks.
        /// </summary>
        private IConfiguration ramConf;
        #endregion

        /// <summary>
        /// provider, ramConf and hmisParameter are filled lazily and shared by IsMotorInFlux and
        /// IsMotorInDCB, so whichever runs first does the lookups for both.
        /// </summary>
        private ParametersManagerBrick provider;
        public const string BRICK_PATH = "FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Topmost device in the parent chain, and the same object seen as SystemDeviceBrick. Both
        /// are set only by LaunchCompatibilityCheck and are used by the command-state, disconnect
        /// and wait helpers.
        /// </summary>
        private DeviceBrick rootDevice;
        private SystemDeviceBrick systemDevice;
        private IParameter hmisParameter = null;
        private IParameter fluParameter = null;
        private IParameter adcParameter = null;

        // attributes
        private const string ATTRIBUTE_DRIVE_VGP = "ATB#Drive_VGP";
        /// <summary>
        /// Boolean command and state attributes in the root device's extra data. GetCommandState
        /// reads them, SetCommandState writes them and StatusChecker.CheckStatus polls them.
        /// </summary>
        private const string ATTRIBUTE_COMMAND_FORCED_LOCAL="MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state";
        private const string ATTRIBUTE_COMMAND_CONNECT="MDL#Environment|CFG#ATVCommandState|PRM#Command_Connect|ATB#command.state";
        private const string ATTRIBUTE_COMMAND_IS_CONNECTED="MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";
        private const string ATTRIBUTE_COMMAND_RUN_STATE="MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state";
        private const string ATTRIBUTE_COMMAND_STOP_STATE="MDL#Environment|CFG#ATVCommandState|PRM#Command_Stop|ATB#command.state";
        private const string ATTRIBUTE_COMMAND_DISCONNECT="MDL#Environment|CFG#ATVCommandState|PRM#Command_Disconnect|ATB#command.state";
        private const string ATTRIBUTE_COMMAND_RUNCOMAND_ENABALED = "MDL#Environment|CFG#ATVCommandState|PRM#State_RunCommandEnabled|ATB#command.state";
        private const string ATTRIBUTE_COMMAND_RUN_ALLOWED = "MDL#Environment|CFG#ATVCommandState|PRM#State_RunAllowed|ATB#command.state";
        /// <summary>
        /// connectionStatus and the firmware-inconsistency flag attribute are cached on the first
        /// successful lookup. A failed lookup leaves them null, so the next call looks again.
        /// </summary>
        private IAttribute connectionStatus;
        private IAttribute isDisconnectDueToFirmwareInconsistencyAtt;
        private const string IS_DISCONNECT_DUE_TO_FIRMWARE_INCONSISTENCY_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#IsDisconnectDueToFirmwareInconsistency|ATB#value";

        // commands

        //readSpecifications
        private const string readObjectCommunicationServiceId = "IocReadObject";

        //readAttribute
        private const byte nbObject = 0x01;
        private const byte totalObjectsSize = 0x02;

        //Identification
        public const byte destinationAddress = 0x01;
        public const byte portId = 0x00;

        private const string readPassActionId = "ReadPasswordOnline";

        private Thread waitThread;

        /// <summary>
        /// Kernel of currentDevice, used to find the parameters manager brick and the functions
        /// manager bricks.
        /// </summary>
        private IKernel kernel;

        /// <summary>
        /// States checkers class
        /// </summary>
        private class StatusChecker
        {
            /// <summary>
            /// Value that CheckStatus waits for. Only the three-argument constructor sets it and
            /// path, so a checker built from the device alone never signals from CheckStatus.
            /// </summary>
            bool valuerWaiting;
            /// <summary>
            /// Used by WaitTheStateChange: CheckStatus compares the boolean at attributePath with
            /// valueWaiting.
            /// </summary>
            public StatusChecker(bool valueWaiting, string attributePath, DeviceBrick device)
            {
                path = attributePath;
                this.device = device;
                valuerWaiting = valueWaiting;
            }
            /// <summary>
            /// Used by WaitTheHMISStateChange. path stays null, so only CheckHMISStatus acts for
            /// this instance.
            /// </summary>
            public StatusChecker(DeviceBrick device)
            {
                this.device = device;
            }

            /// <summary>
            /// Live HMIS values that CheckHMISStatus treats as still stopping the motor. Any other
            /// value, including the 0 returned after a failed read, ends the wait.
            /// </summary>
            private enum HMIS_STATE
            {
               CURRENT_INJECTION=1,
               DEACCELARATION=6,
            };
            string path;
            string strValueWaiting;
            DeviceBrick device;
            /// <summary>
            /// Timer callback run on a thread-pool thread. It reads the attribute's boolean from
            /// the device's extra data and releases the waiting thread when it equals the waited
            /// value. stateInfo is the AutoResetEvent passed to the timer; anything else leaves
            /// autoEvent null, and nothing is signalled.
            /// </summary>
            public void CheckStatus(Object stateInfo)
            {
                AutoResetEvent autoEvent = stateInfo as AutoResetEvent;
                if (!String.IsNullOrEmpty(path))
                {
                    if(path==ATTRIBUTE_COMMAND_DISCONNECT)
                    {
                        if (device.extraDataParametersManager.GetAttribute(path).AsBoolean() == valuerWaiting)
                        {
                            autoEvent?.Set();
                        }
                    }
                    else
                    {
                        if(device.extraDataParametersManager.GetAttribute(path).AsBoolean()==valuerWaiting)
                        {
                            autoEvent?.Set();
                        }
                    }
                }
            }

            /// <summary>
            /// Same protocol read as the outer ReadParameterValue, but against this checker's
            /// device.
            /// </summary>
            private Object[] ReadParameterValue(ushort paramMbaddress)
            {
                uint parameterValue = 0;
                object[] retVal = { false, parameterValue };

                if (device != null)
                {
                    if (!device.ProtocolsManager.IsInTimeout())
                    {
                        object[] result = device.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", new object[] { paramMbaddress });
                        if (result != null && result.Length == 2 && (result[0] is bool) && (bool)result[0] == true)
                        {
                            ReadParamResult[] parameterRead = (ReadParamResult[])result[1];
                            if (parameterRead != null)
                            {
                                parameterValue = parameterRead[0].value;
                                retVal[0] = true;
                                retVal[1] = parameterValue;
                            }
                        }
                    }
                }
                return retVal;
            }
            /// <summary>
            /// A null stateInfo skips the live read altogether.
            /// </summary>
            public void CheckHMISStatus(Object stateInfo)
            {
                if (stateInfo != null)
                {
                    AutoResetEvent autoEvent = stateInfo as AutoResetEvent;
                    // Each tick does a live protocol read through GetHMISValue, which may also
                    // update the model HMIS value.
                    uint currentHMIS = GetHMISValue();

                    if (currentHMIS != (uint)HMIS_STATE.DEACCELARATION && currentHMIS  != (uint)HMIS_STATE.CURRENT_INJECTION)
                    {
                        autoEvent?.Set();
                    }
                }
            }
            /// <summary>
            /// Reads HMIS live at the address from its mbAddress attribute (0 when that attribute
            /// is missing) and mirrors the two stopping states into the model as DCB or DEC. Other
            /// readings leave the model attribute as it was, and a failed read returns 0. Example:
            /// a reading of 6 writes DEC and returns 6, so CheckHMISStatus keeps waiting.
            /// </summary>
            private uint GetHMISValue()
            {
                ushort paramMbaddress = 0;
                uint hmisValue = 0;
                IAttribute paramMbaddressAttribute = device.parametersManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#HMIS|ATB#mbAddress");
                IAttribute hmisValueAttribute = device.parametersManager.GetAttribute(HMIS_PATH);
                if (paramMbaddressAttribute != null)
                {
                    paramMbaddress = (ushort)paramMbaddressAttribute.AsObject();
                }

                Object[] result = ReadParameterValue(paramMbaddress);
                if (result != null && result.Length != 0 && (bool)result[0] == true)
                {
                    hmisValue = (uint)result[1];

                    if (hmisValue == (uint)HMIS_STATE.CURRENT_INJECTION)
                    {
                        hmisValueAttribute.ChangeFromString(this, DC_CURRENT_INJECTION);
                    }
                    else if (hmisValue == (uint)HMIS_STATE.DEACCELARATION)
                    {
                        hmisValueAttribute.ChangeFromString(this, "DEC");
                    }
                }

                return hmisValue;
            }
           
            /// <summary>
            /// Builds a big-endian 16-bit value from the first two bytes. For example, {0x01, 0x2C}
            /// gives 0x012C = 300. Fewer than two bytes throws IndexOutOfRangeException.
            /// </summary>
            public int ConvertToInt(byte[] inTwoBytePassword)
            {
                byte firstWord = inTwoBytePassword[0];
                byte secondWord = inTwoBytePassword[1];

                return (((firstWord) << 8) + (int)secondWord);
            }
        }

        /// <summary>
        /// Model named DeviceParameters of the current device, fetched once in the constructor.
        /// </summary>
        protected readonly IModel deviceModel;

        /// <summary>
        /// The constructor of the CompatibilityMonitoring
        /// </summary>
        /// <param name="currentDevice"></param>
        public CompatibilityMonitoring(DeviceBrick currentDevice)
        {
            this.currentDevice = currentDevice;
            kernel = this.currentDevice.Kernel;
            deviceModel = currentDevice.ParametersManager.GetModel(DEVICE_PARAMETERS);

            // A missing attribute leaves its address at 0. A present attribute whose string is not
            // a valid UInt16 makes UInt16.Parse throw out of the constructor.
            UInt16Attribute attVGP = currentDevice.ParametersManager.GetAttribute(_VGPPathAdress) as UInt16Attribute;
            UInt16Attribute attVFD = currentDevice.ParametersManager.GetAttribute(_VFDPathAdress) as UInt16Attribute;

            if (attVGP != null)
            {
                _VGPParameterAddress = UInt16.Parse(attVGP.AsString());
            }
            if (attVFD != null)
            {
                _VFDParameterAddress = UInt16.Parse(attVFD.AsString());
            }
      }

        public string ServiceID
        {
            get;
            set;
        }

        /// <summary>
        /// Mode string set by LaunchCompatibilityCheck: DRIVE_INCONSISTENT, DEVICE_INCONSISTENT, or
        /// empty. It is empty when reads failed or when the two pairs are not both strictly ordered
        /// the same way. The setter lets callers replace it before ShowQuestionBox.
        /// </summary>
        string m_InconsistentMode = "";
        public string InconsistentMode
        {
            get { return m_InconsistentMode; }
            set { m_InconsistentMode = value; }
        }
        
        /// <summary>
        /// Method to launch the Compatibility Monitoring
        /// </summary>
        public void LaunchCompatibilityMonitoring()
        {
           
        }

        /// <summary>
        /// This Method used for CompatibilityCheck if uncheck is not there
        /// </summary>
        public void LaunchCompatibilityCheck()
        {
            IDeviceBrick device = this.currentDevice;
            // Climbs ParentDevice until it is null or points back to the device itself, so a
            // self-parented device ends the loop.
            while (device.ParentDevice != null && device.ParentDevice != device)
            {
                device = device.ParentDevice;
            }
            rootDevice = device as DeviceBrick;
            // Both fields refer to the same topmost object. systemDevice is null when that object
            // is not a SystemDeviceBrick, and the cast to DeviceBrick likewise yields null for
            // other device types.
            systemDevice = rootDevice as SystemDeviceBrick;
         
            // Must come after rootDevice is set, since GetDtmCompatData reads through it.
            m_InconsistentMode = CheckVFDCChange();
        }
       
        /// <summary>
        /// Shows the message for the current mode and then always runs CompatDisconnect. It returns
        /// true whatever the dialog choice or the disconnect outcome.
        /// </summary>
        public bool ShowQuestionBox()
        {
            DialogBoxUtility.DialogBoxStyle style = DialogBoxUtility.DialogBoxStyle.OK;
            IList<string> data = new List<string>();

            // These calls look up and cache provider, ramConf and hmisParameter; their boolean
            // results are not kept here.
            IsMotorInDCB();
            IsMotorInFlux();

            // With an empty mode neither case matches, so the dialog still opens with an empty
            // message list and the OK style.
            switch (m_InconsistentMode)
            {
                case _DRIVE_INCONSISTENT:
                    data.Add(Resources.FWC_STMT_TITLE);

                    data.Add(Resources.FWC_STMT_CONNECTED_DRIVE_INCONSISTENT);
                    style = DialogBoxUtility.DialogBoxStyle.OK;

                    break;
           
                case _DEVICE_INCONSISTENT:
                    data.Add(Resources.FWC_STMT_TITLE);
                    data.Add(Resources.FWC_STMT_CONNECTED_DEVICE_INCONSISTENT);
                    style = DialogBoxUtility.DialogBoxStyle.OK;
                    break;
            }
            // The params array passed on is { data, style }.
            DisplayModalDialogBox("CompatConfirmationId", data, style);

            CompatDisconnect();
            
            return true;
        }

        /// <summary>
        /// Returns { succeeded, value }. It gives { false, 0 } when there is no device, when the
        /// link is in timeout, or when ReadParamsNonCons does not answer with a two-element array
        /// starting with true. Otherwise it gives the value of the first ReadParamResult. Example:
        /// a reply { true, [r] } with r.value 12 gives { true, 12 }.
        /// </summary>
        private Object[] ReadParameterValue(ushort paramMbaddress)
        {
            uint parameterValue = 0;
            object[] retVal = { false, parameterValue };

            if (currentDevice != null)
            {
           
                if (!currentDevice.ProtocolsManager.IsInTimeout())
                {
                    object[] result = currentDevice.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", new object[] { paramMbaddress });
                    if (result != null && result.Length == 2 && (result[0] is bool) && (bool)result[0] == true)
                    {
                        ReadParamResult[] parameterRead = (ReadParamResult[])result[1];
                        if (parameterRead != null)
                        {
                            parameterValue = parameterRead[0].value;
                            retVal[0] = true;
                            retVal[1] = parameterValue;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// True when the RAM HMIS Value string is exactly FLU (case-sensitive Equals).
        /// </summary>
        private bool IsMotorInFlux()
        {
            if (provider == null)
            {
                provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH);
            }
            if (provider != null && ramConf == null)
            {
                ramConf = provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }
            if (hmisParameter == null)
            {
                hmisParameter = ramConf.GetParameter(HMIS_PARAMETER_NAME);
            }

            return hmisParameter.GetAttribute(VALUE_ATTRIBUTE).AsString().Equals(FLU_PARAMETER_NAME);    
        }
         
        /// <summary>
        /// Same cached lookup as IsMotorInFlux, but compares the HMIS Value string with DCB.
        /// </summary>
        private bool IsMotorInDCB()
        { 
            if (provider == null)
            {
                provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH);
            }
            if (provider != null && ramConf == null)
            {
                ramConf = provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }
            if (hmisParameter == null)
            {
                hmisParameter = ramConf.GetParameter(HMIS_PARAMETER_NAME);
            }

            return hmisParameter.GetAttribute(VALUE_ATTRIBUTE).AsString().Equals(DC_CURRENT_INJECTION);   
        }

        /// <summary>
        /// Only the first functions manager brick found is asked. Its answer is cast to object[]
        /// and element 0 to int, so the returned index is whatever that brick puts first.
        /// </summary>
        public int DisplayModalDialogBox(string panelId, params object[] userData)
        {
            int retVal = _UserChoiceIndex;
            IList<FunctionsManagerBrick> functionsManagersBrick = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>();
            if (functionsManagersBrick.Count > 0)
            {
                retVal = (int)((object[])functionsManagersBrick[0].DisplayComplexDialogBox(panelId, userData))[0];
            }
            return retVal;
        }

        private const string _FunctionNameDisplayComplexDialogBox = "DisplayComplexDialogBox";
        private const string _ErrorMsgCanNotGetAFunctionsManagerBrick = "{0}-{1} : can not get a functions manager brick";

        private const string _DRIVE_INCONSISTENT = "DRIVE_INCONSISTENT";
        private const string _DEVICE_INCONSISTENT = "DEVICE_INCONSISTENT";

        /// <summary>
        /// Method to check the Device and Drive VFD and VGP
        /// </summary>
        /// <returns> string which indicates whether device or drive is more recent</returns>
        private string CheckVFDCChange()
        {
            string Inconsistent_Mode = "";
            UInt32[] driveCompatData = new UInt32[2];
            UInt32[] deviceCompatData = new UInt32[2];
            // The device-side read runs only when the drive read succeeded, because &&
            // short-circuits.
            bool bGetDriveVFDVGP = GetDriveCompatData(ref driveCompatData);
            bool bGetDeviceVFDVGP = bGetDriveVFDVGP && GetDtmCompatData(ref deviceCompatData);
            if (bGetDriveVFDVGP && bGetDeviceVFDVGP)
            {
                #region The check is between the Drive VFD VGP to device VFD VGP to display delta up and delta down
                // Both values must be strictly greater on the same side. Example: drive {VGP 3,
                // VFD 5} and device {4, 6} give DEVICE_INCONSISTENT. Drive {4, 5} with device {3,
                // 6}, or two equal pairs, leave the mode empty.
                if ((deviceCompatData[0] > driveCompatData[0]) && ((deviceCompatData[1] > driveCompatData[1])))
                {
                    // Drive Brick is more updated
                    Inconsistent_Mode = _DEVICE_INCONSISTENT;
                   
                }
                else if ((driveCompatData[0] > deviceCompatData[0]) && (driveCompatData[1] > deviceCompatData[1]))
                {
                    // Device Brick is more updated
                   Inconsistent_Mode = _DRIVE_INCONSISTENT;
                }
                #endregion
             }
            return Inconsistent_Mode;
        }

        /// <summary>
        /// Index 0 receives VGP and index 1 VFD. Each read is tried up to five times back to back,
        /// with no pause, and a value that never arrives is stored as 0. The method returns true if
        /// either read succeeded, so a drive pair of {0, 7}, where only VFD was read, is still
        /// compared.
        /// </summary>
        private bool GetDriveCompatData(ref UInt32[] driveCompatData)
        {
            bool bGetCompatData = false;
            UInt32 VGP = 0;
            UInt32 VFD = 0;
            
            //Reading VGP with number of tries because of FORTISTOOLS-7651
            int nTries = 5;
            while (nTries > 0)
            {
                object[] result = ReadParameterValue(_VGPParameterAddress);

                if (result != null && result.Length != 0 && (bool)result[0] == true)
                {
                    VGP = (uint)result[1];
                    bGetCompatData = true;
                    break;
                }
                VGP = 0;
                nTries--;
            }
            driveCompatData[0] = VGP;
            
            // The counter is reset so the VFD read gets its own five tries.
            nTries = 5;
            while (nTries > 0)
            {
                object[] result = ReadParameterValue(_VFDParameterAddress);

                if (result != null && result.Length != 0 && (bool)result[0] == true)
                {
                    VFD = (uint)result[1];
                    bGetCompatData = true;
                    break;
                }
                VFD = 0;
                nTries--;
            }
            driveCompatData[1] = VFD;
            
            return bGetCompatData;
       }

        /// <summary>
        /// Same big-endian conversion as StatusChecker.ConvertToInt, e.g. {0x00, 0x05} gives 5.
        /// </summary>
        public int ConvertToInt(byte[] inTwoByteData)
        {
            byte firstWord = inTwoByteData[0];
            byte secondWord = inTwoByteData[1];

            return (((firstWord) << 8) + (int)secondWord);
        }

        /// <summary>
        /// Fills index 0 with the device-side VGP and index 1 with VFD from the model, parsing each
        /// attribute's string as UInt32. It returns true only when both attributes exist as
        /// UInt16Attribute. Otherwise the array still receives the previous _VGPParameterValue and
        /// _VFDParameterValue.
        /// </summary>
        private bool GetDtmCompatData(ref UInt32[] deviceCompatData)
        {
           bool bGetDtmCompatData = false;
           #region Read VGP & VFD
           UInt16Attribute VGPlue = null;
           UInt16Attribute vgpAtt = currentDevice.ParametersManager.GetAttribute(_VGPPath) as UInt16Attribute;
            
           if (vgpAtt != null)
           {
                  VGPlue = vgpAtt;
           }

           UInt16Attribute vfdValue = null;
           UInt16Attribute vfdAtt = currentDevice.ParametersManager.GetAttribute(_VFDPath) as UInt16Attribute;
             
           if (vfdAtt != null)
           {
                  vfdValue = vfdAtt;
           }
 
           IAttribute DriveVGP = rootDevice.ParametersManager.GetAttribute(VGPPath);
 
           if (VGPlue != null && vfdValue != null)
           {
                  _VGPParameterValue = UInt32.Parse(VGPlue.AsString());
                  _VFDParameterValue = UInt32.Parse(vfdValue.AsString());
                  bGetDtmCompatData = true;
           }

           deviceCompatData[0] = _VGPParameterValue;
           deviceCompatData[1] = _VFDParameterValue;
           #endregion

           return bGetDtmCompatData;
        }

        /// <summary>
        /// Lazily fetches the applicative connection status from systemDevice's extra data, so it
        /// needs systemDevice set by LaunchCompatibilityCheck.
        /// </summary>
        IAttribute GetConnectedAttribute()
        {
            string ConnectionStatusPath="MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
            if(connectionStatus==null)
            {
                 connectionStatus=systemDevice.ExtraDataParametersManager.GetElement(ConnectionStatusPath) as IAttribute;
            }
            return connectionStatus;
        }

        /// <summary>
        /// Writes the given state into the attribute through ChangeFrom, with this monitor as the
        /// source.
        /// </summary>
        void SwitchToConnectionState(IAttribute connectedAtt, uint state)
        {
           connectedAtt.ChangeFrom(this, state);
        }

        #region Const
        private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";
        #endregion

        #region IAsynchronousServiceLauncher Members

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
           
        }

        #endregion

         /// <summary>
         /// For a running motor, run permission and run-command enable are cleared first. The code
         /// then waits for State_Running to turn false and for the live HMIS value to leave current
         /// injection and deceleration. Only after both waits succeed is run permission restored,
         /// the firmware-inconsistency flag set and the disconnect command issued. Returns false
         /// when a state wait ends through a link timeout.
         /// </summary>
         private bool CompatDisconnect()
         {
             bool disconnect = true;

             bool isForceLocal=GetCommandState("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state");
             bool isConnected=GetCommandState(ATTRIBUTE_COMMAND_IS_CONNECTED);
             bool isDeplacementRun=GetCommandState(ATTRIBUTE_COMMAND_RUN_STATE);
             
         
            // With local forcing active, or with no connection, none of the command steps run, but
            // the device-level disconnect below still does.
            if(isForceLocal==false)
            {
                if(isConnected==true)
                {
                    if (isDeplacementRun==true)
                    {
                        SetCommandState(ATTRIBUTE_COMMAND_RUN_ALLOWED, false); //for domino effect after on run command
                        SetCommandState(ATTRIBUTE_COMMAND_RUNCOMAND_ENABALED, false);//for domino effect after on run command
                        // This blocks until State_Running is false, or until the link times out.
                        disconnect &= WaitTheStateChange(false, "MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state");
                        
                        if (disconnect)
                        {
                            disconnect &= WaitTheHMISStateChange();
                            if (disconnect)
                            {
                                SetCommandState(ATTRIBUTE_COMMAND_RUN_ALLOWED, true); //for domino effect after on run command
                                SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(true);

                                SetCommandState(ATTRIBUTE_COMMAND_DISCONNECT, true);
                                // This blocks until State_IsConnected reads false, or until the
                                // link times out.
                                disconnect = WaitTheStateChange(false, ATTRIBUTE_COMMAND_IS_CONNECTED);

                                // Once the link has dropped, the model HMIS value is reset to RDY,
                                // replacing any DCB or DEC that the HMIS polling wrote.
                                this.currentDevice.parametersManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#HMIS|ATB#Value").ChangeFromString(this, "RDY");
                            }
                        }
                    }
                    else
                    {
                        // A stopped motor needs no stop wait: flag the reason, command the
                        // disconnect and wait for State_IsConnected to turn false.
                        SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(true);
                        SetCommandState(ATTRIBUTE_COMMAND_DISCONNECT, true);
                        disconnect = WaitTheStateChange(false, ATTRIBUTE_COMMAND_IS_CONNECTED);
                    }
                }
            }
            // These three steps run in every case, whatever the command states and wait results.
            rootDevice.ExecuteAsynchronousDeviceService("Disconnect", this, null);
            systemDevice.functionManager.ExecuteFunctionId("Disconnect", this);

            rootDevice.Kernel.ServicesManager.NotifyEvent("OnReadyToReleaseProtocol");

            return disconnect;
         }

        /// <summary>
        /// Wait for the value of the attribute change
        /// </summary>
        /// <param name="waitingValue"></param>
        /// <param name="attributePath"></param>
        /// <returns></returns>
        private bool WaitTheStateChange(bool waitingValue, string attributePath)
        {
            // The AutoResetEvent starts unsignalled, so only a matching CheckStatus call can
            // release WaitOne.
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            // The first check comes after 1000 ms, then every 250 ms on a thread-pool thread.
            // Returns false if the wait ends because the link times out before the value is seen.
            System.Threading.Timer stateTimer = new System.Threading.Timer(new StatusChecker(waitingValue, attributePath, rootDevice).CheckStatus, autoEvent, 1000, 250);
            bool changed = autoEvent.WaitOne(250);
            // Each 250 ms slice rechecks the link, so a timeout ends the wait within about one
            // slice after IsInTimeout turns true.
            while (!changed && !rootDevice.ProtocolsManager.IsInTimeout())
            {
                changed = autoEvent.WaitOne(250);
            }
            // The timer is disposed only after the wait ends, so it keeps polling until then.
            stateTimer.Dispose();
            return changed;
        }

        /// <summary>
        /// wait to have HMIS state from in and out flux(1) in the connection sequence 
        /// </summary>
        /// <returns></returns>
        private bool WaitTheHMISStateChange()
        {
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            // Polls the drive's live HMIS over the protocol, not the model attribute. It has the
            // same 1000/250 ms timing as WaitTheStateChange; a failed read, as in a link timeout,
            // ends the wait.
            System.Threading.Timer stateTimer = new System.Threading.Timer(new StatusChecker(currentDevice).CheckHMISStatus, autoEvent, 1000, 250);
            // WaitOne has no timeout, so this returns only once CheckHMISStatus signals.
            autoEvent.WaitOne();
            stateTimer.Dispose();
            // Always true, so the &= in CompatDisconnect never clears disconnect through this
            // wait.
            return true;
        }

        /// <summary>
        /// An empty path returns false without a lookup. Otherwise the attribute is taken from the
        /// root device's extra data, so rootDevice must already be set.
        /// </summary>
        public bool GetCommandState(string attributePath)
        {
            bool readCommandState = false;
            if (!String.IsNullOrEmpty(attributePath))
            {
                readCommandState = rootDevice.extraDataParametersManager.GetAttribute(attributePath).AsBoolean();
            }
            return readCommandState;
        }

        /// <summary>
        /// Returns true whenever the path is non-empty, including when no attribute was found and
        /// nothing was written.
        /// </summary>
        private bool SetCommandState(string attributePath, bool value)
        {
            bool changeResult = false;
            if (!String.IsNullOrEmpty(attributePath))
            {
                IAttribute setCommandState = rootDevice.extraDataParametersManager.GetAttribute(attributePath);
                if (setCommandState!=null)
                {
                    setCommandState.ChangeFrom(this, value);
                }
                changeResult = true;
            }
            return changeResult;
        }
        /// <summary>
        /// The attribute is looked up until it is found and then reused. While it cannot be found,
        /// the call writes nothing.
        /// </summary>
        private void SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(bool isDueToFirmwareInconsistency)
        {
            if(isDisconnectDueToFirmwareInconsistencyAtt==null)
            {
                IAttribute isDisconnectDueToFirmwareInconsistencyAttributeTmp = rootDevice.ExtraDataParametersManager.GetElement(IS_DISCONNECT_DUE_TO_FIRMWARE_INCONSISTENCY_PATH) as IAttribute;
                if (isDisconnectDueToFirmwareInconsistencyAttributeTmp != null)
                {
                    isDisconnectDueToFirmwareInconsistencyAtt = isDisconnectDueToFirmwareInconsistencyAttributeTmp;
                }
            }
            
            if (isDisconnectDueToFirmwareInconsistencyAtt != null)
            {
                isDisconnectDueToFirmwareInconsistencyAtt.ChangeFrom(this, isDueToFirmwareInconsistency);
            }
        }

         #region Set the EDITING attribute to "false" for its CD parameters : FRQ#241

        /// <summary>
        /// Set the EDITING attribute value
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool SetEditingAttribute(IParameter parameter, bool attributeValueToSet)
        {
            // Any exception while getting or changing the editing attribute yields false;
            // otherwise the result is what ChangeFrom returns.
            bool isSent = true;
            try
            {
                isSent = parameter.GetAttribute("editing").ChangeFrom(this, attributeValueToSet);
            }
            catch (Exception)
            {
                isSent = false;
            } ;
            return isSent;
        }

        #endregion
    }
}
