/*
 * Parameter export presenter for this drive: it reports no option, embedded or Ethernet support,
 * and gives a fixed element path for the node that lists modified parameters.
 */
using CommonDtmPresenter.Services.ParameterExport;

namespace AtsBasicDtm.ServiceModule.Services
{
    public class DriveScriptGeneratorPresenter : ParameterExportControlPresenter
    {       
        #region ParameterExportControlPresenter
        public override bool IsOptionPresent()
        {         
            return false;
        }

        public override bool IsEmbeddedPresent()
        {
            return false;
        }

        public override bool IsEthernetPresent()
        {
            return false;
        }

        /// <summary>
        /// The path walks from the ExtraDataPM model through the ParametersList groups and tree
        /// menu down to the ModifiedNode group, each level tagged by its kind and separated by '|'.
        /// </summary>
        public override string GetModifiedNode()
        {
            return "MDL#ExtraDataPM|GRP#ParametersList|GRP#ParametersList.TVMenu|GRP#ParametersList.TVMenu.AtlasNode|GRP#ParametersList.TVMenu.ModifiedNode";
        }
        #endregion
    }
}
