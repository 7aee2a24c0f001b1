/*
 * Computes the byte offsets of a configuration image laid out as a 56-byte file header, then a
 * table of fixed 34-byte section headers, then the sections' data blocks packed back to back. Two
 * alternative layouts are held side by side: a Basic one with 18 header slots and an Advanced one
 * with 24. Both start their header table at offset 56, so their offsets overlap and describe the
 * same region in two different ways. Per-section data sizes are compile-time constants, while
 * every offset is an instance property computed once in the constructor by chaining each value off
 * the one before it. Section objects read these properties to find their header and data.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace EtherNet
{
	/// <summary>
	/// Offsets have protected setters, so only this constructor or a derived class can move a
	/// section. Readers get the values fixed at construction.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class EtherNetConfConstants
	{
		/// <summary>
		/// Every section header takes 0x22 = 34 bytes in both layouts, whatever that section's data
		/// size. Consecutive header offsets therefore always differ by exactly 34.
		/// </summary>
		public const ushort HeaderSize = 0x22;
		
		//ProtocolOption_Basic
		public const Int32 ProtocolOption_Basic_DataSize = 2;
		//SwitchControl_Basic
		public const Int32 SwitchControl_Basic_DataSize = 12;
		//SNMP_Basic
		public const Int32 SNMP_Basic_DataSize = 326;
		//MasterIP_Basic
		public const Int32 MasterIP_Basic_DataSize = 20;
		//StormProtection_Basic
		public const Int32 StormProtection_Basic_DataSize = 2;
		//DNS_Basic
		public const Int32 DNS_Basic_DataSize = 82;
		//SNTP_Basic
		public const Int32 SNTP_Basic_DataSize = 144;
		//InternetProtocol_Basic
		public const Int32 InternetProtocol_Basic_DataSize = 182;
		//DeviceControl_Basic
		public const Int32 DeviceControl_Basic_DataSize = 2;
		//DeviceName_Basic
		public const Int32 DeviceName_Basic_DataSize = 64;
		//IPAM_Basic
		public const Int32 IPAM_Basic_DataSize = 66;
		//TCPUDP_Basic
		public const Int32 TCPUDP_Basic_DataSize = 34;
		//FDR_Basic
		public const Int32 FDR_Basic_DataSize = 132;
		//HoldupTime_Basic
		public const Int32 HoldupTime_Basic_DataSize = 2;
		//IPWhiteList_Basic
		public const Int32 IPWhiteList_Basic_DataSize = 422;
		//IOScanParameter_Basic
		public const Int32 IoScanParam_Basic_DataSize = 130;
		//ACL_Basic
		public const Int32 ACL_Basic_DataSize = 130;

		//ProtocolOption_Advanced
		public const Int32 ProtocolOption_Advanced_DataSize = 2;
		//SwitchControl_Advanced
		public const Int32 SwitchControl_Advanced_DataSize = 14;
		//MasterIP_Advanced
		public const Int32 MasterIP_Advanced_DataSize = 20;
		//RSTP_Advanced
		public const Int32 RSTP_Advanced_DataSize = 30;
		//StormProtection_Advanced
		public const Int32 StormProtection_Advanced_DataSize = 2;
		//EIPQos_Advanced
		public const Int32 EIPQos_Advanced_DataSize = 24;
		//DNS_Advanced
		public const Int32 DNS_Advanced_DataSize = 82;
		//SNTP_Advanced
		public const Int32 SNTP_Advanced_DataSize = 144;
		//InternetProtocol_Advanced
		public const Int32 InternetProtocol_Advanced_DataSize = 182;
		//DeviceControl_Advanced
		public const Int32 DeviceControl_Advanced_DataSize = 2;
		//DeviceName_Advanced
		public const Int32 DeviceName_Advanced_DataSize = 64;
		//IPAM_Advanced
		public const Int32 IPAM_Advanced_DataSize = 66;
		//TCPUDP_Advanced
		public const Int32 TCPUDP_Advanced_DataSize = 34;
		//FDR_Advanced
		public const Int32 FDR_Advanced_DataSize = 132;
		//SNMP_Advanced
		public const Int32 SNMP_Advanced_DataSize = 326;
		//HoldupTime_Advanced
		public const Int32 HoldupTime_Advanced_DataSize = 2;
		//IPWhiteList_Advanced
		public const Int32 IPWhiteList_Advanced_DataSize = 422;
		//Assembly104105_Advanced
		public const Int32 Assembly104105_Advanced_DataSize = 96;
		//Assembly100101_Advanced
		public const Int32 Assembly100101_Advanced_DataSize = 130;
		//IOScanParameter_Advanced
		public const Int32 IoScanParam_Advanced_DataSize = 130;
		//LLDP_Advanced
		public const Int32 LLDP_Advanced_DataSize = 24;
		//ACL_Advanced
		public const Int32 ACL_Advanced_DataSize = 130;
		//Assembly106107_Advanced
		public const Int32 Assembly106107_Advanced_DataSize = 96;
		//Security_Advanced
		public const Int32 Security_Advanced_DataSize = 20;

		//ProtocolOption_Basic
		public ushort ProtocolOption_Basic_HeaderIndex  { get; protected set; }
        //SwitchControl_Basic
        public ushort SwitchControl_Basic_HeaderIndex  { get; protected set; }
        //MasterIP_Basic
        public ushort MasterIP_Basic_HeaderIndex  { get; protected set; }
        //StormProtection_Basic
        public ushort StormProtection_Basic_HeaderIndex  { get; protected set; }
        //DNS_Basic
        public ushort DNS_Basic_HeaderIndex  { get; protected set; }
        //SNTP_Basic
        public ushort SNTP_Basic_HeaderIndex  { get; protected set; }
        //InternetProtocol_Basic
        public ushort InternetProtocol_Basic_HeaderIndex  { get; protected set; }
        //DeviceControl_Basic
        public ushort DeviceControl_Basic_HeaderIndex  { get; protected set; }
        //DeviceName_Basic
        public ushort DeviceName_Basic_HeaderIndex  { get; protected set; }
        //IPAM_Basic
        public ushort IPAM_Basic_HeaderIndex  { get; protected set; }
        //TCPUDP_Basic
        public ushort TCPUDP_Basic_HeaderIndex  { get; protected set; }
        //FDR_Basic
        public ushort FDR_Basic_HeaderIndex  { get; protected set; }
        //SNMP_Basic
        public ushort SNMP_Basic_HeaderIndex  { get; protected set; }
        //HoldupTime_Basic
        public ushort HoldupTime_Basic_HeaderIndex  { get; protected set; }
        //IPWhiteList_Basic
		public ushort IPWhiteList_Basic_HeaderIndex  { get; protected set; }
        //IOScanParameter_Basic
        public ushort IoScanParam_Basic_HeaderIndex  { get; protected set; }
        //ACL_Basic
        public ushort ACL_Basic_HeaderIndex  { get; protected set; }
		//Security_Basic
		public ushort Security_Basic_HeaderIndex  { get; protected set; }

        //ProtocolOption_Basic
        public ushort ProtocolOption_Basic_DataIndex  { get; protected set; }
        //SwitchControl_Basic
		public ushort SwitchControl_Basic_DataIndex  { get; protected set; }
        //MasterIP_Basic
        public ushort MasterIP_Basic_DataIndex  { get; protected set; }
        //StormProtection_Basic
        public ushort StormProtection_Basic_DataIndex  { get; protected set; }
        //DNS_Basic
        public ushort DNS_Basic_DataIndex  { get; protected set; }
        //SNTP_Basic
        public ushort SNTP_Basic_DataIndex  { get; protected set; }
        //InternetProtocol_Basic
        public ushort InternetProtocol_Basic_DataIndex  { get; protected set; }
        //DeviceControl_Basic
        public ushort DeviceControl_Basic_DataIndex  { get; protected set; }
        //DeviceName_Basic
        public ushort DeviceName_Basic_DataIndex  { get; protected set; }
        //IPAM_Basic
        public ushort IPAM_Basic_DataIndex  { get; protected set; }
        //TCPUDP_Basic
        public ushort TCPUDP_Basic_DataIndex  { get; protected set; }
        //FDR_Basic
        public ushort FDR_Basic_DataIndex  { get; protected set; }
        //SNMP_Basic
        public ushort SNMP_Basic_DataIndex  { get; protected set; }
        //HoldupTime_Basic
        public ushort HoldupTime_Basic_DataIndex  { get; protected set; }
        //IPWhiteList_Basic
        public ushort IPWhiteList_Basic_DataIndex  { get; protected set; }
        //IOScanParameter_Basic
        public ushort IoScanParam_Basic_DataIndex  { get; protected set; }
        //ACL_Basic
        public ushort ACL_Basic_DataIndex  { get; protected set; }
		//Security_Basic
		public ushort Security_Basic_DataIndex  { get; protected set; }
		

		/// <summary>
		/// The file header sits at the very start of the image. Its header and data offsets are
		/// both 0, so it has no separate header slot.
		/// </summary>
		public ushort FileHader_HeaderIndex { get; protected set; }
		/// <summary>
		/// The file header is 56 bytes long. This value, not a header slot, is where the first
		/// section header of both layouts begins.
		/// </summary>
		public Int32 FileHeader_DataSize { get; protected set; }
		/// <summary>
		/// Same offset as FileHader_HeaderIndex: the file header's data starts at 0 and spans the
		/// 56 bytes of FileHeader_DataSize.
		/// </summary>
		public ushort FileHeader_DataIndex { get; protected set; }
		
        //ProtocolOption_Advanced
        public ushort ProtocolOption_Advanced_HeaderIndex  { get; protected set; }
        //SwitchControl_Advanced
        public ushort SwitchControl_Advanced_HeaderIndex  { get; protected set; }
        //MasterIP_Advanced
        public ushort MasterIP_Advanced_HeaderIndex  { get; protected set; }
        //RSTP_Advanced
        public ushort RSTP_Advanced_HeaderIndex  { get; protected set; }
        //StormProtection_Advanced
        public ushort StormProtection_Advanced_HeaderIndex  { get; protected set; }
        //EIPQoS_Advanced
        public ushort EIPQos_Advanced_HeaderIndex  { get; protected set; }
        //DNS_Advanced
        public ushort DNS_Advanced_HeaderIndex  { get; protected set; }
        //SNTP_Advanced
        public ushort SNTP_Advanced_HeaderIndex  { get; protected set; }
        //InternetProtocol_Advanced
        public ushort InternetProtocol_Advanced_HeaderIndex  { get; protected set; }
        //DeviceControl_Advanced
        public ushort DeviceControl_Advanced_HeaderIndex  { get; protected set; }
        //DeviceName_Advanced
        public ushort DeviceName_Advanced_HeaderIndex  { get; protected set; }
        //IPAM_Advanced
        public ushort IPAM_Advanced_HeaderIndex  { get; protected set; }
        //TCPUDP_Advanced
        public ushort TCPUDP_Advanced_HeaderIndex  { get; protected set; }
        //FDR_Advanced
        public ushort FDR_Advanced_HeaderIndex  { get; protected set; }
        //SNMP_Advanced
        public ushort SNMP_Advanced_HeaderIndex  { get; protected set; }
        //HoldupTime_Advanced
        public ushort HoldupTime_Advanced_HeaderIndex  { get; protected set; }
        //IPWhiteList_Advanced
        public ushort IPWhiteList_Advanced_HeaderIndex  { get; protected set; }
        //Assembly104105_Advanced
        public ushort Assembly104105_Advanced_HeaderIndex  { get; protected set; }
        //Assembly100101_Advanced
		public ushort Assembly100101_Advanced_HeaderIndex  { get; protected set; }
        //IOScanParameter_Advanced
        public ushort IoScanParam_Advanced_HeaderIndex  { get; protected set; }
        //LLDP_Advanced
        public ushort LLDP_Advanced_HeaderIndex  { get; protected set; }
        //ACL_Advanced
        public ushort ACL_Advanced_HeaderIndex  { get; protected set; }
        //Assembly106107_Advanced
        public ushort Assembly106107_Advanced_HeaderIndex  { get; protected set; }
		//Security_Advanced
		public ushort Security_Advanced_HeaderIndex  { get; protected set; }

        //ProtocolOption_Advanced
        public ushort ProtocolOption_Advanced_DataIndex  { get; protected set; }
        //SwitchControl_Advanced
		public ushort SwitchControl_Advanced_DataIndex  { get; protected set; }
        //MasterIP_Advanced
        public ushort MasterIP_Advanced_DataIndex  { get; protected set; }
        //RSTP_Advanced
        public ushort RSTP_Advanced_DataIndex  { get; protected set; }
        //StormProtection_Advanced
        public ushort StormProtection_Advanced_DataIndex  { get; protected set; }
        //EIPQoS_Advanced
        public ushort EIPQos_Advanced_DataIndex  { get; protected set; }
        //DNS_Advanced
        public ushort DNS_Advanced_DataIndex  { get; protected set; }
        //SNTP_Advanced
        public ushort SNTP_Advanced_DataIndex  { get; protected set; }
        //InternetProtocol_Advanced
        public ushort InternetProtocol_Advanced_DataIndex  { get; protected set; }
        //DeviceControl_Advanced
        public ushort DeviceControl_Advanced_DataIndex  { get; protected set; }
        //DeviceName_Advanced
        public ushort DeviceName_Advanced_DataIndex  { get; protected set; }
        //IPAM_Advanced
        public ushort IPAM_Advanced_DataIndex  { get; protected set; }
        //TCPUDP_Advanced
        public ushort TCPUDP_Advanced_DataIndex  { get; protected set; }
        //FDR_Advanced
        public ushort FDR_Advanced_DataIndex  { get; protected set; }
        //SNMP_Advanced
        public ushort SNMP_Advanced_DataIndex  { get; protected set; }
        //HoldupTime_Advanced
        public ushort HoldupTime_Advanced_DataIndex  { get; protected set; }
        //IPWhiteList_Advanced
        public ushort IPWhiteList_Advanced_DataIndex  { get; protected set; }
        //Assembly104105_Advanced
        public ushort Assembly104105_Advanced_DataIndex  { get; protected set; }
        //Assembly100101_Advanced
        public ushort Assembly100101_Advanced_DataIndex  { get; protected set; }
        //IOScanParameter_Advanced
        public ushort IoScanParam_Advanced_DataIndex  { get; protected set; }
        //LLDP_Advanced
        public ushort LLDP_Advanced_DataIndex  { get; protected set; }
        //ACL_Advanced
        public ushort ACL_Advanced_DataIndex  { get; protected set; }
        //Assembly106107_Advanced
        public ushort Assembly106107_Advanced_DataIndex  { get; protected set; }
		//Security_Advanced
		public ushort Security_Advanced_DataIndex  { get; protected set; }


		/// <summary>
		/// Each assignment reads the property set just before it, so the statements must run in
		/// this order; a moved line would read an offset that is still 0. To add a section, insert
		/// it into the chain and point the following line at the new property; for its data offset,
		/// also add a DataSize constant. Sections are placed by this chain, not by the order in
		/// which their constants are declared above.
		/// </summary>
		public EtherNetConfConstants()
		{
			FileHader_HeaderIndex = 0x00;
			// This size is the only thing that fixes where both header tables start; changing it
			// shifts every offset below by the same amount.
			FileHeader_DataSize = 56;
			FileHeader_DataIndex = 0x00;
			// Basic headers start right after the file header, at 56. The (ushort) casts narrow
			// int sums; every offset computed here stays below 3,100, far under 65,535, so none
			// wraps.
			ProtocolOption_Basic_HeaderIndex = (ushort)(FileHeader_DataSize);
			// 56 + 34 = 90; each following Basic header likewise adds 34 to its predecessor.
			SwitchControl_Basic_HeaderIndex = (ushort)(ProtocolOption_Basic_HeaderIndex + HeaderSize);
			MasterIP_Basic_HeaderIndex = (ushort)(SwitchControl_Basic_HeaderIndex + HeaderSize);
			StormProtection_Basic_HeaderIndex = (ushort)(MasterIP_Basic_HeaderIndex + HeaderSize);
			// DNS is the fifth Basic header: 56 + 4 × 34 = 192.
			DNS_Basic_HeaderIndex = (ushort)(StormProtection_Basic_HeaderIndex + HeaderSize);
			SNTP_Basic_HeaderIndex = (ushort)(DNS_Basic_HeaderIndex + HeaderSize);
			InternetProtocol_Basic_HeaderIndex = (ushort)(SNTP_Basic_HeaderIndex + HeaderSize);
			DeviceControl_Basic_HeaderIndex = (ushort)(InternetProtocol_Basic_HeaderIndex + HeaderSize);
			// DeviceName takes the ninth slot: 56 + 8 × 34 = 328.
			DeviceName_Basic_HeaderIndex = (ushort)(DeviceControl_Basic_HeaderIndex + HeaderSize);
			IPAM_Basic_HeaderIndex = (ushort)(DeviceName_Basic_HeaderIndex + HeaderSize);
			TCPUDP_Basic_HeaderIndex = (ushort)(IPAM_Basic_HeaderIndex + HeaderSize);
			FDR_Basic_HeaderIndex = (ushort)(TCPUDP_Basic_HeaderIndex + HeaderSize);
			// SNMP's header comes after FDR here (56 + 12 × 34 = 464), although its size constant
			// is declared third among the Basic ones.
			SNMP_Basic_HeaderIndex = (ushort)(FDR_Basic_HeaderIndex + HeaderSize);
			HoldupTime_Basic_HeaderIndex = (ushort)(SNMP_Basic_HeaderIndex + HeaderSize);
            IPWhiteList_Basic_HeaderIndex = (ushort)(HoldupTime_Basic_HeaderIndex + HeaderSize);
            // IoScanParam's header: 56 + 15 × 34 = 566.
            IoScanParam_Basic_HeaderIndex = (ushort)(IPWhiteList_Basic_HeaderIndex + HeaderSize);
            ACL_Basic_HeaderIndex = (ushort)(IoScanParam_Basic_HeaderIndex + HeaderSize);
			// Security closes the Basic header table as the 18th slot: 56 + 17 × 34 = 634.
			Security_Basic_HeaderIndex = (ushort)(ACL_Basic_HeaderIndex + HeaderSize);
				

			// Basic data begins immediately after the last Basic header: 634 + 34 = 668, equal to
			// 56 + 18 × 34. Adding a Basic header shifts this start, and with it every Basic data
			// offset, by 34.
			ProtocolOption_Basic_DataIndex = (ushort)(Security_Basic_HeaderIndex + HeaderSize);
			// From here on, each data offset is the previous one plus the previous section's data
			// size, not HeaderSize: 668 + 2 = 670.
			SwitchControl_Basic_DataIndex = (ushort)(ProtocolOption_Basic_DataIndex + ProtocolOption_Basic_DataSize);
			MasterIP_Basic_DataIndex = (ushort)(SwitchControl_Basic_DataIndex + SwitchControl_Basic_DataSize);
			// MasterIP's 20 bytes run from 682 and end at 702.
			StormProtection_Basic_DataIndex = (ushort)(MasterIP_Basic_DataIndex + MasterIP_Basic_DataSize);
			DNS_Basic_DataIndex = (ushort)(StormProtection_Basic_DataIndex + StormProtection_Basic_DataSize);
			// 704 + 82 (DNS) = 786.
			SNTP_Basic_DataIndex = (ushort)(DNS_Basic_DataIndex + DNS_Basic_DataSize);
			InternetProtocol_Basic_DataIndex = (ushort)(SNTP_Basic_DataIndex + SNTP_Basic_DataSize);
			// 930 + 182 (InternetProtocol) = 1112.
			DeviceControl_Basic_DataIndex = (ushort)(InternetProtocol_Basic_DataIndex + InternetProtocol_Basic_DataSize);
			DeviceName_Basic_DataIndex = (ushort)(DeviceControl_Basic_DataIndex + DeviceControl_Basic_DataSize);
			// 1114 + 64 (DeviceName) = 1178.
			IPAM_Basic_DataIndex = (ushort)(DeviceName_Basic_DataIndex + DeviceName_Basic_DataSize);
			TCPUDP_Basic_DataIndex = (ushort)(IPAM_Basic_DataIndex + IPAM_Basic_DataSize);
			// TCPUDP data starts at 1244; adding its 34 bytes gives 1278.
			FDR_Basic_DataIndex = (ushort)(TCPUDP_Basic_DataIndex + TCPUDP_Basic_DataSize);
			// 1278 + 132 (FDR) = 1410.
			SNMP_Basic_DataIndex = (ushort)(FDR_Basic_DataIndex + FDR_Basic_DataSize);
			// 1410 + 326 (SNMP) = 1736; only IPWhiteList's block is larger in the Basic layout.
			HoldupTime_Basic_DataIndex = (ushort)(SNMP_Basic_DataIndex + SNMP_Basic_DataSize);
            IPWhiteList_Basic_DataIndex = (ushort)(HoldupTime_Basic_DataIndex + HoldupTime_Basic_DataSize);
            // 1738 + 422 (IPWhiteList) = 2160.
            IoScanParam_Basic_DataIndex = (ushort)(IPWhiteList_Basic_DataIndex + IPWhiteList_Basic_DataSize);
            ACL_Basic_DataIndex = (ushort)(IoScanParam_Basic_DataIndex + IoScanParam_Basic_DataSize);
			// 2290 + 130 (ACL) = 2420, the last Basic offset the constructor computes.
			Security_Basic_DataIndex = (ushort)(ACL_Basic_DataIndex + ACL_Basic_DataSize);

				
			// Advanced headers restart at 56 rather than following the Basic ones. An offset can
			// therefore name different sections in the two layouts: 158 is StormProtection's Basic
			// header but RSTP's Advanced header.
			ProtocolOption_Advanced_HeaderIndex = (ushort)(FileHeader_DataSize);
			SwitchControl_Advanced_HeaderIndex = (ushort)(ProtocolOption_Advanced_HeaderIndex + HeaderSize);
			MasterIP_Advanced_HeaderIndex = (ushort)(SwitchControl_Advanced_HeaderIndex + HeaderSize);
			// RSTP is inserted after MasterIP (124 + 34 = 158). Every later Advanced header
			// therefore sits 34 bytes past its Basic counterpart, and 68 bytes past it from DNS
			// on, once EIPQos adds another slot.
			RSTP_Advanced_HeaderIndex = (ushort)(MasterIP_Advanced_HeaderIndex + HeaderSize);
			StormProtection_Advanced_HeaderIndex = (ushort)(RSTP_Advanced_HeaderIndex + HeaderSize);
			// EIPQos: 56 + 5 × 34 = 226.
			EIPQos_Advanced_HeaderIndex = (ushort)(StormProtection_Advanced_HeaderIndex + HeaderSize);
			DNS_Advanced_HeaderIndex = (ushort)(EIPQos_Advanced_HeaderIndex + HeaderSize);
			SNTP_Advanced_HeaderIndex = (ushort)(DNS_Advanced_HeaderIndex + HeaderSize);
			InternetProtocol_Advanced_HeaderIndex = (ushort)(SNTP_Advanced_HeaderIndex + HeaderSize);
			DeviceControl_Advanced_HeaderIndex = (ushort)(InternetProtocol_Advanced_HeaderIndex + HeaderSize);
			DeviceName_Advanced_HeaderIndex = (ushort)(DeviceControl_Advanced_HeaderIndex + HeaderSize);
			IPAM_Advanced_HeaderIndex = (ushort)(DeviceName_Advanced_HeaderIndex + HeaderSize);
			// LLDP takes the 13th Advanced header slot, between IPAM and TCPUDP: 56 + 12 × 34 =
			// 464.
			LLDP_Advanced_HeaderIndex = (ushort)(IPAM_Advanced_HeaderIndex + HeaderSize);
			TCPUDP_Advanced_HeaderIndex = (ushort)(LLDP_Advanced_HeaderIndex + HeaderSize);
			FDR_Advanced_HeaderIndex = (ushort)(TCPUDP_Advanced_HeaderIndex + HeaderSize);
			SNMP_Advanced_HeaderIndex = (ushort)(FDR_Advanced_HeaderIndex + HeaderSize);
			HoldupTime_Advanced_HeaderIndex = (ushort)(SNMP_Advanced_HeaderIndex + HeaderSize);
            IPWhiteList_Advanced_HeaderIndex = (ushort)(HoldupTime_Advanced_HeaderIndex + HeaderSize);
            // Assembly104105 follows IPWhiteList: 56 + 18 × 34 = 668.
            Assembly104105_Advanced_HeaderIndex = (ushort)(IPWhiteList_Advanced_HeaderIndex + HeaderSize);
            Assembly100101_Advanced_HeaderIndex = (ushort)(Assembly104105_Advanced_HeaderIndex + HeaderSize);
            IoScanParam_Advanced_HeaderIndex = (ushort)(Assembly100101_Advanced_HeaderIndex + HeaderSize);
            ACL_Advanced_HeaderIndex = (ushort)(IoScanParam_Advanced_HeaderIndex + HeaderSize);
            Assembly106107_Advanced_HeaderIndex = (ushort)(ACL_Advanced_HeaderIndex + HeaderSize);
			// Security is the 24th and last Advanced header: 56 + 23 × 34 = 838.
			Security_Advanced_HeaderIndex = (ushort)(Assembly106107_Advanced_HeaderIndex + HeaderSize);


			// Advanced data starts after the last Advanced header: 838 + 34 = 872. That is 204
			// bytes past the Basic data start of 668, because of the six extra header slots (6 ×
			// 34).
			ProtocolOption_Advanced_DataIndex = (ushort)(Security_Advanced_HeaderIndex + HeaderSize);
			// 872 + 2 = 874. SwitchControl's Advanced block is 14 bytes against 12 in Basic, which
			// pushes everything after it 2 bytes further.
			SwitchControl_Advanced_DataIndex = (ushort)(ProtocolOption_Advanced_DataIndex + ProtocolOption_Advanced_DataSize);
			MasterIP_Advanced_DataIndex = (ushort)(SwitchControl_Advanced_DataIndex + SwitchControl_Advanced_DataSize);
			// 888 + 20 (MasterIP) = 908.
			RSTP_Advanced_DataIndex = (ushort)(MasterIP_Advanced_DataIndex + MasterIP_Advanced_DataSize);
			StormProtection_Advanced_DataIndex = (ushort)(RSTP_Advanced_DataIndex + RSTP_Advanced_DataSize);
			EIPQos_Advanced_DataIndex = (ushort)(StormProtection_Advanced_DataIndex + StormProtection_Advanced_DataSize);
			// 940 + 24 (EIPQos) = 964.
			DNS_Advanced_DataIndex = (ushort)(EIPQos_Advanced_DataIndex + EIPQos_Advanced_DataSize);
			SNTP_Advanced_DataIndex = (ushort)(DNS_Advanced_DataIndex + DNS_Advanced_DataSize);
			// 1046 + 144 (SNTP) = 1190.
			InternetProtocol_Advanced_DataIndex = (ushort)(SNTP_Advanced_DataIndex + SNTP_Advanced_DataSize);
			DeviceControl_Advanced_DataIndex = (ushort)(InternetProtocol_Advanced_DataIndex + InternetProtocol_Advanced_DataSize);
			DeviceName_Advanced_DataIndex = (ushort)(DeviceControl_Advanced_DataIndex + DeviceControl_Advanced_DataSize);
			IPAM_Advanced_DataIndex = (ushort)(DeviceName_Advanced_DataIndex + DeviceName_Advanced_DataSize);
			// 1438 + 66 (IPAM) = 1504. LLDP's data, like its header, sits between IPAM and TCPUDP.
			LLDP_Advanced_DataIndex = (ushort)(IPAM_Advanced_DataIndex + IPAM_Advanced_DataSize);
			TCPUDP_Advanced_DataIndex = (ushort)(LLDP_Advanced_DataIndex + LLDP_Advanced_DataSize);
			FDR_Advanced_DataIndex = (ushort)(TCPUDP_Advanced_DataIndex + TCPUDP_Advanced_DataSize);
			// 1562 + 132 (FDR) = 1694.
			SNMP_Advanced_DataIndex = (ushort)(FDR_Advanced_DataIndex + FDR_Advanced_DataSize);
			HoldupTime_Advanced_DataIndex = (ushort)(SNMP_Advanced_DataIndex + SNMP_Advanced_DataSize);
            // 2020 + 2 (HoldupTime) = 2022.
            IPWhiteList_Advanced_DataIndex = (ushort)(HoldupTime_Advanced_DataIndex + HoldupTime_Advanced_DataSize);
            // 2022 + 422 (IPWhiteList) = 2444.
            Assembly104105_Advanced_DataIndex = (ushort)(IPWhiteList_Advanced_DataIndex + IPWhiteList_Advanced_DataSize);
            // 2444 + 96 = 2540.
            Assembly100101_Advanced_DataIndex = (ushort)(Assembly104105_Advanced_DataIndex + Assembly104105_Advanced_DataSize);
            // IoScanParam data begins 130 bytes after 2540, at 2670.
            IoScanParam_Advanced_DataIndex = (ushort)(Assembly100101_Advanced_DataIndex + IoScanParam_Advanced_DataSize);
            // 2670 + 130 = 2800.
            ACL_Advanced_DataIndex = (ushort)(IoScanParam_Advanced_DataIndex + ACL_Advanced_DataSize);
            // 2800 + 130 (ACL) = 2930.
            Assembly106107_Advanced_DataIndex = (ushort)(ACL_Advanced_DataIndex + ACL_Advanced_DataSize);
			// 2930 + 96 = 3026, the highest offset in either layout.
			Security_Advanced_DataIndex = (ushort)(Assembly106107_Advanced_DataIndex + Assembly106107_Advanced_DataSize);
		}

	}
}
