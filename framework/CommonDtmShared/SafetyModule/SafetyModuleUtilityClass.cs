using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared.SafetyModule
{
    /// <summary>
    /// What the safety configuration encoder asks of the safety module and of the DTM: the module's
    /// CRCs and state, its validation, the CRC of the safety parameters, and the dialog boxes.
    /// </summary>
    public class SafetyModuleUtilityClass
    {
        private const string FunctionsManagerPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string SystemDeviceParametersPath = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string SafetyCardTypePath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_CardType";
        private const string ProfisafeCardType = "143";
        private const ushort DefaultCrcInitValue = 0xFFFF;

        /// <summary>
        /// Reads the module's CRCs, configuration state and proofed-changed flag; false, leaving
        /// them as they are, when the module doesn't answer them all.
        /// </summary>
        public bool GetSafetyConfigurationStatus(IDeviceBrick device, ref ushort crc1, ref ushort crc2, ref ushort safetyState, ref bool proofedHasChanged)
        {
            object[] answer = device?.ProtocolsManager?.ExecuteCommunicationService("ReadParamsNonCons",
                (ushort)SafetyParameterIndexes.CRC1_RO, (ushort)SafetyParameterIndexes.CRC2_RO,
                (ushort)SafetyParameterIndexes.SAFETY_STATE_RO, (ushort)SafetyParameterIndexes.PROOFED_CHANGED_RO);
            ReadParamResult[] results = answer != null && answer.Length == 2 && answer[0] is bool read && read ? answer[1] as ReadParamResult[] : null;
            if (results == null || results.Length != 4 || results.Any(result => result.result != eReadWriteParam.OK))
            {
                return false;
            }
            crc1 = (ushort)results[0].value;
            crc2 = (ushort)results[1].value;
            safetyState = (ushort)results[2].value;
            proofedHasChanged = results[3].value != 0;
            return true;
        }

        /// <summary>Asks the module to validate the configuration of these CRCs; true when it accepts.</summary>
        public bool ValidateSafetyConfigurtion(IDeviceBrick device, ushort crc2, ushort crc1)
        {
            object[] answer = device?.ProtocolsManager?.ExecuteCommunicationService("SafetyValidation", crc2, crc1);
            return answer != null && answer.Length > 0 && answer[0] is bool accepted && accepted;
        }

        /// <summary>
        /// { 1 } when the CRC1 the model holds is the CRC of its safety parameters and, when the
        /// module answers, the module holds the model's CRC1 and CRC2; else { 0 }.
        /// </summary>
        public byte[] VerifyCRCValue(IModel safetyModel, string useCase, IDeviceBrick device)
        {
            IConfiguration crcs = safetyModel?.GetConfiguration("Safety_CRCs");
            IConfiguration parameters = safetyModel?.GetConfiguration("SafetyParameters");
            ushort storedCrc1;
            ushort storedCrc2;
            if (crcs == null || parameters == null
                || !ushort.TryParse(crcs.GetParameter("CRC1")?.GetAttributeValue("Value"), NumberStyles.Integer, CultureInfo.InvariantCulture, out storedCrc1)
                || !ushort.TryParse(crcs.GetParameter("CRC2")?.GetAttributeValue("Value"), NumberStyles.Integer, CultureInfo.InvariantCulture, out storedCrc2))
            {
                return new byte[] { 0 };
            }
            byte[] values = parameters.GetParameters().SelectMany(parameter => parameter.GetAttribute("Value").AsBytes()).ToArray();
            bool valid = new Crc16(GetCrcInitValue(safetyModel)).ComputeChecksum(values) == storedCrc1;

            ushort deviceCrc1 = 0;
            ushort deviceCrc2 = 0;
            ushort state = 0;
            bool proofedHasChanged = false;
            if (valid && GetSafetyConfigurationStatus(device, ref deviceCrc1, ref deviceCrc2, ref state, ref proofedHasChanged))
            {
                valid = deviceCrc1 == storedCrc1 && deviceCrc2 == storedCrc2;
            }
            return new byte[] { (byte)(valid ? 1 : 0) };
        }

        /// <summary>The initial value of the safety CRC: the CrcInitValue of CRC1 in the model, else 0xFFFF.</summary>
        public ushort GetCrcInitValue(IModel safetyModel)
        {
            ushort initValue;
            string text = safetyModel?.GetConfiguration("Safety_CRCs")?.GetParameter("CRC1")?.GetAttributeValue("CrcInitValue");
            return ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out initValue) ? initValue : DefaultCrcInitValue;
        }

        /// <summary>The word with its two bytes swapped.</summary>
        public ushort ReverseBytes(ushort value)
        {
            return (ushort)((value << 8) | (value >> 8));
        }

        /// <summary>Stores the file's bytes (base 64) in its third element, where the encoder reads them back.</summary>
        public void UpdateEncodedContentIntoModel(IFileContent fileContent, byte[] data)
        {
            IList<FileContentElement> elements = fileContent?.GetContent();
            if (elements != null && elements.Count > 2 && data != null && data.Length > 0)
            {
                elements[2].GetAttribute()?.ChangeFrom(this, Convert.ToBase64String(data), true);
            }
        }

        /// <summary>Sets every input and output assignment of the safety module (the SIOParams) back to 0.</summary>
        public void ClearIoAssignments(IModel safetyModel)
        {
            IConfiguration assignments = safetyModel?.GetConfiguration("SIOParams");
            if (assignments != null)
            {
                foreach (IParameter assignment in assignments.GetParameters())
                {
                    assignment.SetAttributeValue("Value", "0", true);
                }
            }
        }

        /// <summary>Whether the safety module of the topology is a PROFIsafe one.</summary>
        public bool IsProfisafe(IKernel kernel)
        {
            ParametersManagerBrick systemParameters = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + SystemDeviceParametersPath);
            return (systemParameters?.GetElement(SafetyCardTypePath) as IAttribute)?.AsString() == ProfisafeCardType;
        }

        public MsgBt DisplayMessageDialogBox(IKernel kernel, MsgConf settings, List<string> textLinesList)
        {
            FunctionsManagerBrick functionsManager = GetFunctionsManager(kernel);
            return functionsManager != null ? functionsManager.DisplayMessageDialogBox(settings, textLinesList) : MsgBt.Cancel;
        }

        public object[] DisplayComplexDialogBox(IKernel kernel, string panelId, object[] userData)
        {
            return GetFunctionsManager(kernel)?.DisplayComplexDialogBox(panelId, userData);
        }

        private static FunctionsManagerBrick GetFunctionsManager(IKernel kernel)
        {
            return kernel?.ElementsProvider?.GetElement<FunctionsManagerBrick>(kernel.DomainId + FunctionsManagerPath);
        }
    }
}
