/*
 * Runs one cycle of the drive command loop. It takes the run, reset and reverse orders that the
 * other command services leave in the shared FortisCommandServiceTool, plus a speed reference read
 * from the environment model, and sends them to the drive with WriteCmdAndTarget. Before writing,
 * it sends a ReadObjects request and decodes the returned status bytes to decide whether local
 * forcing is active, and publishes that state into the environment attribute only while a command
 * session is active. The constructor binds both environment attributes before any call, and the
 * single result flag keeps the command loop enabled.
 */
using System;
using System.Globalization;
using System.Collections;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Back ground command service.
    /// Used to write speed reference and to read status word.
    /// </summary>
    public class FortisCommandBackGroundService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "CommandBackgroundService";

        /// <summary>
        /// Speed reference attribute; its displayed text is parsed as a short on each cycle.
        /// </summary>
        private IAttribute commandValue;
        /// <summary>
        /// Sole argument passed to ReadObjects; the reply must have
        /// UpdateStatusAndVelocityResLength entries, with the status flag at StatusIndex and the
        /// read results at ResultIndex.
        /// </summary>
        private const ushort UpdateStatusAndVelocity = 257;
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        private const string ReadObjectsActionID = "ReadObjects";

        private const ushort ActiveCmdChannelBytePosition = 1;
        private const ushort UpdateStatusAndVelocityResLength = 2;
        private const ushort UpdateStatusAndVelocityReadObjectResLength = 1;
        /// <summary>
        /// Bit indexes into the BitArray that DoExecute builds from the status bytes in reverse
        /// order, so indexes 0-7 are bits of value1[3] and 8-15 are bits of value1[2]; index 9 is
        /// bit 1 of value1[2].
        /// </summary>
        private const byte ControlledByACommToolBitPosition = 7;
        private const byte ControlledByMyCommToolBitPosition = 8;
        private const byte ForcedLocalBitPosition = 9;
        private IAttribute forcedLocalAttrib;


        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisCommandBackGroundService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // DeviceBrick and its ParentDevice are dereferenced without a check, so the owner must
            // be a DeviceBrick with a parent device.
            IParametersManagerPort environment = DeviceBrick.ParentDevice.ExtraDataParametersManager;

            if (environment != null)
            {
                IModel model = environment.GetModel("Environment");

                // If the environment model is missing these stay null; DoExecute then sends a speed
                // reference of 0 and leaves local forcing unshown.
                this.commandValue = model.GetConfiguration("ATVCommandState").GetParameter("Command_Value").GetAttribute("command.value");

                this.forcedLocalAttrib = model.GetConfiguration("ATVCommandState").GetParameter("State_LocalForcingActive").GetAttribute("command.state");       
            }
        }

        #endregion

        #region IService implementation

        /// <summary>
        /// Really performs the service work.
        /// </summary>
        /// <param name="arguments">service entry</param>
        /// <returns>service result(true if is synchronized, else false)</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            //this return value is used to enable the command loop
            bool result = true;

            // Each read of ServiceTool registers the shared tool in the kernel if it is absent, so
            // the orders set by the other command services are seen here.
            FortisCommandServiceTool serviceTool = ServiceTool;
            if (serviceTool != null)
            {
                bool run = serviceTool.RunOrder;
                bool reset = serviceTool.ResetOrder;
                bool reverse = serviceTool.ReverseOrder;
                short value = 0;
                // TryParse leaves value at 0 when the attribute is missing or its text is not a
                // whole number in the short range, for example "40000" or "12.5".
                Int16.TryParse(commandValue?.AsDisplayedValue(), out value);

                RENLAVO.ProtMgr.Architecture.IProtocolsManagerPort protocolsManager = serviceTool.GetProtocolsManager(kernel);
                if (protocolsManager != null)
                {
                    // While the manager is in timeout, nothing is read or written and the result
                    // stays true.
                    if(!protocolsManager.IsInTimeout())
                    {
                        object[] parameters = new object[1] { UpdateStatusAndVelocity };
                        // command protocol read status AND read velocity AND write velocity
                        object[] resultStatus = protocolsManager.ExecuteCommunicationService(ReadObjectsActionID, parameters);
                        if (resultStatus != null && resultStatus.Length == UpdateStatusAndVelocityResLength)
                        {
                            if ((bool)resultStatus[StatusIndex])
                            {
                                // get result for read objects
                                ReadObjectResult[] readObjectResultTab = (ReadObjectResult[])resultStatus[ResultIndex];
                                // Exactly one read result is expected, and its value must hold at
                                // least four bytes because indexes 0 to 3 are read.
                                if (readObjectResultTab != null && readObjectResultTab.Length == UpdateStatusAndVelocityReadObjectResLength)
                                {
                                    byte[] value1 = readObjectResultTab[0].value;
                                    byte activeCmdChannel = value1[ActiveCmdChannelBytePosition];
                                    // Comparing the invariant text with "2" matches only a channel
                                    // byte equal to 2.
                                    bool isLocalActiveCmdChannel = activeCmdChannel.ToString(CultureInfo.InvariantCulture) == "2";
                                    BitArray aux = new BitArray(new byte[] { value1[3], value1[2], value1[1], value1[0] });
                                    bool IsNotControlledByACommTool = aux[ControlledByACommToolBitPosition] == false;
                                    IsNotControlledByACommTool = IsNotControlledByACommTool && (aux[ControlledByMyCommToolBitPosition] == false);
                                    // Example: value1 = {0x00, 0x02, 0x00, 0x00} gives channel 2,
                                    // so local forcing applies, but if value1[3] were 0x80, bit 7
                                    // would be set and isForcedLocal would be false.
                                    bool isForcedLocal = (aux[ForcedLocalBitPosition] || isLocalActiveCmdChannel) && IsNotControlledByACommTool;
                                    // Outside an active command session, which the connect service
                                    // opens, the forced-local state is published as false.
                                    if (serviceTool.IsCommandActive)
                                    {
                                        this.forcedLocalAttrib?.ChangeFrom(this, isForcedLocal, true);
                                    }
                                    else
                                    {
                                        this.forcedLocalAttrib?.ChangeFrom(this, false, true);
                                    }
                                }
                            }
                        }

                        // The write is sent even when the status read failed or returned an
                        // unexpected shape.
                        object[] parametersCmd = new object[4] { run, reset, reverse, value };

                        object[] writeResult = protocolsManager.ExecuteCommunicationService("WriteCmdAndTarget", parametersCmd);

                        // Reset is one-shot: it is cleared only after a write that carried it, so
                        // a reset requested during this cycle, after the orders were read at the
                        // top, is still sent on the next cycle.
                        if( (serviceTool.ResetOrder) && reset)
                        {
                            serviceTool.ResetOrder = false;
                        }
                    }
                }
                else
                {
                    // Only a missing protocols manager makes the result false.
                    result = false;
                    string.Format(CultureInfo.InvariantCulture,
                      "{0}-{1} : can not get protocol manager.",
                      GetType().FullName,
                      _FunctionNameDoExecute);
                }
            }

            return new object[] { result };
        }

        #endregion
    }
}
