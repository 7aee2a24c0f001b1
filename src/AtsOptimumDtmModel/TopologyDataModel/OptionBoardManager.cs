using System;
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumDtmModel.TopologyDataModel
{
    /// <summary>
    /// Manages the reads and writes values of the option board
    /// </summary>
    public class OptionBoardManager
    {
        #region constants
        /// <summary>
        /// Represents the option board slot 1
        /// </summary>
        private const string ObSlot1 = "1";

        /// <summary>
        /// Option Board Items path combined with ParametersManagerBrick path
        /// </summary>
        private const string ObItemsPath = "MDL#Topology|CFG#OB{0}_Temp|PRM#OB{0}_Identification|ATB#OB{0}_Name";
        #endregion

        /// <summary>
        /// Handle to ParametersManager
        /// </summary>
        private readonly ParametersManagerBrick pmBrickObj;     

        /// <summary>
        /// A null brick is accepted here; GetSupportedValuesForOb1 then returns an empty list.
        /// </summary>
        public OptionBoardManager(ParametersManagerBrick pmBrick)
        {
            pmBrickObj = pmBrick;
        }

        /// <summary>
        /// To fetch the supported values for Option board 1 from the parameters manager
        /// </summary>
        public List<string> GetSupportedValuesForOb1()
        {
            // Always returns a list, empty when the brick, element or SupportedValues attribute is
            // absent or the read throws.
            List<string> supportedValues = new List<string>();
            try
            {
                //get the Attribute
                IAttribute attributeReceived = ((IExtendedAttribute)pmBrickObj?.GetElement(String.Format(ObItemsPath, ObSlot1)))?.GetProperty("SupportedValues");
                if (attributeReceived != null)
                {
                    // The attribute value must be a List of string; any other type throws an
                    // InvalidCastException, which is caught and yields the empty list.
                    supportedValues = (List<string>)attributeReceived.AsObject();
                }
            }
            catch (Exception)
            {
                return supportedValues;
            }

            return supportedValues;
        }
    }
}
