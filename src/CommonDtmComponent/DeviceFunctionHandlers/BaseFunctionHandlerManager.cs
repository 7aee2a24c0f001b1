/*
 * Builds, initializes and releases the device function handlers, passing itself to each as the
 * IBaseFunctionHandlerManager they query for bricks and parameter ports. Each handler sits in a
 * settable property and is created only while that property is null. A handler assigned beforehand
 * is therefore kept and, apart from the security handler, not initialized here. Initialization
 * runs the base setup first, then the handlers in a fixed order. Release tears down every non-null
 * handler before the base.
 */
using System;
using CommonDtmInterfaces;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    public abstract class BaseFunctionHandlerManager : BaseHandler, IBaseFunctionHandlerManager
    {
        /// <summary>
        /// Protected and readonly, so derived managers can read the brick but not replace it after
        /// construction. The same brick is passed to the base constructor.
        /// </summary>
        protected readonly IDtmParameterManagerBrick ParameterManagerBrick;

        protected BaseFunctionHandlerManager(IDtmParameterManagerBrick pmBrick)
        : base(pmBrick)
        {
            ParameterManagerBrick = pmBrick;
        }

        public override void InitializeHandler()
        {
            // One exception aborts the rest of the sequence, so the handlers after the failing one
            // stay null. ReleaseHandler uses ?. for that case.
            try
            {
                // Runs before any handler exists, because handlers call back into this manager for
                // bricks and ports; ControlPanelFunctionHandler already does so in its
                // constructor.
                base.InitializeHandler();
                if (BaseDeviceFunctionHandler == null)
                {
                    BaseDeviceFunctionHandler = new BaseDeviceFunctionsHandler(this);
                    BaseDeviceFunctionHandler.InitializeHandler();
                }

                if (ConfigurationFunctionHandler == null)
                {
                    ConfigurationFunctionHandler = new ConfigurationFunctionHandler(this);
                    ConfigurationFunctionHandler.InitializeHandler();
                }

                if (DeviceRebootFunctionHandler == null)
                {
                    DeviceRebootFunctionHandler = new DeviceRebootFunctionHandler(this);
                    DeviceRebootFunctionHandler.InitializeHandler();
                }

                if (HelpFunctionHandler == null)
                {
                    HelpFunctionHandler = new HelpFunctionHandler(this);
                    HelpFunctionHandler.InitializeHandler();
                }

                if (ImportExportFunctionHandler == null)
                {
                    ImportExportFunctionHandler = new ImportExportFunctionHandler(this);
                    ImportExportFunctionHandler.InitializeHandler();
                }

                if (PrmFileTransferFunctionHandler == null)
                {
                    PrmFileTransferFunctionHandler = new PrmFileTransferFunctionHandler(this);
                    PrmFileTransferFunctionHandler.InitializeHandler();
                }

                if (RefreshConfigurationFunctionHandler == null)
                {
                    RefreshConfigurationFunctionHandler = new RefreshConfigurationFunctionHandler(this);
                    RefreshConfigurationFunctionHandler.InitializeHandler();
                }

                if (ScopeFunctionsHandler == null)
                {
                    ScopeFunctionsHandler = new ScopeFunctionsHandler(this);
                    ScopeFunctionsHandler.InitializeHandler();
                }

                if (MyDeviceFunctionHandler == null)
                {
                    MyDeviceFunctionHandler = new MyDeviceTabFunctionsHandler(this);
                    MyDeviceFunctionHandler.InitializeHandler();
                }

                if (SecurityFunctionHandler == null)
                {
                    SecurityFunctionHandler = new SecurityFunctionHandler(this);
                }

                // Sits outside the null check, so the security handler is initialized on every
                // call, including when it was assigned from outside or by an earlier call.
                SecurityFunctionHandler.InitializeHandler();

                if (BackUpRestoreFunctionHandler == null)
                {
                    BackUpRestoreFunctionHandler = new BackupAndRestoreFunctionHandler(this);
                    BackUpRestoreFunctionHandler.InitializeHandler();
                }

                if (ParameterVisibilityFunctionHandler == null)
                {
                    ParameterVisibilityFunctionHandler = new ParameterVisibilityFunctionHandler(this);
                    ParameterVisibilityFunctionHandler.InitializeHandler();
                }

                if (AdminTabFunctionHandler == null)
                {
                    AdminTabFunctionHandler = new AdminTabFunctionsHandler(this);
                    AdminTabFunctionHandler.InitializeHandler();
                }

                if (ControlPanelFunctionHandler == null)
                {
                    ControlPanelFunctionHandler = new ControlPanelFunctionHandler(this);
                    ControlPanelFunctionHandler.InitializeHandler();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Release does not clear the properties. A later InitializeHandler finds them non-null and
        /// creates nothing new; only the security handler is initialized again, on its released
        /// instance.
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                ConfigurationFunctionHandler?.ReleaseHandler();
                BaseDeviceFunctionHandler?.ReleaseHandler();
                DeviceRebootFunctionHandler?.ReleaseHandler();
                HelpFunctionHandler?.ReleaseHandler();
                ImportExportFunctionHandler?.ReleaseHandler();
                PrmFileTransferFunctionHandler?.ReleaseHandler();
                RefreshConfigurationFunctionHandler?.ReleaseHandler();
                ScopeFunctionsHandler?.ReleaseHandler();
                MyDeviceFunctionHandler?.ReleaseHandler();
                SecurityFunctionHandler?.ReleaseHandler();
                BackUpRestoreFunctionHandler?.ReleaseHandler();
                ParameterVisibilityFunctionHandler?.ReleaseHandler();
                AdminTabFunctionHandler?.ReleaseHandler();
                ControlPanelFunctionHandler?.ReleaseHandler();
                // The base is released only after every handler that took its bricks and ports
                // from this manager.
                base.ReleaseHandler();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Set by InitializeHandler unless already assigned; null if initialization stopped before
        /// reaching it.
        /// </summary>
        public IDeviceFunctionHandler BaseDeviceFunctionHandler { get; set; }

        public IDeviceFunctionHandler ConfigurationFunctionHandler { get; set; }

        public IDeviceFunctionHandler DeviceRebootFunctionHandler { get; set; }

        public IDeviceFunctionHandler HelpFunctionHandler { get; set; }

        public IDeviceFunctionHandler ImportExportFunctionHandler { get; set; }

        public IDeviceFunctionHandler PrmFileTransferFunctionHandler { get; set; }

        public IDeviceFunctionHandler RefreshConfigurationFunctionHandler { get; set; }

        public IDeviceFunctionHandler ScopeFunctionsHandler { get; set; }

        public IDeviceFunctionHandler MyDeviceFunctionHandler { get; set; }

        public IDeviceFunctionHandler SecurityFunctionHandler { get; set; }

        public IDeviceFunctionHandler BackUpRestoreFunctionHandler { get; set; }

        public IDeviceFunctionHandler ParameterVisibilityFunctionHandler { get; set; }

        public IDeviceFunctionHandler AdminTabFunctionHandler { get; set; }

        public IDeviceFunctionHandler ControlPanelFunctionHandler { get; set; }
    }
}
