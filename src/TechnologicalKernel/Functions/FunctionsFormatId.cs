namespace TechnologicalKernel.Functions
{
    /// <summary>Formats the functions manager converts between the FDT buffers and the internal (PS3) ones.</summary>
    internal enum FunctionsFormatId
    {
        GetFunctionsArgs,
        GetFunctionsRet,
        InvokeFunctionRequestArgs,
        EnablePrivateDialogArgs,
        SetSystemGuiLabelArgs,
        OpenScreenInModalWindowArgs,
        OpenScreenInModalWindowRet,
        OpenScreenInEmbbeddedWindowArgs,
        OpenScreenInEmbbeddedWindowRet,
        OpenScreenMessageInModalWindowArgs,
        OpenScreenMessageInModalWindowRet
    }
}
