/*
 * Answers a synchronous service request whose first argument reads "CfgSafetyCustomVar" with a
 * one-element array holding a fixed integer, and returns null for any other request.
 */
using System;
using ArchitectureLayer.Services;

namespace ZenbeLio.OB.SafetyV2Services.Services
{
    public class SafetyFilesService : SynchronousService
    {
        #region Private Fields   
        private const string ServiceId = "SafetyFilesService";

        private const int CfgSafetyCustomVar = 46;

        #endregion

        #region Public Constructors   

        public SafetyFilesService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        { }
        #endregion

        #region Protected Methods   

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;
            try
            {
                // A null first argument makes ToString throw; the catch below then leaves result
                // null, the same as for an empty or unmatched argument list.
                if (arguments != null && arguments.Length != 0 && arguments[0].ToString() == "CfgSafetyCustomVar")
                {
                    result = new object[] { CfgSafetyCustomVar };
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        #endregion
    }
}
