/*
 * Personalisation presenter whose FieldParamListFromHiddenParamList override does nothing,
 * replacing the base behaviour.
 */
using AtsOptimumParameterManager;
using CommonDtmPresenter.Personalisation;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumDrivePanelPresenters
{
    public class AtsOptimumPersonalisationPresenter : PersonalisationPresenter
    {
        public override void FieldParamListFromHiddenParamList()
        {
        }
    }
}
