namespace AtsBasicDtmServices.ImportExport
{
    using System.Collections.Generic;
    using ArchitectureLayer.Architecture;
    using AtsBasicChecksumManager;

    /// <summary>
    /// Export Service class
    /// </summary>
    public class ExportService : CommonDtmFunctions.ImportExport.ExportService
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportService"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public ExportService(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
        }

        #endregion

        #region override methods

        /// <summary>
        /// Gets the exe hash keys.
        /// </summary>
        /// <value>The possible exe hash keys.</value>
        protected override List<byte[]> PossibleExeHashKeys => AtsBasicChecksumManager.PossibleExeHashKeys;

        #endregion
    }
}
