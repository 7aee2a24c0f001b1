/*
 * Connects or disconnects the owning device brick's protocols manager, according to a string
 * action passed as the first argument. For "Connect", the first element of the manager's result is
 * read as a long and returned. A value of zero or below counts as failure, so the connection is
 * torn down at once. "Disconnect", an unknown action, a missing action or an empty argument list
 * all return null.
 */
using System;

using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Informations;
using ArchitectureLayer.Services;

using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    public class                ManageSingleConnectionService : SynchronousService
    {
        #region Protected constant members

        protected const String  _ServiceID = "ManageSingleConnectionService";

        #endregion

        #region Builders

        public                  ManageSingleConnectionService(IServiceOwner serviceOwner)
            : base(                                                            _ServiceID,
                                                                               serviceOwner)
        {
            // Null when the owner is not an IDeviceBrick. The null-conditional calls below then do
            // nothing, and a Connect request returns null.
            this.ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        #endregion

        #region Public methods

        protected override object[] DoExecute(params object[] arguments)
        {
            object[]            value = null;

            if (arguments != null &&
                arguments.Length > default(int))
            {
                string          action = arguments[default(int)] as String;

                if (!string.IsNullOrEmpty(action))
                {
                    switch (action)
                    {
                        case "Connect":
                            // Null when there is no owner brick, no protocols manager, or when
                            // Connect itself returns null. An empty array is handled the same way
                            // and also leaves the result null.
                            object[]            connection = this.ownerDeviceBrick?.ProtocolsManager?.Connect();

                            if (connection != null
                             && connection.Length != default(int))
                            {
                                long            res = (long) connection[default(int)];

                                // Example: a result of 0 or -1 triggers Disconnect but is still
                                // returned, so the caller sees the failure code; a result of 5
                                // keeps the connection open.
                                if (res <= default(long))
                                {
                                    this.ownerDeviceBrick?.ProtocolsManager?.Disconnect();
                                }

                                value = new object[] { res };
                            }

                            break;
                        case "Disconnect":
                            this.ownerDeviceBrick?.ProtocolsManager?.Disconnect();
                            break;
                        default:
                            break;
                    }
                }
            }

            return value;
        }
        #endregion
        #region Private attributes
        private IDeviceBrick    ownerDeviceBrick;
        #endregion
    }
}
