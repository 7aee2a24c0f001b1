/*
 * Root object of the binary reference configuration: family firmware and reference lists, a
 * default family, and option boards per firmware.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace K2Dtm.Common.TopologyDataModel
{
    [Serializable]
    public class FamilyFirmwareReferenceInfoCollection
    {
        public List<FirmWareReferenceInfo> FirmwareReferenceInfoCollection { get; set; }
        public string DefaultSelectedFamily { get; set; }
        public List<ListOfOptionBoards> OptionBoardsInfo { get; set; }

        /// <summary>
        /// BinaryFormatter skips this constructor, so loaded lists come only from the file.
        /// </summary>
        public FamilyFirmwareReferenceInfoCollection()
        {
            FirmwareReferenceInfoCollection=new List<FirmWareReferenceInfo>();
            OptionBoardsInfo=new List<ListOfOptionBoards>();
        }
    }
}
