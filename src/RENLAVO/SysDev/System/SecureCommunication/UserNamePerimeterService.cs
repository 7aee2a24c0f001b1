/*
 * Answers every call with a new UserNamePerimeter built from fixed limits and ignores the
 * arguments.
 */
using ArchitectureLayer.Services;

using Architecture = RENLAVO.SysDev.Architecture;
using Tools.CyberSecurity;
using DependenciesEngine;

namespace RENLAVO.SysDev.System.SecureCommunication
{/// <summary>
 /// service UserNamePerimeterService
 /// </summary>
    public class UserNamePerimeterService : SynchronousService
    {
        #region const definitions
        const string ServiceId = "UserNamePerimeterService";
        #endregion
        #region constructor
        /// <summary>
        ///  生成器
        /// </summary>
        /// <param name="serviceOwner"></param>
        public UserNamePerimeterService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }
        #endregion
        #region overrides
        protected override object[] DoExecute(params object[] arguments)
        {
            // The limits are hard-coded, 4 for user name length and 32 for password length, and
            // are passed in that order to the constructor. Each call creates a new instance.
            int maxUserNameLength = 4;
            int maxPassWordLength = 32;

            UserNamePerimeter userNameperimeter = new UserNamePerimeter(maxUserNameLength, maxPassWordLength);
            return new object[] { userNameperimeter };
        }
        #endregion
    }
}
