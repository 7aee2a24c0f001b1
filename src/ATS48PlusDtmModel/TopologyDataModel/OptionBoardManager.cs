/*
 * Reads the values allowed for the option board in slot 1 from the parameter manager. The
 * constructor keeps the brick, and GetSupportedValuesForOb1 puts the slot number into an element
 * path, reads that element's SupportedValues property and casts it to a string list. It falls back
 * to an empty list when the property is absent or any step throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATS48PlusDtmModel.TopologyDataModel {
    public class OptionBoardManager {
        const string ObSlot1 = "1";
        const string ObItemsPath = "MDL#Topology|CFG#OB{0}_Temp|PRM#OB{0}_Identification|ATB#OB{0}_Name";
        private readonly ParametersManagerBrick pmBrickObj;

        public OptionBoardManager(ParametersManagerBrick pmBrick) {
            pmBrickObj = pmBrick;
        }

        /// <summary>
        /// This method will return the supported values for the option board slot1
        /// </summary>
        /// <returns>Returns list of supported option dropdown values</returns>
        public List<string> GetSupportedValuesForOb1() {
            List<string> supportedValues = new List<string>();            
            try {
                // With slot 1 the path becomes
                // MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name. A null brick or
                // element gives null through ?., which keeps the empty list.
                IAttribute supportedValuesForOb1 = ((IExtendedAttribute)(object)pmBrickObj?.GetElement(string.Format(ObItemsPath, ObSlot1)))?.GetProperty("SupportedValues");
                if (supportedValuesForOb1 != null) {
                    supportedValues = (List<string>)supportedValuesForOb1.AsObject();
                }
            } catch (Exception exceptionObj) {
                // Every exception type is caught here, and the list created above is returned.
                Debug.WriteLine("Argument null exception " + exceptionObj.Message + " occured while Getting Supported values for the Option board slot1");
            }
            return supportedValues;
        }
    }
}
