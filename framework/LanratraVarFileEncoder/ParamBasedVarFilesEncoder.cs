namespace LanratraVarFileEncoder
{
    /// <summary>
    /// Variable files of the Lanratra devices: the layout and coding of the AtsBasic variable
    /// files (parameter positions and sizes from the two enums). The hook for the file values that
    /// no parameter holds is named UpdateParamteresOfVariableFile here.
    /// </summary>
    public abstract class ParamBasedVarFilesEncoder<TBytePositionEnum, TByteSizeEnum>
        : AtsBasicVariableFileEncoder.ParameterBasedVarFilesEncoder<TBytePositionEnum, TByteSizeEnum>
    {
        protected sealed override byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            return UpdateParamteresOfVariableFile(fileData, confName, currentUsecase);
        }

        protected virtual byte[] UpdateParamteresOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            return base.UpdateParametersOfVariableFile(fileData, confName, currentUsecase);
        }
    }
}
