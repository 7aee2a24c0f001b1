/*
 * Publishes a boolean output information with the id "partialTransferAllowed". It starts as false,
 * and each later change is passed on as the value's string form.
 */
using System;

using ArchitectureLayer.Architecture;
using ArchitectureLayer.Informations;

namespace RENLAVO.SysDev.Informations
{
    public class PartialTransferInfo : Information
    {
        private const           String INFORMATION_ID = "partialTransferAllowed";

        public                  PartialTransferInfo(IArchitectureElement informationOwner) : base(PartialTransferInfo.INFORMATION_ID, informationOwner, InformationVisibility.OUTPUT)
        {
            this.ChangeAuthorization(false);
        }

        public void             ChangeAuthorization(bool newValue)
        {
            // bool.ToString yields "True" or "False", capitalised, so readers of this information
            // compare against those exact strings.
            NotifyInformationChanged(newValue.ToString());
        }
    }
}
