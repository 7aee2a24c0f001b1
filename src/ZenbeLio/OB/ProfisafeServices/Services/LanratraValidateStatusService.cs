/*
 * Supplies the project-specific checks for the shared status validation service. BeforeExecute
 * loads the owner's DeviceParameters model and reads the DTM password text from the root device.
 * MandatoryConditionSatisfied then walks each subgroup of that model's SectionsParamsList group
 * and asks GetMandatoryParamList whether the subgroup passes. BeforeExecute must run first;
 * otherwise the model stays null and validation reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonSafetyPresenter.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ZenbeLio.OB.ProfisafeServices.Services
{
    public class LanratraValidateStatusService : ValidateStatusService
    {
        private readonly IDeviceBrick _systemDevice;
        private readonly IDeviceBrick _deviceBrick;
        private IModel _safetyParameterModel;
        private const string DtmPassword = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD";
        public LanratraValidateStatusService(IDeviceBrick serviceOwner) : base(serviceOwner)
        {
            _deviceBrick = serviceOwner;
            _systemDevice = _deviceBrick == null ? null : GetRootDevice(_deviceBrick);

        }

        /// <summary>
        /// Before execute
        /// </summary>
        /// <returns>true when succedded, false otherwise</returns>
        public override bool BeforeExecute()
        {
            var result = true;
            try
            {
                base.BeforeExecute();
                // The model comes from the owner device itself, while the password comes from the
                // root device.
                _safetyParameterModel = _deviceBrick?.ParametersManager?.GetModel("DeviceParameters");

                // Stored as text; it is null when the root, its manager or the attribute is
                // missing.
                dtmSafetyPassword = _systemDevice?.ParametersManager?.GetAttribute(DtmPassword)?.AsString();
            }
            catch (Exception ex)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Check all of the mandatory parameters has been configured
        /// </summary>
        /// <returns>true when it is valid, false otherwise</returns>
        protected override bool MandatoryConditionSatisfied()
        {
            // The flag starts false, so a missing model, a missing group, an empty subgroup list
            // or any exception all report the condition as unsatisfied.
            var blnMandatoryCondition = false;
            try
            {
                IList<IGroup> subGroup = _safetyParameterModel?.GetGroup("SectionsParamsList")?.GetSubgroups();
                if (subGroup != null)
                    foreach (var group in subGroup)
                    {
                        // Each group overwrites the flag, and the loop stops at the first group
                        // that fails; with group A passing and group B failing, the result is
                        // false.
                        blnMandatoryCondition = GetMandatoryParamList(group);
                        if (blnMandatoryCondition == false)
                            break;
                    }
            }
            catch (Exception ex)
            {
            }

            return blnMandatoryCondition;
        }

        /// <summary>
        /// Check all of the mandatory parameters has been configured for each group
        /// </summary>
        /// <returns>true when it is valid, false otherwise</returns>
        private bool GetMandatoryParamList(IGroup @group)
        {
            // Parameters are filtered in stages: first the visible ones, then those whose Value is
            // not read-only. The mandatory and warning checks apply only to this editable set.
            var mandatoryVisibleParam = @group?.GetParameters().ToList().FindAll(x => x.GetAttribute("ParameterVisible").AsBoolean());
            var visibleParams = mandatoryVisibleParam?.FindAll(x => x.GetAttribute("Value").GetProperty("ReadOnly").AsBoolean() == false);
            var mandatoryParams = visibleParams?.FindAll(x => x.GetAttribute("ParameterMandatory").AsBoolean());
            // A warning counts when its hex text is anything but "0"; for example, one editable
            // parameter with "0" and another with "3" makes the group fail.
            var invalidParams = visibleParams?.FindAll(x => x.GetAttribute("WarningMessage").AsHexString().Equals("0") == false);
            // A null group makes both counts null, and null == 0 is false, so the group fails.
            return mandatoryParams?.Count == 0 && invalidParams?.Count == 0;
        }

    }
}
