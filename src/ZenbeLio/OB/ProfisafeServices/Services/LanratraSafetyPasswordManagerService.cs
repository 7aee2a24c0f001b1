/*
 * Extends the shared safety password service so that a password is written to attributes on the
 * root device and split across three part attributes on the owner's parent device. The constructor
 * keeps the owner and finds its root once. BeforeExecute then looks up the two root-level password
 * attributes. UpdatePasswordinModel finds the three part attributes on first use, splits the
 * password into them, and stores the full string copy.
 */
using System;
using CommonSafetyPresenter.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace ZenbeLio.OB.ProfisafeServices.Services
{
    public class LanratraSafetyPasswordManagerService : SafetyPasswordManagerService
    {
        /// <summary>
        /// Root device found from the owner at construction; it is null when the owner is null, and
        /// then both lookups in BeforeExecute yield null.
        /// </summary>
        private readonly IDeviceBrick _systemDevice;
        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// These stay null until GetSafetyPasswordCompatAttributes finds the DeviceParameters
        /// model, so each later update retries the lookup while the first one is still null.
        /// </summary>
        private IAttribute _valueAttSfmpwda;
        private IAttribute _valueAttSfmpwdb;
        private IAttribute _valueAttSfmpwdc;
        private const string DeviceParametersModel = "DeviceParameters";
        /// <summary>
        /// Full attribute paths resolved through the root device's ParametersManager; the two paths
        /// differ only in their last segment.
        /// </summary>
        private const string DtmPassword = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD";
        private const string DrivePasswordCopy = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_DRV_PWD";
        public LanratraSafetyPasswordManagerService(IDeviceBrick serviceOwner) : base(serviceOwner)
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
                // Null-conditional access sets the properties to null when the root or its manager
                // is missing; result becomes false only when one of these calls throws.
                DtmSafetyPasswordAttr = _systemDevice?.ParametersManager?.GetAttribute(DtmPassword);
                DriveSafetyPasswordAttr = _systemDevice?.ParametersManager?.GetAttribute(DrivePasswordCopy);
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Saving the DTM safety password in the model.
        /// </summary>
        /// <param name="dtmPassword"></param>
        protected override void UpdatePasswordinModel(string dtmPassword)
        {
            try
            {
                // All three part attributes are assigned in the same block, so testing the first
                // decides whether the lookup still has to run.
                if (_valueAttSfmpwda == null)
                {
                    GetSafetyPasswordCompatAttributes();
                }
                // The password is converted by GetPasswordAsBytes and then ParsePasswordData, and
                // elements 0, 1 and 2 of the result go to the three part attributes in order.
                var arrPassword = ParsePasswordData(GetPasswordAsBytes(dtmPassword));
                if (arrPassword != null)
                {
                    _valueAttSfmpwda?.ChangeFrom(this, arrPassword[0], true);
                    _valueAttSfmpwdb?.ChangeFrom(this, arrPassword[1], true);
                    _valueAttSfmpwdc?.ChangeFrom(this, arrPassword[2], true);
                }
                // The full string copy is written whether or not parsing gave parts, and even when
                // the part attributes were never found.
                DriveSafetyPasswordAttr?.ChangeFromString(this, dtmPassword, true);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Getting safety password attribute for compatible mode
        /// </summary>
        private void GetSafetyPasswordCompatAttributes()
        {
            // The parts are looked up on the owner's parent device, not on the root device used
            // for the DTM attributes.
            IModel safetyParameterModel = _deviceBrick?.ParentDevice?.ParametersManager.GetModel(DeviceParametersModel);
            if (safetyParameterModel != null)
            {
                // Each part is the Value attribute of a parameter in the SafetyPwdConf
                // configuration. Nothing in this chain is null-checked, so any exception it raises
                // ends UpdatePasswordinModel before any password is written.
                var parameterA = safetyParameterModel.GetConfiguration("SafetyPwdConf").GetParameter("SFMPWDA");
                _valueAttSfmpwda = parameterA.GetAttribute("Value");
                var parameterB = safetyParameterModel.GetConfiguration("SafetyPwdConf").GetParameter("SFMPWDB");
                _valueAttSfmpwdb = parameterB.GetAttribute("Value");
                var parameterC = safetyParameterModel.GetConfiguration("SafetyPwdConf").GetParameter("SFMPWDC");
                _valueAttSfmpwdc = parameterC.GetAttribute("Value");
            }
        }
    }
}
