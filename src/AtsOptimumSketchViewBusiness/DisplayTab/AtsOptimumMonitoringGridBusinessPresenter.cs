/*
 * Supplies the monitoring grid's parameter dictionary from the parameter-model brick found under
 * the domain id plus a fixed suffix. A missing kernel, provider or brick, or a brick of another
 * type, yields null.
 */
using System.Collections.Generic;
using AtsOptimumParameterManager;
using CommonDtmPresenter.Display;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumSketchViewBusiness.DisplayTab
{
   public class AtsOptimumMonitoringGridBusinessPresenter : MonitoringGridBusinessPresenter
   {
      protected override Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParametersDictionary()
      {
         return kernel?.ElementsProvider?.GetElement<AtlasParameterManagerBrick>(kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel") as AtlasParameterManagerBrick
            is AtlasParameterManagerBrick pmBrick ? pmBrick.GetMonitoringParameterDictionary() : null;
      }
   }
}
