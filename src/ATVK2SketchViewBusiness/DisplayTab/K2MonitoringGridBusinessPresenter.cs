/*
 * Gives the shared monitoring grid presenter its monitoring parameters, taken from the drive's K2
 * parameters manager brick in the kernel's element provider.
 */
#region Using Directives
using System.Collections.Generic;

using CommonDtmPresenter.Display;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;

using K2ParametersManager;
#endregion

namespace ATVK2SketchViewBusiness.DisplayTab
{
    public class K2MonitoringGridBusinessPresenter : MonitoringGridBusinessPresenter 
    {
        #region Overrides
        /// <summary>
        /// abstract method to return the monitoring Parameters of the drive
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParametersDictionary()
        {
            // The element key is the kernel's DomainId followed by a fixed parameter-model path. A
            // missing kernel, a missing provider, or a brick that is not a
            // K2ParametersManagerBrick returns null instead of throwing.
            return (kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel") as K2ParametersManagerBrick)?.GetMonitoringParameterDictionary();
        }
        #endregion
    }
}
