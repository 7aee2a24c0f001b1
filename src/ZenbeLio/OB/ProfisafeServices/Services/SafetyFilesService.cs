/*
 * Maps a safety file kind name, given as the first argument, to a fixed variable number returned
 * in a one-element array; any other name, a null or empty argument list, or an exception gives
 * null.
 */
using System;
using ArchitectureLayer.Services;

namespace ZenbeLio.OB.ProfisafeServices.Services
{
    public class SafetyFilesService : SynchronousService
    {
        private const string ServiceId = "SafetyFilesService";
        /// <summary>
        /// Each number is returned boxed as an int, one number for each recognised kind name.
        /// </summary>
        private const int CfgSafetyCustomVar = 46;
        private const int CfgSafetyConfigurationVar = 412;
        private const int CfgSafetyDisplayVar = 394;
        public SafetyFilesService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
        }

        /// <summary>
        /// Returns the variable number of the requested safety file kind
        /// </summary>
        /// <returns>the variable number, null when the kind is unknown</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;
            try
            {
                if (arguments != null && arguments.Length != 0)
                {
                    // The match uses the exact, case-sensitive ToString text of the first
                    // argument, and any extra arguments are ignored; for example,
                    // "CfgSafetyDisplayVar" yields { 394 }.
                    switch (arguments[0].ToString())
                    {
                        case "CfgSafetyCustomVar":
                            result = new object[] { CfgSafetyCustomVar };
                            break;
                        case "CfgSafetyConfigurationVar":
                            result = new object[] { CfgSafetyConfigurationVar };
                            break;
                        case "CfgSafetyDisplayVar":
                            result = new object[] { CfgSafetyDisplayVar };
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
