using ArchitectureLayer.Architecture;
using Ats48PlusChecksumManager;
using System.Collections.Generic;

namespace Ats48PlusDtmServices.ImportExport
{
    ///<summary>
    /// This class provides in Read offline mode all properties values
    /// of device by decoding byte value.
    ///</summary>
    public class ExportService : CommonDtmFunctions.ImportExport.ExportService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Owner of the service.</param>
        public ExportService(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
        }

        /// <summary>
        /// Gets the ethernet option parameter path.
        /// </summary>
        protected override string EthernetOptionFilePath => "ADV_BOARD_File_Path";

        /// <summary>
        /// Gets the possible executable hash keys.
        /// </summary>
        protected override List<byte[]> PossibleExeHashKeys => Ats48PlusChecksumManager.Ats48PlusChecksumManager.PossibleExeHashKeys;
    }
}
