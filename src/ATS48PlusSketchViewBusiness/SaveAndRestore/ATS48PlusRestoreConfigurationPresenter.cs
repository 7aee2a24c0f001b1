/*
 * Copies the parameters of a source group tree into one destination group for configuration
 * restore. Next to each parameter it adds the RAM parameter with the same id prefixed by "O_",
 * when such a parameter exists. Subgroups are walked recursively into the same destination, so the
 * result is flat. The RAM parameters are looked up in _ramParams, which PopulateRamParams refills
 * from the DeviceParameters RAM configuration on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonDtmPresenter.SaveRestoreConfig;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;
using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Techno;
using GUILibraryInterfaces.UIPresenter;
using GUILibraryInterfaces;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using KernelInterfaces.Architecture;
using KernelInterfaces;

namespace ATS48PlusSketchViewBusiness.SaveAndRestore
{
    public class ATS48PlusRestoreConfigurationPresenter : RestoreConfigPresenter
    {
        private readonly Dictionary<string, IParameter> _ramParams = new Dictionary<string, IParameter>();

        protected override void AddParametersToGroup(IGroup srcGroup, IGroup destGroup)
        {
            //To avoid null pointer exception
            if (srcGroup == null || destGroup == null)
            {
                // A null group at any level of the recursion just ends that branch.
                return;
            }

            PopulateRamParams();

            //Use pincipal logic to getting parameter and to enable (O_) measure parameters
            IList<IParameter> parameters = srcGroup.GetParameters();
            if (parameters.Count != 0)
            {
                foreach (IParameter parameter in parameters)
                {
                    destGroup.AddParameter(parameter, parameter.Id, false);
                    // For example, a parameter with id ABC also pulls in the RAM parameter O_ABC.
                    string ramParamId = "O_" + parameter.Id;
                    if (_ramParams.ContainsKey(ramParamId))
                    {
                        IParameter ramParam = _ramParams[ramParamId];
                        destGroup.AddParameter(ramParam, ramParamId, false);
                    }
                }
            }

            IList<IGroup> subGroups = srcGroup.GetSubgroups();
            if (subGroups.Count != 0)
            {
                foreach (IGroup subGroup in subGroups)
                {
                    // Each recursive call repeats PopulateRamParams and ends with its own base
                    // call for that subgroup.
                    this.AddParametersToGroup(subGroup, destGroup);
                }
            }

            // Must be at the end of method, Principal meth is also added the Icto parameter,
            // Hence this step is purposefully written at last to made it working
            base.AddParametersToGroup(srcGroup, destGroup);
        }

        private void PopulateRamParams()
        {
            IList<IParameter> ramParams = this._deviceBrick.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM").GetParameters();
            foreach (IParameter param in ramParams)
            {
                // Ids already present are skipped, so repeated calls neither throw on duplicates
                // nor replace stored parameters.
                if (_ramParams.ContainsKey(param.Id) == false)
                {
                    _ramParams.Add(param.Id, param);
                }
            }
        }
    }
}
