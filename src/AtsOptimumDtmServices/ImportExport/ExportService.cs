/*
 * Supplies the product-specific values the shared export service uses: the identifiers of the
 * basic-board and Ethernet option board file paths, and the accepted executable hash keys taken
 * from the checksum manager.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using AtsOptimumDtmChecksumManager;

namespace AtsOptimumDtmServices.ImportExport
{
    public class ExportService : CommonDtmFunctions.ImportExport.ExportService
    {
        public ExportService(IArchitectureElement serviceOwner) : base(serviceOwner) { }

        protected override string EmbeddedFilePath => "BASIC_BOARD_File_Path";

        protected override string EthernetOptionFilePath => "ADV_BOARD_File_Path_Ce_Export";

        protected override List<byte[]> PossibleExeHashKeys => AtsOptimumDtmChecksumManager.AtsOptimumDtmChecksumManager.PossibleExeHashKeys;
    }
}
