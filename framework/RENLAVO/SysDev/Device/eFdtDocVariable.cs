namespace RENLAVO.SysDev.Device
{
    /// <summary>
    /// The variables of the frame's printed document that a parameter table fills; a table to
    /// print maps each to one of its columns (GetParameterTableToPrint.GetFdtDocumentVariableMapping).
    /// </summary>
    public enum eFdtDocVariable
    {
        ParameterAbsoluteAddress,
        ParameterName,
        ParameterCurrentValue,
        ParameterMinimumLimitValueString,
        ParameterMaximumLimitValueString,
        ParameterFactoryValue,
        ParamCodeHeader,
        PASEcatLongLabel,
        ParamValue,
        ParamStorageCat,
        ParamProtect,
        APrtDateAndTime,

        // The variables under the names the Fortis drive's parameter tables map.
        CODE,
        DESCRIPTION,
        FRIENDLY_SET,
        MIN,
        MAX,
        DEFAULT
    }
}
