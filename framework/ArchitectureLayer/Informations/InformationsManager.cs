namespace ArchitectureLayer.Informations
{
    /// <summary>
    /// What the kernel knows of the DTM instance it runs in, as the frame told it.
    /// </summary>
    public class InformationsManager
    {
        /// <summary>The frame's id of this DTM instance (its system tag).</summary>
        public string DtmId { get; set; }

        public string GetDtmId()
        {
            return DtmId;
        }
    }
}
