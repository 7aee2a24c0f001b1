/*
 * Serializable container that groups FamilyFirmWareReferenceInfo entries with the name of a
 * default-selected family. The constructor starts the list empty rather than null.
 * DefaultSelectedFamily stays null until it is set.
 */
using System;
using System.Collections.Generic;

namespace FortisDtmKernelPanels.TopologyPanel
{
      [System.SerializableAttribute()]
    public class FamilyFirmwareReferenceInfoCollection
    {
          public FamilyFirmwareReferenceInfoCollection()
        {
            FamilyFirmWareReferenceInfoCollObj = new List<FamilyFirmWareReferenceInfo>();
        }
          public List<FamilyFirmWareReferenceInfo> FamilyFirmWareReferenceInfoCollObj
          {
              get;
              set;
          }

          public string DefaultSelectedFamily
          {
              get;
              set;
          }
    }
}
