/*
 * Moves the RSTP settings of the "RSTP" configuration in and out of a 30-byte section. EncodeData
 * first loads the section's current bytes from the outgoing buffer at DataIndex and collects each
 * Value attribute. It then overwrites only the fields it has values for, so missing parameters and
 * the reserved bytes keep what the buffer held. DecodeData runs the base decoder, reads every
 * field at fixed offsets and writes each one back to a parameter through UpdateAttributeValue. The
 * state flag is bit 0 of the first byte, handled through a BitArray so that encoding leaves the
 * other fifteen bits as they were.
 */
using System;
using System.Collections;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvancedEtherNet
{
    /// <summary>
    /// Section layout as EncodeData writes it when each value has its usual width: state bits at
    /// 0-1, bridge priority at 2-3, hello time at 4-5, max age at 6-7, reserved at 8-13, port 1
    /// priority at 14-15, port 1 path cost at 16-19, port 1 select at 20-21, port 2 priority at
    /// 22-23, port 2 path cost at 24-27, and port 2 select at 28-29.
    /// </summary>
    public class RSTP:EtherNetSection
    {
        public RSTP(IModel deviceParametersModel,EtherNetConfConstants etherNetConfConstants)
            :base(deviceParametersModel,etherNetConfConstants)
        {
        }

        /// <summary>
        /// Created once and reused; EncodeData refills all 30 bytes from the outgoing buffer on
        /// each call before changing any of them.
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                if(_data==null)
                {
                    _data=new byte[30];
                }
                return (_data);
            }
        }

        protected override ushort HeaderIndex
        {
            get
            {
                return (EtherNetConfConstants.RSTP_Advanced_HeaderIndex);
            }
        }

        /// <summary>
        /// EncodeData copies Data.Length bytes starting at this position of the outgoing buffer, so
        /// this is where the section begins in that buffer.
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return (EtherNetConfConstants.RSTP_Advanced_DataIndex);
            }
        }

        public override void EncodeData(ref byte[] datatoEncode)
        {
            // The value arrays stay null when their parameter or attribute is missing, and the
            // writing code below uses that null to decide whether to skip a field; the two select
            // fields start as two zero bytes.
            Boolean rstpState=false;
            byte[] bridgePriority=null;
            byte[] helloTime=null;
            byte[] maxAgeTime=null;
            byte[] _reserved1=new byte[2];
            byte[] _reserved2=new byte[2];
            byte[] _reserved3=new byte[2];
            byte[] port1priority=null;
            byte[] port1PathCost=null;
            byte[] port1Select=new byte[2];
            byte[] port2priority=null;
            byte[] port2PathCost=null;
            byte[] port2Select=new byte[2];


            // Loads the existing section first, so fields that get no new value, the reserved
            // bytes and the other fifteen state bits are written back unchanged.
            Array.Copy(datatoEncode, DataIndex, Data, 0, Data.Length);
            IConfiguration rstpConfiguration=deviceParametersModel.GetConfiguration("RSTP");
            if (rstpConfiguration != null)
            {
                var rstpStateParameter=rstpConfiguration.GetParameter("RSTPState");
                if(rstpStateParameter != null)
                {
                    var rstpStateAttribute=rstpStateParameter.GetAttribute("Value");
                    if (rstpStateAttribute != null)
                    {
                        // Only a value whose text is exactly "1" turns the state on; anything
                        // else, such as "true" or "01", leaves it off.
                        rstpState=rstpStateAttribute.AsObject().ToString().Equals("1");
                    }
                }

                var bridgePriorityParameter=rstpConfiguration.GetParameter("BridgePriority");
                if(bridgePriorityParameter != null)
                {
                    var bridgePriorityAttribute=bridgePriorityParameter.GetAttribute("Value");
                    if (bridgePriorityAttribute != null)
                    {
                        bridgePriority=bridgePriorityAttribute.AsBytes();
                    }
                }

                var helloTimeParameter=rstpConfiguration.GetParameter("HelloTime");
                if(helloTimeParameter != null)
                {
                    var helloTimeAttribute=helloTimeParameter.GetAttribute("Value");
                    if (helloTimeAttribute != null)
                    {
                        helloTime=helloTimeAttribute.AsBytes();
                    }
                }

                var maxAgeTimeParameter=rstpConfiguration.GetParameter("MaxAgeTime");
                if(maxAgeTimeParameter != null)
                {
                    var maxAgeTimeAttribute=maxAgeTimeParameter.GetAttribute("Value");
                    if (maxAgeTimeAttribute != null)
                    {
                        maxAgeTime=maxAgeTimeAttribute.AsBytes();
                    }
                }

                var port1PriorityParameter=rstpConfiguration.GetParameter("Port1Priority");
                if(port1PriorityParameter != null)
                {
                    var port1PriorityAttribute=port1PriorityParameter.GetAttribute("Value");
                    if (port1PriorityAttribute != null)
                    {
                        port1priority=port1PriorityAttribute.AsBytes();
                    }
                }

                var port1PathCostParameter=rstpConfiguration.GetParameter("Port1PathCost");
                if(port1PathCostParameter != null)
                {
                    var port1PathCostAttribute=port1PathCostParameter.GetAttribute("Value");
                    if (port1PathCostAttribute != null)
                    {
                        port1PathCost=port1PathCostAttribute.AsBytes();
                    }
                }

                var port1SelectParameter=rstpConfiguration.GetParameter("Port1Select");
                if(port1SelectParameter != null)
                {
                    var port1SelectAttribute=port1SelectParameter.GetAttribute("Value");
                    if (port1SelectAttribute != null)
                    {
                        // Select becomes a two-byte pattern: a first value byte of 1 gives {0,1},
                        // and any other value gives {1,0}, so exactly one of the two bytes is set.
                        if(port1SelectAttribute.AsBytes()[0]==1)
                        {
                            port1Select[1]=(byte)1;
                        }
                        else
                        {
                            port1Select[0]=(byte)1;
                        }
                    }
                }

                var port2PriorityParameter=rstpConfiguration.GetParameter("Port2Priority");
                if(port2PriorityParameter != null)
                {
                    var port2PriorityAttribute=port2PriorityParameter.GetAttribute("Value");
                    if (port2PriorityAttribute != null)
                    {
                        port2priority=port2PriorityAttribute.AsBytes();
                    }
                }

                var port2PathCostParameter=rstpConfiguration.GetParameter("Port2PathCost");
                if(port2PathCostParameter != null)
                {
                    var port2PathCostAttribute=port2PathCostParameter.GetAttribute("Value");
                    if (port2PathCostAttribute != null)
                    {
                        port2PathCost=port2PathCostAttribute.AsBytes();
                    }
                }

                var port2SelectAttribute=rstpConfiguration.GetParameter("Port2Select")?.GetAttribute("Value");
                if(port2SelectAttribute != null)
                {
                    // Same encoding as Port1Select; it ends up in bytes 28-29.
                    if(port2SelectAttribute.AsBytes()[0]==1)
                    {
                        port2Select[1]=(byte)1;
                    }
                    else
                    {
                        port2Select[0]=(byte)1;
                    }
                }

                // A BitArray built from bytes maps index 0 to the least significant bit of byte 0,
                // so only that bit changes; for example, a stored first byte of 0x06 becomes 0x07
                // when the state is on and stays 0x06 when it is off.
                int offSet = 0;
                UInt16 rStpStarValue = 0;
                byte[] tempData = new byte[2];
                Array.Copy(Data, offSet, tempData, 0, tempData.Length);
                BitArray bitArray = new BitArray(tempData);
                bitArray[rStpStarValue] = rstpState;
                bitArray.CopyTo(tempData,0);
                Array.Copy(tempData, 0, Data, offSet, tempData.Length);
                offSet += tempData.Length;
                // Each value takes as many bytes as AsBytes returns, and the offset advances by
                // that length. If a value is missing, its field width is skipped, so its bytes
                // keep the values copied from the buffer above.
                if (bridgePriority!=null)
                {
                    Array.Copy(bridgePriority, 0, Data, offSet, bridgePriority.Length);
                    offSet += bridgePriority.Length;
                }
                else
                {
                    offSet += 2;
                }

                if (helloTime!=null)
                {
                    Array.Copy(helloTime, 0, Data, offSet, helloTime.Length);
                    offSet += helloTime.Length;
                }
                else
                {
                    offSet += 2;
                }

                if (maxAgeTime!=null)
                {
                    Array.Copy(maxAgeTime, 0, Data, offSet, maxAgeTime.Length);
                    offSet += maxAgeTime.Length;
                }
                else
                {
                    offSet += 2;
                }

                // The six reserved bytes are only stepped over, never written, so they keep the
                // values loaded from the buffer.
                offSet += _reserved1.Length;
                offSet += _reserved2.Length;
                offSet += _reserved3.Length;

                if (port1priority!=null)
                {
                    Array.Copy(port1priority, 0, Data, offSet, port1priority.Length);
                    offSet += port1priority.Length;
                }
                else
                {
                    offSet += 2;
                }

                if (port1PathCost!=null)
                {
                    Array.Copy(port1PathCost, 0, Data, offSet, port1PathCost.Length);
                    offSet += port1PathCost.Length;
                }
                else
                {
                    offSet += 4;
                }

                // The select pattern is always written, even when Port1Select is missing; in that
                // case both bytes become zero.
                Array.Copy(port1Select, 0, Data, offSet, port1Select.Length);
                offSet += port1Select.Length;

                if (port2priority!=null)
                {
                    Array.Copy(port2priority, 0, Data, offSet, port2priority.Length);
                    offSet += port2priority.Length;
                }
                else
                {
                    offSet += 2;
                }

                if (port2PathCost!=null)
                {
                    Array.Copy(port2PathCost, 0, Data, offSet, port2PathCost.Length);
                    offSet += port2PathCost.Length;
                }
                else
                {
                    offSet += 4;
                }

                // Same for Port2Select, the last field, which ends at byte 30 when all earlier
                // values had their usual widths.
                Array.Copy(port2Select, 0, Data, offSet, port2Select.Length);

                // Called only inside the configuration check, so with no RSTP configuration the
                // method just loads Data and returns without calling the base encoder.
                base.EncodeData(ref datatoEncode);
            }
        }

        public override void DecodeData(ref byte[] uploadedData, String currentUsecase)
        {
            // Data is read only after the base decoder has run.
            base.DecodeData(ref uploadedData, currentUsecase);

            // Offsets advance through the same slots EncodeData writes and end at 30, but the
            // local variable names follow a different order from the slots they read.
            int offSet=0;
            UInt16 rStpStarValue=0;
            var byteValue=new byte[2];
            var bridgePriority=new byte[2];
            var helloTime=new byte[2];
            var maxAgeTime=new byte[2];
            var reserved=new byte[4];
            var port1Priority=new byte[2];
            var port1PathCost=new byte[4];
            var port2Priority=new byte[2];

            // Bits come from bytes 0 and 1, and only bit 0, the state, is used below.
            BitArray bitArray=new BitArray(new[] {Data[0],Data[offSet+1]});
            offSet+=2;
            // Bytes 2-3, read as an unsigned 16-bit value in the platform's byte order.
            Array.Copy(Data, offSet, byteValue, 0, byteValue.Length);
            UInt16 byteValueUInt16=BitConverter.ToUInt16(byteValue, 0);
            offSet += 2;
            // Bytes 4-5.
            Array.Copy(Data, offSet, bridgePriority, 0, bridgePriority.Length);
            Int16 bridgePriorityInt16=BitConverter.ToInt16(bridgePriority, 0);
            offSet += 2;
            Array.Copy(Data, offSet, helloTime, 0, helloTime.Length);
            Int16 helloTimeInt16=BitConverter.ToInt16(helloTime, 0);
            offSet += 2;
            // Skips the six reserved bytes 8-13 that EncodeData leaves untouched.
            offSet += 6;
            // Bytes 14-15.
            Array.Copy(Data, offSet, maxAgeTime, 0, maxAgeTime.Length);
            Int16 maxAgeTimeInt16=BitConverter.ToInt16(maxAgeTime, 0);
            offSet += 2;
            // Bytes 16-19, read as an unsigned 32-bit value.
            Array.Copy(Data, offSet, reserved, 0, reserved.Length);
            UInt32 reservedUInt32=BitConverter.ToUInt32(reserved, 0);
            offSet += 4;
            Array.Copy(Data, offSet, byteValue, 0, byteValue.Length);
            // Only the second byte of the 20-21 pattern is kept, and it is 1 exactly when
            // EncodeData wrote {0,1}.
            byte byteValue2=Data[offSet+1];
            offSet += 2;
            // Bytes 22-23.
            Array.Copy(Data, offSet, port1Priority, 0, port1Priority.Length);
            Int16 port1PriorityInt16=BitConverter.ToInt16(port1Priority, 0);
            offSet += 2;
            // Bytes 24-27.
            Array.Copy(Data, offSet, port1PathCost, 0, port1PathCost.Length);
            UInt32 port1PathCostUInt32=BitConverter.ToUInt32(port1PathCost, 0);
            offSet += 4;
            Array.Copy(Data, offSet, port2Priority, 0, port2Priority.Length);
            // Only byte 29, the second byte of the last select pattern, is kept, just as for port
            // 1.
            byte byteValue3=Data[offSet+1];
            offSet += 2;

            IConfiguration rstpConfiguration=deviceParametersModel.GetConfiguration("RSTP");
            if (rstpConfiguration != null)
            {
                var protocolParameter=rstpConfiguration.GetParameter("RSTPState");
                if(protocolParameter != null)
                {
                    var enabledAttribute=protocolParameter.GetAttribute("Value");
                    if (enabledAttribute != null)
                    {
                        // Bit 0 set gives 1 and clear gives 0, as an Int16.
                        var enableValue=bitArray[rStpStarValue]?(Int16)1:(Int16)0;
                        UpdateAttributeValue(enabledAttribute, enableValue);
                    }
                }

                var bridgePriorityParameter=rstpConfiguration.GetParameter("BridgePriority");
                if(bridgePriorityParameter != null)
                {
                    var autoreloadParameterAttribute=bridgePriorityParameter.GetAttribute("Value");
                    if (autoreloadParameterAttribute != null)
                    {
                        // BridgePriority receives bytes 2-3, the slot EncodeData fills from
                        // BridgePriority.
                        UpdateAttributeValue(autoreloadParameterAttribute,byteValueUInt16);
                    }
                }

                var helloTimeParameter=rstpConfiguration.GetParameter("HelloTime");
                if(helloTimeParameter != null)
                {
                    var agingParameterAttribute=helloTimeParameter.GetAttribute("Value");
                    if (agingParameterAttribute != null)
                    {
                        // bridgePriorityInt16 holds bytes 4-5, the slot EncodeData fills from
                        // HelloTime, so each local name here is one field behind the parameter it
                        // feeds.
                        UpdateAttributeValue(agingParameterAttribute, bridgePriorityInt16);
                    }
                }

                var maxAgeTimeParameter=rstpConfiguration.GetParameter("MaxAgeTime");
                if(maxAgeTimeParameter != null)
                {
                    var minimumAgeParameterAttribute=maxAgeTimeParameter.GetAttribute("Value");
                    if (minimumAgeParameterAttribute != null)
                    {
                        // helloTimeInt16 holds bytes 6-7, the MaxAgeTime slot.
                        UpdateAttributeValue(minimumAgeParameterAttribute, helloTimeInt16);
                    }
                }

                var port1PriorityParameter=rstpConfiguration.GetParameter("Port1Priority");
                if(port1PriorityParameter != null)
                {
                    var spanningTreeParameterAttribute=port1PriorityParameter.GetAttribute("Value");
                    if (spanningTreeParameterAttribute != null)
                    {
                        // maxAgeTimeInt16 holds bytes 14-15, the Port1Priority slot just after the
                        // reserved gap.
                        UpdateAttributeValue(spanningTreeParameterAttribute, maxAgeTimeInt16);
                    }
                }

                var port1PathCostParameter=rstpConfiguration.GetParameter("Port1PathCost");
                if(port1PathCostParameter != null)
                {
                    var reservedParameterAttribute=port1PathCostParameter.GetAttribute("Value");
                    if (reservedParameterAttribute != null)
                    {
                        // reservedUInt32 holds bytes 16-19, the Port1PathCost slot.
                        UpdateAttributeValue(reservedParameterAttribute, reservedUInt32);
                    }
                }

                var port1SelectParameter=rstpConfiguration.GetParameter("Port1Select");
                if(port1SelectParameter != null)
                {
                    var spanningTreeParameterAttribute=port1SelectParameter.GetAttribute("Value");
                    Int16 boolValue=0;
                    // A second byte of 1 gives 1 and any other byte gives 0, so a {1,0} or {0,0}
                    // select reads back as 0.
                    if(byteValue2.Equals(1))
                    {
                        boolValue=1;

                    }
                    if (spanningTreeParameterAttribute != null)
                    {
                        UpdateAttributeValue(spanningTreeParameterAttribute, boolValue);
                    }
                }

                var port2PriorityParameterAttribute=rstpConfiguration.GetParameter("Port2Priority")?.GetAttribute("Value");
                if(port2PriorityParameterAttribute != null)
                {
                    // port1PriorityInt16 holds bytes 22-23, the Port2Priority slot.
                    UpdateAttributeValue(port2PriorityParameterAttribute, port1PriorityInt16);
                }

                var port2PathCostParameterAttribute=rstpConfiguration.GetParameter("Port2PathCost")?.GetAttribute("Value");
                if(port2PathCostParameterAttribute != null)
                {
                    // port1PathCostUInt32 holds bytes 24-27, the Port2PathCost slot.
                    UpdateAttributeValue(port2PathCostParameterAttribute, port1PathCostUInt32);
                }

                var port2SelectParameter=rstpConfiguration.GetParameter("Port2Select");
                {
                    if(port2SelectParameter != null)
                    {
                        var selectParameterAttribute=port2SelectParameter.GetAttribute("Value");
                        Int16 boolValue=0;
                        // Same rule as Port1Select, applied to byte 29.
                        if(byteValue3.Equals(1))
                        {
                            boolValue=1;
                        }
                        if (selectParameterAttribute != null)
                        {
                            UpdateAttributeValue(selectParameterAttribute, boolValue);
                        }
                    }
                }
                               
            }
        }
    }
}
