/*
 * Serializable root of the reference configuration, wrapping the FirmwareReferenceInfo list that
 * ReadFirmwareReferenceConfiguration deserializes and searches.
 */
using System;
using System.Collections.Generic;

namespace ATS48PlusDtmModel.TopologyDataModel {
    [Serializable]
    public class FirmwareReferenceInfoCollection {
        public FirmwareReferenceInfoCollection() {
            FirmwareReferenceInfoCollObj = new List<FirmwareReferenceInfo>();
        }

        public List<FirmwareReferenceInfo> FirmwareReferenceInfoCollObj {
            get;
            set;
        }
    }
}
