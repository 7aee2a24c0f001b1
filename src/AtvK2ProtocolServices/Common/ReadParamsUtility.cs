#region Imports

using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Model;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Groups;
using DriveTransportServices.DriveTransportTypes;
using ReadCommunicationResult = DriveTransportServices.DriveTransportTypes.eReadWriteParam;

#endregion

namespace AtvK2ProtocolServices.Common
{
    /// <summary>
    /// Class ReadParamsUtility
    /// </summary>
    public class ReadParamsUtility
    {
        #region Constants

        /// <summary>
        /// The ReadParamsCyclic service returns status in the first parameter
        /// </summary>
        private const ushort StatusIndex = 0;

        /// <summary>
        /// The ReadParamsCyclic service returns the result in the second parameter
        /// </summary>
        private const ushort ResultIndex = 1;

        /// <summary>
        /// The ReadParamsCyclic service returns 2 parameters in the result.
        /// </summary>
        private const ushort ReadNonConscParamsResLength = 2;
        #endregion

        #region Private members

        /// <summary>
        /// list of parameters to update from drive
        /// </summary>
        private IList<IParameter> parameterValuesToUpdateFromDrive;
        #endregion Private members

        #region Helper methods

        /// <summary>
        /// Get the parameter Group and its paratmeters from DD Parameter manager
        /// </summary>
        /// <param name="deviceBrick">Instance of IDeviceBrick</param>
        /// <param name="groupToUpdate">Group name from techlayer local.xml</param>
        /// <returns></returns>
        private IList<IParameter> GetParameterGroupAndParameters(IDeviceBrick deviceBrick, string groupToUpdate)
        {
            IList<IParameter> parametersToUpdate = null;
            IModel model = deviceBrick.ParametersManager.GetModel("DeviceParameters");
            if (model != null)
            {
                IGroup paramGroup = model.GetGroup(groupToUpdate);
                if (paramGroup != null)
                {
                    parametersToUpdate = paramGroup.GetParameters();
                }
            }
            return parametersToUpdate;
        }

        /// <summary>
        /// Update the parameter values from drive
        /// </summary>
        /// <param name="deviceBrick">instance of IDeviceBrick</param>
        /// <param name="parametersToUpdate">parameters to update</param>
        /// <returns>Return if the request to drive was successful</returns>
        private bool UploadAndUpdateParameters(IDeviceBrick deviceBrick, IList<IParameter> parametersToUpdate)
        {
            bool isExecutedRequest = false;
            if (parametersToUpdate != null)
            {
                int paramCount = parametersToUpdate.Count;
                // One slot per parameter keeps request positions aligned with the group order; a
                // null parameter or one without an mbAddress leaves its slot null rather than
                // shifting the rest.
                object[] commandArguments = new object[paramCount];
                object[] result = null;

                int i = 0;
                foreach (var parameter in parametersToUpdate)
                {
                    if (parameter != null)
                    {
                        UInt16Attribute mbAddress = parameter.GetAttribute("mbAddress") as UInt16Attribute;
                        if (mbAddress != null)
                        {
                            commandArguments[i] = mbAddress.Value;
                        }
                    }
                    i++;
                }

                // The request is skipped during a timeout, and then the method returns false with
                // no values changed.
                if (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
                {
                    result = deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", commandArguments);
                    // True means only that the request was sent, not that it succeeded or that any
                    // value was updated.
                    isExecutedRequest = true;
                }
                // Values are applied only when the reply has exactly two entries and the status
                // flag is true.
                if (result != null && result.Length == ReadNonConscParamsResLength && result[StatusIndex] is bool && (bool)result[StatusIndex])
                {
                    var paramResult = result[ResultIndex] as ReadParamResult[];

                    if (paramResult != null)
                    {
                        for (int j = 0; j < paramResult.Length; j++)
                        {
                            // If the reply count differs from the request count, positions cannot
                            // be matched, so no value is applied.
                            if (paramResult.Length != paramCount)
                            {
                                break;
                            }

                            var paramValueAttribute = parametersToUpdate[j] != null ? parametersToUpdate[j].GetAttribute("Value") : null;
                            // Entries that failed individually keep their previous stored value,
                            // while the others are still updated.
                            if (paramValueAttribute != null && paramResult[j].result == ReadCommunicationResult.Success)
                            {
                                var updatedValue = paramResult[j].value;
                                paramValueAttribute.ChangeFrom(deviceBrick, updatedValue, true);
                            }
                        }
                    }
                }
            }
            return isExecutedRequest;
        }
        #endregion Helper methods

        #region Public Methods
        /// <summary>
        /// Post upload logic
        /// </summary>
        /// <param name="deviceBrick">Instance of IDeviceBrick</param>
        /// <param name="groupToUpdate">Parameter group to update values from drive</param>
        /// <param name="currentUsecase">current usecase before download operation</param>
        /// <returns></returns>
        public bool PostUpload(IDeviceBrick deviceBrick, string groupToUpdate, string currentUsecase)
        {
            bool isExecutedRequest;
            // The group is looked up again on every call, so changes in the model are picked up;
            // an unknown group name gives null and the method returns false without sending a
            // request.
            parameterValuesToUpdateFromDrive = GetParameterGroupAndParameters(deviceBrick, groupToUpdate);
            isExecutedRequest = UploadAndUpdateParameters(deviceBrick, parameterValuesToUpdateFromDrive);

            return isExecutedRequest;
        }
        #endregion
    }
}
