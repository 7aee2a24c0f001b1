/*
 * Gives the base DPAC module validator its own fixed list of panel IDs through the
 * BlackListedPanelIDs override. Everything else, including how that list is used, is inherited
 * from the base class.
 */
using System.Collections.Generic;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using CommonDtmServices.DPACServices;


namespace ValriZo.DPacServices
{
    public class DpacServiceValidator: DpacModuleValidaterService
    {

        /// <summary>
        /// Two panel IDs. The property returns this same list instance on every read, so any change
        /// made through it shows up in later reads.
        /// </summary>
        private List<string> blackListedPanelIDs = new List<string>()
        {
            "ProtocolsDriveProfilesAdvancedPanel",
            "SntpAdvancedPanel"
        };


        public DpacServiceValidator(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner) : base(serviceOwner)
        {

        }

        protected override List<string> BlackListedPanelIDs => this.blackListedPanelIDs;
    }
}
