namespace TechnologicalKernel.Functions
{
    /// <summary>
    /// Arguments for an FDT 3 function call: a function id and an operation phase.
    /// </summary>
    public class HMIFunctionCall
    {
        public string functionId;
        public string operationPhase;

        /// <summary>
        /// functionId and OperationPhase are mandatory argument for this FDT3 service
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="operationPhase"></param>
        public HMIFunctionCall(string functionId, string operationPhase)
        {
            this.functionId = functionId;
            this.operationPhase = operationPhase;
        }
    }
}
