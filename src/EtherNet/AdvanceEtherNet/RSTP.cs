/*
 * Translates the RSTP configuration of the device model to and from a 30-byte section buffer of
 * fixed-width fields. The layout is: a 16-bit flag word whose bit 0 is RSTPState (offsets 0–1),
 * bridge priority (2–3), hello time (4–5), max age (6–7), and three 2-byte words left untouched
 * (8–13). Then, for each of two ports, come a 2-byte priority, a 4-byte path cost and a 2-byte
 * select word, at 14–21 and 22–29. EncodeData first copies the current section out of datatoEncode
 * so untouched fields and bits survive, overlays the model's values, and then calls the base
 * encoder. DecodeData runs the base decoder, reads every field from Data and writes each into the
 * matching model attribute.
 */
#region USING DEIFINITION



using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Collections;

#endregion USING DEIFINITION


namespace EtherNet.AdvanceEtherNet
{
    public class RSTP:EtherNetSection
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Parameter Constructor
        /// </summary>
        /// <param name="deviceParametersModel"></param>
        /// <param name="etherNetConfConstants"></param>
        public RSTP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {

        }

        #endregion CONSTRUCTOR

        #region METHODS

        /// <summary>
        /// Define the Header and the data buffer
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                if (_data == null)
                {
                    // 30 bytes, matching the offsets that EncodeData and DecodeData walk:
                    // 2+2+2+2+6 for the leading fields plus (2+4+2)×2 for the ports.
                    _data = new byte[30];
                }
                return _data;
            }
        }

        /// <summary>
        /// Overriding base class getter property HeaderIndex
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return EtherNetConfConstants.RSTP_Advanced_HeaderIndex;
            }
        }

        /// <summary>
        /// Overriding base class getter property Data Index
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return EtherNetConfConstants.RSTP_Advanced_DataIndex;
            }
        }

        /// <summary>
        /// Data Encoding method
        /// </summary>
        /// <param name="datatoEncode"></param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            // Defaults for a missing parameter or attribute: the state stays false, so bit 0 is
            // cleared, and the value arrays stay null, so their fields keep the copied bytes.
            bool rstpState = false;
            byte[] bridgePriority = null;
            // intParameter1–3 only supply widths for stepping over the three 2-byte words at
            // offsets 8–13; their contents are never copied into Data.
            byte[] helloTime = null,
                maxAgeTime = null,
                intParameter1 = new byte[2],
                intParameter2 = new byte[2],
                intParameter3 = new byte[2];

            // The port select words start as 00 00 and are always copied into Data, so a missing
            // select parameter writes zeros rather than keeping the old bytes.
            byte[] port1Priority = null,
                uintparam1 = null,
                port1Select = new byte[2],
                port2Priority = null,
                uintParam2 = null,
                port2Select = new byte[2];
            // Seeds Data with the section's current bytes from datatoEncode at DataIndex, so
            // fields and bits not set below are kept. This copy sits outside the try: a
            // datatoEncode shorter than DataIndex plus 30 throws to the caller.
            Array.Copy(datatoEncode, (int)DataIndex, Data, 0, Data.Length);
            // Any exception inside is swallowed; if it happens before base.EncodeData, that call
            // is skipped and datatoEncode is not changed by this method.
            try
            {
                // Without an RSTP configuration nothing is overlaid and base.EncodeData is not
                // called.
                IConfiguration rstpConfiguration = deviceParametersModel.GetConfiguration("RSTP");
                if (rstpConfiguration != null)
                {
                    #region RSTP Parameters

                    // Each lookup below is independent: a missing parameter or attribute only
                    // leaves that one field at its default.
                    var parameterRstpState = rstpConfiguration.GetParameter("RSTPState");
                    if (parameterRstpState != null)
                    {
                        IAttribute valueAttribute = parameterRstpState.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            // Enabled only when the value's text is exactly "1"; any other text
                            // encodes as off.
                            rstpState = valueAttribute.AsObject().ToString().Equals("1");
                        }
                    }

                    var parameterBridgePriority = rstpConfiguration.GetParameter("BridgePriority");
                    if (parameterBridgePriority != null)
                    {
                        IAttribute valueAttribute = parameterBridgePriority.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            bridgePriority = valueAttribute.AsBytes();
                        }
                    }

                    var parameterHelloTime = rstpConfiguration.GetParameter("HelloTime");
                    if (parameterHelloTime != null)
                    {
                        IAttribute valueAttribute = parameterHelloTime.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            helloTime = valueAttribute.AsBytes();

                        }
                    }

                    var parameterMaxAgeTime = rstpConfiguration.GetParameter("MaxAgeTime");
                    if (parameterMaxAgeTime != null)
                    {
                        IAttribute valueAttribute = parameterMaxAgeTime.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            maxAgeTime = valueAttribute.AsBytes();
                        }
                    }

                    var parameterPort1Priority = rstpConfiguration.GetParameter("Port1Priority");
                    if (parameterPort1Priority != null)
                    {
                        IAttribute valueAttribute = parameterPort1Priority.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            port1Priority = valueAttribute.AsBytes();
                        }
                    }

                    var parameterPort1PathCost = rstpConfiguration.GetParameter("Port1PathCost");
                    if (parameterPort1PathCost != null)
                    {
                        IAttribute valueAttribute = parameterPort1PathCost.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            uintparam1 = valueAttribute.AsBytes();
                        }
                    }

                    var parameterPort1Select = rstpConfiguration.GetParameter("Port1Select");
                    if (parameterPort1Select != null)
                    {
                        IAttribute valueAttribute = parameterPort1Select.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            Byte[] port1SelectValue = valueAttribute.AsBytes();
                            // Only the first byte is checked: 1 encodes as 00 01 and anything else
                            // as 01 00. DecodeData reads the second byte back, so 00 01 decodes to
                            // 1 and 01 00 to 0.
                            if (port1SelectValue[0] == 1)
                            {
                                port1Select[1] = 1;
                            }
                            else
                            {
                                port1Select[0] = 1;
                            }

                        }
                    }
                    var parameterPort2Priority = rstpConfiguration.GetParameter("Port2Priority");
                    if (parameterPort2Priority != null)
                    {
                        IAttribute valueAttribute = parameterPort2Priority.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            port2Priority = valueAttribute.AsBytes();
                        }
                    }

                    var parameterPort2PathCost = rstpConfiguration.GetParameter("Port2PathCost");
                    if (parameterPort2PathCost != null)
                    {
                        IAttribute valueAttribute = parameterPort2PathCost.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            uintParam2 = valueAttribute.AsBytes();
                        }
                    }

                    var parameterPort2Select = rstpConfiguration.GetParameter("Port2Select");
                    if (parameterPort2Select != null)
                    {
                        IAttribute valueAttribute = parameterPort2Select.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            // Same mapping as port 1: a first byte of 1 gives 00 01, otherwise 01
                            // 00.
                            Byte[] port2SelectValue = valueAttribute.AsBytes();
                            if (port2SelectValue[0] == 1)
                            {
                                port2Select[1] = 1;
                            }
                            else
                            {
                                port2Select[0] = 1;
                            }
                        }
                    }

                    #endregion RSTP Parameters

                    int encodedBytes = 0;

                    // index selects bit 0 of the 16-bit flag word.
                    ushort index = 0;
                    var WriteData = new byte[2];
                    Array.Copy(Data, encodedBytes, WriteData, 0, WriteData.Length);
                    // BitArray numbers bits from the least significant bit of the first byte, so
                    // only bit 0 of Data[0] changes and the other 15 bits keep their copied
                    // values.
                    BitArray rstpstate = new BitArray(WriteData);
                    rstpstate[index] = rstpState;
                    rstpstate.CopyTo(WriteData, 0);
                    Array.Copy(WriteData, 0, Data, encodedBytes, WriteData.Length);
                    // The flag word is two bytes wide, so the value fields start at offset 2.
                    encodedBytes += WriteData.Length;

                    // Values are copied at whatever length AsBytes returns; if a parameter is
                    // missing, its field keeps the bytes copied in from datatoEncode and the
                    // offset still advances by the field's width.
                    if (bridgePriority != null)
                    {
                        Array.Copy(bridgePriority, 0, Data, encodedBytes, bridgePriority.Length);
                    }
                    encodedBytes += 2;
                    if (helloTime != null)
                    {
                        Array.Copy(helloTime, 0, Data, encodedBytes, helloTime.Length);
                    }
                    encodedBytes += 2;
                    if (maxAgeTime != null)
                    {
                        Array.Copy(maxAgeTime, 0, Data, encodedBytes, maxAgeTime.Length);
                    }
                    encodedBytes += 2;
                    // Steps over offsets 8–13 without writing, leaving the bytes copied from
                    // datatoEncode.
                    encodedBytes += intParameter1.Length;
                    encodedBytes += intParameter2.Length;
                    encodedBytes += intParameter3.Length;

                    if (port1Priority != null)
                    {
                        // Port 1 priority goes at offset 14.
                        Array.Copy(port1Priority, 0, Data, encodedBytes, port1Priority.Length);
                    }
                    encodedBytes += 2;
                    if (uintparam1 != null)
                    {
                        Array.Copy(uintparam1, 0, Data, encodedBytes, uintparam1.Length);
                    }
                    // Path cost fields are 4 bytes wide, so the port 1 select word starts at
                    // offset 20.
                    encodedBytes += 4;
                    Array.Copy(port1Select, 0, Data, encodedBytes, port1Select.Length);
                    encodedBytes += port1Select.Length;

                    if (port2Priority != null)
                    {
                        Array.Copy(port2Priority, 0, Data, encodedBytes, port2Priority.Length);
                    }
                    // The port 2 block starts at offset 22 with its priority.
                    encodedBytes += 2;
                    if (uintParam2 != null)
                    {
                        Array.Copy(uintParam2, 0, Data, encodedBytes, uintParam2.Length);
                    }
                    // The port 2 select word lands at offset 28, the last two bytes of Data.
                    encodedBytes += 4;

                    Array.Copy(port2Select, 0, Data, encodedBytes, port2Select.Length);

                    // Called only inside the configuration check and only if nothing above threw.
                    base.EncodeData(ref datatoEncode);

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Deserializes the received data from slave provided
        /// </summary>
        /// <param name="uploadedData"></param>
        /// <param name="currentUsecase"></param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Base decoding runs first; every field below is read from Data at the same offsets
            // EncodeData uses.
            base.DecodeData(ref uploadedData, currentUsecase);
            int index = 0;
            // Bit position of RSTPState within the flag word; it is always 0 here.
            ushort SwapBits = 0;
            byte[]  bridgePriority, helloTime, maxAgeTime, intParameter1,
                intParameter2, intParameter3, port1Priority, uintparam1,
                port1Select, port2Priority, uintParam2, port2Select;
            // Scratch arrays for each field: priorities, times and select words use 2 bytes, path
            // costs use 4.
            bridgePriority = new byte[2];
            helloTime = new byte[2];
            maxAgeTime = new byte[2];
            intParameter1 = new byte[2];
            intParameter2 = new byte[2];
            intParameter3 = new byte[4];
            port1Priority = new byte[2];
            uintparam1 = new byte[4];
            port2Priority = new byte[2];
            uintParam2 = new byte[4];
            port1Select = new byte[2];
            port2Select = new byte[2];
          
            // An exception while reading or updating is swallowed; attributes updated before it
            // keep their new values.
            try
            {
                // Builds the flag word from Data[0] and Data[1] (index is still 0); bit 0 is
                // RSTPState.
                BitArray BitArrayEncodedDataRMCP = new BitArray(new byte[] { Data[0], Data[index + 1] });
               
                // Skips the flag word; the first value field starts at offset 2.
                index += 2;
                #region RSTP Parameters
                Array.Copy(Data, index, bridgePriority, 0, bridgePriority.Length);
                // Bytes are read as stored, with no swapping, and BitConverter applies the
                // platform's byte order; bridge priority is read unsigned.
                var bridgePriorityValue = BitConverter.ToUInt16(bridgePriority, 0);
                index += 2;

                Array.Copy(Data, index, helloTime, 0, helloTime.Length);
                // Hello time, max age and the port priorities are read as signed 16-bit values.
                var helloTimevalue = BitConverter.ToInt16(helloTime, 0);
                index += 2;

                Array.Copy(Data, index, maxAgeTime, 0, maxAgeTime.Length);
                var maxAgeTimevalue = BitConverter.ToInt16(maxAgeTime, 0);
                index += 2;

                // Skips the three 2-byte words at offsets 8–13 that EncodeData leaves untouched.
                index += 6;

                Array.Copy(Data, index, port1Priority, 0, port1Priority.Length);
                var port1PriorityValue = BitConverter.ToInt16(port1Priority, 0);
                index += 2;

                Array.Copy(Data, index, uintparam1, 0, uintparam1.Length);
                // Path costs are 4-byte unsigned values at offsets 16–19 and 24–27.
                var uintparam1Value = BitConverter.ToUInt32(uintparam1, 0);
                index += 4;
                Array.Copy(Data, index, port1Select, 0, port1Select.Length);
                // Only the second byte of the select word matters (offset 21 here): exactly 1
                // means selected, any other value means 0.
                var port1SelectValue = Data[index + 1];
                index += 2;
                // The port 2 block begins at offset 22.
                Array.Copy(Data, index, port2Priority, 0, port2Priority.Length);
                var port2PriorityValue = BitConverter.ToInt16(port2Priority, 0);
                index += 2;

                Array.Copy(Data, index, uintParam2, 0, uintParam2.Length);
                var uintParam2Value = BitConverter.ToUInt32(uintParam2, 0);
                index += 4;

                Array.Copy(Data, index, port2Select, 0, port2Select.Length);
                // Port 2's select byte is Data[29], the last byte of the section.
                var port2SelectValue = Data[index + 1];
                index += 2;

                // Every field is parsed before the configuration is looked up; with no RSTP
                // configuration the model does not change.
                IConfiguration rstpConfiguration = deviceParametersModel.GetConfiguration("RSTP");
                if (rstpConfiguration != null)
                {
                    var parameterRstpState = rstpConfiguration.GetParameter("RSTPState");
                    if (parameterRstpState != null)
                    {
                        IAttribute valueAttribute = parameterRstpState.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            // Writes 1 or 0, as a short, taken from bit 0 of the flag word.
                            UpdateAttributeValue(valueAttribute, Convert.ToInt16(BitArrayEncodedDataRMCP[(int)SwapBits] ? 1 : 0));
                        }
                    }

                    var parameterBridgePriority = rstpConfiguration.GetParameter("BridgePriority");
                    if (parameterBridgePriority != null)
                    {
                        IAttribute valueAttribute = parameterBridgePriority.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            // Each value is written with the type it was read as: unsigned 16-bit
                            // for bridge priority, signed 16-bit for times and port priorities,
                            // and unsigned 32-bit for path costs.
                            UpdateAttributeValue(valueAttribute, bridgePriorityValue);
                        }
                    }

                    var parameterHelloTime = rstpConfiguration.GetParameter("HelloTime");
                    if (parameterHelloTime != null)
                    {
                        IAttribute valueAttribute = parameterHelloTime.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            UpdateAttributeValue(valueAttribute, helloTimevalue);
                        }
                    }

                    var parameterMaxAgeTime = rstpConfiguration.GetParameter("MaxAgeTime");
                    if (parameterMaxAgeTime != null)
                    {
                        IAttribute valueAttribute = parameterMaxAgeTime.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {

                            UpdateAttributeValue(valueAttribute, maxAgeTimevalue);
                        }
                    }

                    var parameterPort1Priority = rstpConfiguration.GetParameter("Port1Priority");
                    if (parameterPort1Priority != null)
                    {
                        IAttribute valueAttribute = parameterPort1Priority.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            UpdateAttributeValue(valueAttribute, port1PriorityValue);
                        }
                    }

                    var parameterPort1PathCost = rstpConfiguration.GetParameter("Port1PathCost");
                    if (parameterPort1PathCost != null)
                    {
                        IAttribute valueAttribute = parameterPort1PathCost.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            UpdateAttributeValue(valueAttribute, uintparam1Value);
                        }
                    }

                    var parameterPort1Select = rstpConfiguration.GetParameter("Port1Select");
                    // Stays 0 unless the second select byte was exactly 1: bytes 00 01 give 1,
                    // while 01 00 or 00 02 give 0.
                    short port1SelectResult = 0;
                    if (port1SelectValue == 1)
                    {
                        port1SelectResult = 1;
                    }
                    if (parameterPort1Select != null)
                    {
                        IAttribute valueAttribute = parameterPort1Select.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            // A missing Port1Select parameter or attribute leaves the model
                            // unchanged, even though the result was computed.
                            UpdateAttributeValue(valueAttribute, port1SelectResult);
                        }
                    }
                    var parameterPort2Priority = rstpConfiguration.GetParameter("Port2Priority");
                    if (parameterPort2Priority != null)
                    {
                        IAttribute valueAttribute = parameterPort2Priority.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            UpdateAttributeValue(valueAttribute, port2PriorityValue);
                        }
                    }

                    var parameterPort2PathCost = rstpConfiguration.GetParameter("Port2PathCost");
                    if (parameterPort2PathCost != null)
                    {
                        IAttribute valueAttribute = parameterPort2PathCost.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            UpdateAttributeValue(valueAttribute, uintParam2Value);
                        }
                    }

                    var parameterPort2Select = rstpConfiguration.GetParameter("Port2Select");
                    // The same rule applies to port 2, using the byte at offset 29.
                    short port2SelectResult = 0;
                    if (port2SelectValue == 1)
                    {
                        port2SelectResult = 1;
                    }
                    if (parameterPort2Select != null)
                    {
                        IAttribute valueAttribute = parameterPort2Select.GetAttribute("Value") as IAttribute;
                        if (valueAttribute != null)
                        {
                            UpdateAttributeValue(valueAttribute, port2SelectResult);
                        }
                    }


                    #endregion RSTP Parameters
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion METHODS
    }
}
