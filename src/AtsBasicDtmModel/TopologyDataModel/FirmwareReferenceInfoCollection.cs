/*
 * The serializable root object that the firmware reference file is read into. It holds a list of
 * FirmwareReferenceInfo groups, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace AtsBasicDtmModel.TopologyDataModel
{
    [Serializable]
    public class FirmwareReferenceInfoCollection
    {
        public FirmwareReferenceInfoCollection()
        {
            FirmwareReferenceInfoCollObj = new List<FirmwareReferenceInfo>();
        }

        public List<FirmwareReferenceInfo> FirmwareReferenceInfoCollObj { get; set; }
    }
}
