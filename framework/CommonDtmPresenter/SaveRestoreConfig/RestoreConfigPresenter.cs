using System;
using System.Collections.Generic;
using System.Linq;
using CommonParametersManager;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.SaveRestoreConfig
{
    /// <summary>
    /// The business side of the restore configuration dialog ("RestoreConfigurationScreen"). The
    /// user picks a saved configuration (PerformAction "RestoreConfiguration", argument: the
    /// attribute holding it): its values go back into the drive's configuration and, online, the
    /// restored parameters (those AddParametersToGroup gathers from the model's group
    /// "AllParameters") are written to the drive. The result is true once restored; when gathering
    /// or restoring them fails, it is false.
    /// </summary>
    public class RestoreConfigPresenter : PSDialogBoxGenericPresenter
    {
        public const string RestoreConfigurationAction = "RestoreConfiguration";

        private const string DeviceBrickPath = "#DEV#Drive#DeviceModule.DD.Device";
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>The drive's device; null when the drive module is not loaded.</summary>
        protected DeviceBrick _deviceBrick;

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            _deviceBrick = kernel?.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + DeviceBrickPath);
            return initialized;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is PerformActionRqst action && action.ActionId == RestoreConfigurationAction)
                return new PerformActionRspExt(panelId) { ActionId = action.ActionId, Success = true, Result = Restore(action.Arguments as string) };
            return base.TreatCurrentRequest(request);
        }

        /// <summary>Adds the parameters of the source group and of its subgroups that the destination lacks.</summary>
        protected virtual void AddParametersToGroup(IGroup srcGroup, IGroup destGroup)
        {
            if (srcGroup == null || destGroup == null)
                return;
            foreach (IParameter parameter in srcGroup.GetParameters())
            {
                if (destGroup.GetParameter(parameter.Id) == null)
                    destGroup.AddParameter(parameter, parameter.Id, false);
            }
            foreach (IGroup subGroup in srcGroup.GetSubgroups())
                AddParametersToGroup(subGroup, destGroup);
        }

        private bool Restore(string sourceConfiguration)
        {
            IModel model = _deviceBrick?.ParametersManager?.GetModel("DeviceParameters");
            if (string.IsNullOrEmpty(sourceConfiguration) || !(_deviceBrick?.ParametersManager is IDtmParametersManagerPort port))
                return false;
            var restored = new Group("RestoreConfiguration", false);
            try
            {
                AddParametersToGroup(model?.GetGroup("AllParameters"), restored);
                port.RestoreConfiguration(sourceConfiguration);
            }
            catch (Exception)
            {
                return false;
            }
            bool online = _deviceBrick.ExtraDataParametersManager?.GetAttribute(SynchronizedPath)?.AsString() == "YES";
            if (online)
            {
                List<IAttribute> values = restored.GetParameters().Select(parameter => (IAttribute)parameter.GetAttribute("Value")).Where(value => value != null).ToList();
                kernel.ServicesManager.ExecuteInternalService("WriteSynchronizedParameters", _deviceBrick, new object[] { values });
            }
            return true;
        }
    }
}
