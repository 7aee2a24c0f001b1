/*
 * An Information whose constructor passes all four values to the base class, and whose
 * NotifyInformation raises the base change notification with a help context string.
 */
using ArchitectureLayer.Informations;


namespace CommonDomain.HelpManager.Architecture
{
    public class HelpInfo : Information
    {
        public HelpInfo(string informationId, string fullInformationId, 
            InformationVisibility informationVisibility, string informationValue) : 
            base(informationId, fullInformationId, informationVisibility, informationValue)
        { }

        public void NotifyInformation(string helpContext)
        {
            base.NotifyInformationChanged(helpContext);
        }
    }
}
