/*
 * Maps print document variables to column names when the element being printed lies under the
 * parameters list data sources group. Elements elsewhere, and variables with no listed case, get
 * null.
 */
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Device;

namespace Ats48PlusDtmServices.Print
{
    internal class AtlasGetParameterTableToPrint : GetParameterTableToPrint
    {
        public AtlasGetParameterTableToPrint(DeviceBrick serviceOwner) : base(serviceOwner)
        {
        }

        protected override string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            string columnName = null;

            // The path prefix decides whether any mapping applies; other paths fall straight
            // through to the null return.
            if (m_elementToPrint.Path.StartsWith("MDL#DeviceParameters|GRP#ParametersListDataSources"))
            {
                switch (fdtDocVariable)
                {
                    case eFdtDocVariable.ParamCodeHeader:
                        columnName = "Code";
                        break;
                    case eFdtDocVariable.PASEcatLongLabel:
                        columnName = "LongLabel";
                        break;
                    case eFdtDocVariable.ParamValue:
                        columnName = "CurrentValue";
                        break;
                    // The variable names do not match the columns they map to here: storage
                    // category selects "MinValue" and protection selects "MaxValue".
                    case eFdtDocVariable.ParamStorageCat:
                        columnName = "MinValue";
                        break;
                    case eFdtDocVariable.ParamProtect:
                        columnName = "MaxValue";
                        break;
                    case eFdtDocVariable.APrtDateAndTime:
                        columnName = "Modified";
                        break;
                }
            }

            // Null is returned for any unmapped variable or for paths outside the group.
            return columnName;
        }
    }
}
