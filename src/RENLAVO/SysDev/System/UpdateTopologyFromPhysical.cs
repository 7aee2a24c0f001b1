/*
 * Base for services that rebuild the system device's topology from data read on the physical
 * device. DoExecute reads a match flag from the arguments. When the topology does not match, it
 * puts the device into topology edit mode, lets the derived UpdateTopologyData fill in the data,
 * and then applies the result. It shows a message dialog when the update fails or leaves no
 * sub-devices. When the flag says the topology matches, UpdateTopologyData still runs, but its
 * outcome is ignored and true is returned.
 */
namespace RENLAVO.SysDev.System
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Threading;
    using global::System.Xml;

    using ArchitectureLayer.Services;

    using RENLAVO.FM;
    using RENLAVO.ProtMgr.Architecture;
    using RENLAVO.SysDev.Architecture;


    using ParametersManager.Architecture;


    using Tools.Xml;

    public abstract class UpdateTopologyFromPhysical : SynchronousService
    {
        #region Properties

        protected const string SERVICE_ID = "UpdateTopologyFromPhysical";

        protected readonly SystemDeviceBrick systemDevice;
        protected readonly IParametersManagerPort parametersManager;
        protected readonly IProtocolsManagerPort protocolsManager;
        /// <summary>
        /// Kept between runs: a call that supplies no flag reuses the value from the previous call.
        /// </summary>
        private bool topologyMatch;
        #endregion
        #region ctor
        /// <summary>
        /// Receives the full argument array unchanged. For the call made by UploadServiceAsync,
        /// arguments[0] is {topologyMatch, CheckTopologyResponse}, so the response sits at
        /// arguments[0][1].
        /// </summary>
        public abstract bool UpdateTopologyData(object[] updateTopoArguments);

        protected UpdateTopologyFromPhysical(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
            this.systemDevice = (SystemDeviceBrick)serviceOwner;
            this.protocolsManager = this.systemDevice.protocolsManager;
            this.parametersManager = this.systemDevice.ParametersManager;
        }

        #endregion
        #region IService Members
        public bool IsTopologyMatch { get { return topologyMatch; } }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result;
            if (arguments != null && arguments.Length >= 1)
            {
                // arguments[0] must be an object[], or the cast throws InvalidCastException; its
                // first element, when present, must be a bool.
                var parameter = (object[])arguments[0];

                if (parameter != null && parameter.Length >= 1)
                {
                    topologyMatch = (bool)parameter[0];
                }
            }

            // Edit mode is prepared only when a change is expected, and before UpdateTopologyData
            // runs.
            if (!topologyMatch)
            {
                this.PrepareBeforeUpdateTopology();
            }

            var success = this.UpdateTopologyData(arguments);

            // Outcomes: a match gives {true}; no match with a failed update shows the dialog and
            // gives {false}; no match with a successful update gives ApplyTopology's result.
            if (!this.topologyMatch)
            {
                if (!success)
                {
                    this.systemDevice.functionManager.DisplayMessageDialogBox(
                                new MsgConf(MsgIco.Exclamation, MsgStyle.Ok, MsgBt.Ok,
                                            Properties.Resources.MESSAGE_IDENTIFICATION_TITLE),
                                    new List<string> { Properties.Resources.MESSAGE_IDENTIFICATION_ERROR });
                    result = new object[] { false };
                }
                else
                {
                    result = this.ApplyTopology();
                }
            }
            else
            {
                result = new object[] { true };
            }

            return result;
        }

        /// <summary>
        /// PrepareForEditTopology receives true when no topology has been created yet and false
        /// otherwise. DoExecute does not read the returned value.
        /// </summary>
        protected virtual bool PrepareBeforeUpdateTopology()
        {
            if (!this.systemDevice.TopologyCreated)
            {
                this.systemDevice.PrepareForEditTopology(true);
            }
            else
            {
                this.systemDevice.PrepareForEditTopology(false);
            }

            return true;
        }

        /// <summary>
        /// Commits the edited topology. An applied topology with zero sub-devices is reported as
        /// not consistent and returns {false}.
        /// </summary>
        protected virtual object[] ApplyTopology()
        {
            this.systemDevice.ApplyTopology(true);

            object[] result;
            if (this.systemDevice.SubDevices.Count == 0)
            {
                this.systemDevice.functionManager.DisplayMessageDialogBox(
                        new MsgConf(MsgIco.Exclamation, MsgStyle.Ok, MsgBt.Ok,
                                    Properties.Resources.MESSAGE_IDENTIFICATION_TITLE),
                            new List<string> { Properties.Resources.MESSAGE_TOPOLOGY_IS_NOT_CONSTISTENT });
                result = new object[] { false };
            }
            else
            {
                result = new object[] { true };
            }

            return result;
        }

        #endregion
    }
}
