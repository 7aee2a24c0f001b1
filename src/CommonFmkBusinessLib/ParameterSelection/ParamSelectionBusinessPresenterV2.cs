using System.Collections.Generic;
using GUILibraryInterfaces.DataObjects.ParameterSelection;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using System.Linq;

namespace CommonFmkBusinessLib.ParameterSelection
{
     /// <summary>
     /// Extends the base presenter so that parameters flagged Hidden stay in the device group but
     /// never appear in the supported list shown to the user.
     /// </summary>
     public class ParamSelectionBusinessPresenterV2 : ParamSelectionBusinessPresenter
    {
         #region PUBLIC_METHODS


        /// <summary>
        /// Manages the common actions that can be called on UI presenters that implement BusinessPresenter.
        /// </summary>
        protected override UiResponseMessage PerformAction(string actionId, object arguments)
        {
            PerformActionRspExt result = new PerformActionRspExt(this.panelId);

            switch (actionId)
            {   
                
                // A null or non-List<string> argument leaves the result as an empty response
                // rather than failing or falling back to the base handler.
                case "AddOrRemoveParameters":
                    List<string> updatedParameterList = arguments as List<string>;
                    if(updatedParameterList != null)
                    {
                        result = AddOrRemoveParameters(updatedParameterList);
                    }
                    break;
                default:
                    // Every action other than AddOrRemoveParameters is handled by the base
                    // presenter.
                    return base.PerformAction(actionId, arguments);
            }

            return result;
        }

        #endregion

        #region PROTECTED_METHODS


        /// <summary>
        /// Applies filter on STO group parameters for hidden = true
        /// These parameters are putting separately on internal dictionary to show them always on parameter list
        /// </summary>
        /// <param name="currentParameterList">The parameter list after filtering.</param>
        protected override void ApplyFilterForHiddenParameters(ref IList<IParameter> currentParameterList)
        {
            // The base filter runs first, so this pass only sees what it left in the list.
            base.ApplyFilterForHiddenParameters(ref currentParameterList);

            foreach (IParameter currentParameter in currentParameterList)
            {
                // A parameter counts as hidden only when it has a Hidden attribute that reads
                // true; a missing attribute means visible.
                if((currentParameter.GetAttribute("Hidden") != null)&&
                   (currentParameter.GetAttribute("Hidden").AsBoolean())
                   &&(!this.HiddenParameters.ContainsKey(currentParameter.Id)))
                {
                    // The dictionary is keyed by Id, so a hidden parameter seen again on a later
                    // call is not added twice.
                    this.HiddenParameters.Add(currentParameter.Id,currentParameter);
                }
            }
            //remove hidden parameter from current parameter group to ignore them in supported parameter list
            foreach (IParameter hiddenParameter in this.HiddenParameters.Values)
            {
                // Removal runs over every hidden parameter collected so far, including ones
                // gathered on earlier calls.
                currentParameterList.Remove(hiddenParameter);
            }
        }


        protected override IList<SupportedRowData> PopulateSupportedParameters(IList<IParameter> parameterList)
        {
            IList<SupportedRowData> supportedRowData = new List<SupportedRowData>();// only non-hidden parameters.
            foreach (IParameter param in parameterList)
            {
                SupportedRowData supportedRowParam = null;
                // consider only non-hidden parameters
                if (param.GetAttribute("Hidden") != null)  //Consider as non-hidden if no hidden attribute found.
                {
                    if (!(param.GetAttribute("Hidden").AsBoolean()))
                    {
                        supportedRowParam = PrepareSupportedRowData(param);
                    }
                }
                else
                {
                    supportedRowParam = PrepareSupportedRowData(param);
                }
                if (supportedRowParam != null)
                {
                    supportedRowData.Add(supportedRowParam);
                }


            }
            return supportedRowData;
        }

        #endregion

        #region PRIVATE_METHODS 

        private  PerformActionRspExt AddOrRemoveParameters(List<string> updatedParameterList)
        {
            // The response starts as failed and is only marked successful once a current group
            // exists.
            PerformActionRspExt response = new PerformActionRspExt(this.panelId) { ActionId ="GetParameterByAddress",  Success = false  };
            PerformActionRspExt result = response;

            // Without a current group nothing can be added or removed, so the failed response is
            // returned.
            if (this.CurrentParameterGroup == null)
            {
                return result;
            }   
            //Check if parameter list is changed
            if (IsParameterListChanged(updatedParameterList))
            {
                //clear current parameter list to resync parameter list after user action
                ClearCurrentParametersGroup();
                //update parameter list in current parameter group
                foreach (string parameterid in updatedParameterList)
                {
                    if (this.SupportedParameterList != null)
                    {
                        IParameter param = null;
                        foreach (IParameter supportedParameter in this.SupportedParameterList)
                        {
                            // Ids are matched against the Mnemo attribute when present, otherwise
                            // against the parameter Id, which is the same code shown in the dialog
                            // rows.
                            string parameterMnemo = supportedParameter.GetAttribute("Mnemo") != null ? supportedParameter.GetAttributeValue("Mnemo") : supportedParameter.Id;

                            if (!string.IsNullOrEmpty(parameterMnemo) && parameterMnemo.Equals(parameterid))
                            {
                                param = supportedParameter;
                                break;
                            }
                        }

                        // An id with no supported match is looked up in the RAM configuration; if
                        // that also fails, the id is skipped.
                        if (param == null)
                        {
                            //This means user wants to add new parameter. First search this unsupported parameter in Rampconfiguration group and get parameter mnemo to that group.
                            param = RamConfiguration.GetParameter(parameterid);
                        }
                        if (param != null)
                        {
                            this.CurrentParameterGroup.AddParameter(param, parameterid, false);
                        }
                    }
                }
                //Add all hidden parameters to current ram group
                foreach (IParameter hiddenParameter in this.HiddenParameters.Values)
                {
                    this.CurrentParameterGroup.AddParameter(hiddenParameter,hiddenParameter.Id, false);
                }
            }
            // response and result refer to the same object, so this sets the returned value.
            response.Success = true;
            return result;
        }

        /// <summary>
        /// Check if parameter list is changed or not after actual user action
        /// </summary>
        /// <param name="parameterIds"></param>
        /// <returns></returns>
        private bool IsParameterListChanged(List<string> parameterIds)
        {
            bool isParameterListChanged = false;
            //check parameter list change
            if (CurrentParameterGroup.GetParameters().Count == parameterIds.Count)
            {
                IDictionary<string, IParameter> parameterListItems = CurrentParameterGroup.GetParametersByLocalId();
               
                for (int index = 0; index < parameterIds.Count; index ++)
                {
                    // Positions are compared one by one, so a pure reordering counts as a change.
                    // This relies on the local-id dictionary enumerating in group order.
                    if(parameterListItems.ElementAt(index).Key != parameterIds[index] )
                    {
                        isParameterListChanged = true;
                        break;
                    }
                }
            }
            else
            {
                isParameterListChanged = true;
            }
            return isParameterListChanged;
        }

        /// <summary>
        /// Clears all parameters in current parameter group
        /// </summary>
        private  void ClearCurrentParametersGroup()
        {
            // Each parameter is removed by its local id, leaving the group empty before the
            // rebuild.
            foreach (string localId in this.CurrentParameterGroup.GetParametersByLocalId().Keys)
            {
                this.CurrentParameterGroup.RemoveParameter(localId);
            }
        }
        #endregion
    }
}
