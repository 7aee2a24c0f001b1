/*
 * Supplies, for the print document, the name of the value each document variable is read from when
 * the element being printed lies under the parameters list data sources group.
 */
using System;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Device;

namespace ValriZo.Print
{
    public class FortisGetParameterTableToPrint : GetParameterTableToPrint
    {
        public FortisGetParameterTableToPrint(DeviceBrick serviceOwner)
            : base(serviceOwner)
        {

        }

        /// <summary>
        /// Returns null for an element outside that path and for a variable with no case below, so
        /// those variables get no mapping; for example CODE maps to "Code" only for elements under
        /// that path.
        /// </summary>
        protected override string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            String fdtDocVariableMapping = null;
            if (m_elementToPrint.Path.StartsWith("MDL#DeviceParameters|GRP#ParametersListDataSources"))
            {
                switch (fdtDocVariable)
                {
                    case eFdtDocVariable.CODE:
                        fdtDocVariableMapping = "Code";
                        break;
                    case eFdtDocVariable.DESCRIPTION:
                        fdtDocVariableMapping = "LongLabel";
                        break;
                    case eFdtDocVariable.FRIENDLY_SET:
                        fdtDocVariableMapping = "CurrentValue";
                        break;
                    case eFdtDocVariable.MIN:
                        fdtDocVariableMapping = "MinValue";
                        break;
                    case eFdtDocVariable.MAX:
                        fdtDocVariableMapping = "MaxValue";
                        break;
                    case eFdtDocVariable.DEFAULT:
                        fdtDocVariableMapping = "Modified";
                        break;

                }
            }
            return fdtDocVariableMapping;
        }
    }
}
