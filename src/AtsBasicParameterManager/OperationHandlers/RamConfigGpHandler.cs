using RENLAVO.FM;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// The class RamConfigGpHandler which handles all the Ram GP related tasks like initialize the GP,
    /// get the GP parameter values by using conversion factors, set the GP parameter values and 
    /// reset to factory settings.
    /// </summary>
    public class RamConfigGpHandler : GpHandler
    {
        private IConfiguration ramConfiguration;
        private readonly AtlasParameterManagerBrick atlasParameterManagerBrick;

        /// <summary>
        /// Initialize a new instance for <see cref="RamConfigGpHandler"/> class.
        /// The base Architectural brick can create the instance through this constructor.
        /// </summary>
        /// <param name="pmBrick">The ParameterManagerBrick object.</param>
        public RamConfigGpHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            atlasParameterManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }

        /// <summary>
        /// Initializes all the handler.
        /// </summary>
        public override void InitializeHandler()
        {
            // Topology is set up before Pretreatments, because creating the interpreter reads
            // identification values through the system device.
            TopologyHandlerInstance?.Initialize();
            // Monitored parameters are passed in only after the interpreter has been created
            // and loaded. Any exception in this sequence is passed on to the caller.
            Pretreatments(atlasParameterManagerBrick.ConfigurationLoadingInProgress, atlasParameterManagerBrick.GpDllFilePath);
            var monitoredParams = atlasParameterManagerBrick?.GetMonitoredParameters();
            Ps3Interpreter?.SetMonitoredParameters(monitoredParams);
        }

        /// <summary>
        /// Gets the current configuration of the parameter manager.
        /// </summary>
        /// <returns>The current configuration.</returns>
        public override IConfiguration GetCurrentConfiguration()
        {
            try
            {
                // The RAM configuration is cached after the first successful lookup. While the
                // lookup returns null, it is retried on each call.
                if (ramConfiguration == null)
                {
                    var deviceParameters = PmBrickInstance?.GetModel("DeviceParameters");
                    ramConfiguration = deviceParameters?.GetConfiguration("RAM");
                }
            }
            catch (Exception)
            {
            }

            return ramConfiguration;
        }

        /// <summary>
        /// Gets a flag that signals whether the model loading is in progress.
        /// </summary>
        public override bool IsModelLoadingInProgress => atlasParameterManagerBrick.ModelLoadingInProgress;

        /// <summary>
        /// Gets a flag that signals whether the project loading is in progress.
        /// </summary>
        public override bool IsProjectLoadingInProgress => atlasParameterManagerBrick.ProjectLoadingInProgress;

        /// <summary>
        /// Instantiate the GP object.
        /// </summary>
        /// <param name="ps3PamDllPath">The path of PS3 Pam dll.</param>
        protected override void InstantiateGp(string ps3PamDllPath)
        {
            InitializeGp(ps3PamDllPath);
        }

        private ushort GetPWVUParamValue()
        {
            ushort pwvu = 0;
            string myPath = Assembly.GetExecutingAssembly().Location;
            int lastBackSlashIdx = myPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            string keyFilePath =
            System.IO.Path.Combine(myPath.Substring(0, lastBackSlashIdx), "FullProdctCheck.txt");
            if (System.IO.File.Exists(keyFilePath))
            {
                string[] strFileLines = System.IO.File.ReadAllLines(keyFilePath);
                bool bKeyFileExistance = false;
                // The file must hold exactly one line of the form name:value, and the value must
                // parse as a boolean true. Any other content leaves pwvu at 0.
                if (strFileLines.Length == 1)
                {
                    strFileLines = strFileLines[0].Split(new char[] { ':' });
                    if (strFileLines.Length == 2)
                    {
                        bool.TryParse(strFileLines[1], out bKeyFileExistance);
                    }
                }
                if (bKeyFileExistance)
                {                   
                    //create an item with bit field CTlin set 
                    pwvu = 0x10;
                }
            }
            return pwvu;
        }

        /// <summary>
        /// Initializes the Ram GP object.
        /// </summary>
        /// <param name="ps3PamDllPath">The ps3 pam dll path.</param>
        private void InitializeGp(string ps3PamDllPath)
        {
            // Nothing is initialized without the system device port, and the interpreter is then
            // left without a factory reset.
            if(GetSystemDeviceParameterManagerPort() != null)
            {
                // Instantiate the GP object
                ushort cei1 = 0;
                ushort cei2 = 0;
                ushort cei3 = 0;
                ushort cei4 = 0;
                ushort cei5 = 0;

                // Get the device identification parameters
                ushort ncd = this.IdentificationParamHandler.GetValue("Drive_NCD");
                ushort scal = this.IdentificationParamHandler.GetValue("Drive_SCAL");
                ushort c1ct = this.IdentificationParamHandler.GetValue("Drive_C1CT");
                ushort ctvu = this.IdentificationParamHandler.GetValue("Drive_CTVU");

                ushort pwvu = GetPWVUParamValue();
                ushort fwc1 = 16724;
                ushort fwc2 = 21300;
                ushort fwc3 = 14384;

                ushort envSec = 36;

                ushort devBoardSec = 0;

                // The argument order must match InitializePam exactly, since most of the arguments
                // are ushort values that the compiler cannot tell apart.
                var initialization_success = Ps3Interpreter.InitializePam(ps3PamDllPath, ncd, scal, cei1, cei2, cei3, cei4, cei5,
                    pwvu, c1ct, fwc1, fwc2, fwc3, devBoardSec, envSec, ctvu);
                // A failed initialization only shows a dialog; execution continues to the factory
                // reset and the rest of the load.
                if (!initialization_success)
                {
                    var messageConfiguration = new MsgConf(MsgIco.Error, MsgStyle.OK, MsgBt.NoButton, "Invalid File");
                    var functionsManager = this.GetFunctionsManagerBrick();
                    functionsManager.DisplayMessageDialogBox(messageConfiguration,
                                        new List<string>() { Properties.Resources.Invalid_Assembly });
                }
                // Every initialization ends by resetting the interpreter to factory settings,
                // before the parameters are loaded into it.
                Ps3Interpreter.ResetToFactorySettings();
            }
            
        }
    }
}
