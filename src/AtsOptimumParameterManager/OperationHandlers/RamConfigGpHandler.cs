/*
 * Loads the GP for a device whose parameters live in the RAM configuration of the DeviceParameters
 * model. InitializeHandler initializes the topology and, when the brick is an
 * AtlasParameterManagerBrick, runs the base Pretreatments, which calls InstantiateGp. That step
 * loads the PAM assembly through the interpreter with identification values read from the project;
 * the base class then loads the parameters, and afterwards the brick's monitored parameters are
 * passed to the interpreter. GetCurrentConfiguration caches the RAM configuration for the other
 * handlers. A failed load shows an error dialog and skips parameter loading.
 */
using System;
using System.IO;
using System.Reflection;
using AtsOptimumParameterManager.Properties;
using RENLAVO.FM;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace AtsOptimumParameterManager.OperationHandlers
{
    /// <summary>
    /// Responsible for Handling GP with RAM configuration
    /// </summary>
    public class RamConfigGpHandler:GpHandler
    {
        #region Private Member Objects

        /// <summary>
        /// RAM configurtaion of model
        /// </summary>
        private IConfiguration ramConfiguration;

        /// <summary>
        /// AtlasParameterManagerBrick object reference
        /// </summary>
        private readonly AtlasParameterManagerBrick atlasParameterManagerBrick;

        #endregion

        public RamConfigGpHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
            // Null when the brick is of another type. In that case InitializeHandler only
            // initializes the topology, and both loading flags read false.
            atlasParameterManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }

        public override void InitializeHandler()
        {
            try
            {
                TopologyHandlerInstance?.Initialize();
                if (atlasParameterManagerBrick != null)
                {
                    // Passes the brick's configuration-loading flag, which decides whether
                    // parameter values are pushed to the GP after InitializeParameter.
                    Pretreatments(atlasParameterManagerBrick.ConfigurationLoadingInProgress,
                        atlasParameterManagerBrick.GpDllFilePath);
                    // Sets the identified parameters of PS3_PAM in Interpreter module
                    var monitoredParam = atlasParameterManagerBrick.GetMonitoredParameters();
                    // Runs even when the GP failed to load. Any exception here or above is
                    // swallowed, so callers see no failure.
                    Ps3Interpreter?.SetMonitoredParameters(monitoredParam);
                }
            }
            catch (Exception)
            {
            }
        }
        #region overrides
        /// <summary>
        /// Get Current configuration object
        /// </summary>
        /// <returns></returns>
        public override IConfiguration GetCurrentConfiguration()
        {
            try
            {
                // Only a configuration that was found is cached; a null result is looked up again
                // on the next call.
                if (ramConfiguration == null)
                {
                    var deviceParameterModel = PmBrickInstance?.GetModel("DeviceParameters");
                    ramConfiguration = deviceParameterModel?.GetConfiguration("RAM");
                }
            }
            catch (Exception)
            {
            }
            return ramConfiguration;
        }

        /// <summary>
        /// IsModelLoadingInProgress value from Atlas Parameter module Brick
        /// </summary>
        public override bool IsModelLoadingInProgress => atlasParameterManagerBrick?.ModelLoadingInProgress ?? false;

        /// <summary>
        /// IsProjectLoadingInProgress value from Atlas Parameter module Brick
        /// </summary>
        public override bool IsProjectLoadingInProgress => atlasParameterManagerBrick?.ProjectLoadingInProgress ?? false;

        /// <summary>
        /// Will instantiate Gp Ram config, based on selected Gpdll type.
        /// </summary>
        /// <returns></returns>
        protected override bool InstantiateGp(string ps3PamDllPath)
        {
            return InitializeGp(ps3PamDllPath);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Get POWU parameter value to deicde whether to do full product scan
        /// </summary>
        /// <returns></returns>
        private ushort GetPWVUParamValue()
        {
            ushort fullDevTestValue = 0;

            // The settings file is looked for next to the executing assembly; for example, an
            // assembly at dir/x.dll gives dir/FullProdctCheck.txt.
            string dtmAssemblyFilePath = Assembly.GetExecutingAssembly().Location;
            int lastIndexOfSlash = dtmAssemblyFilePath.LastIndexOf(Path.DirectorySeparatorChar);
            string settingsFileUrl = Path.Combine(dtmAssemblyFilePath.Substring(0, lastIndexOfSlash),
                "FullProdctCheck.txt");
            // When the file does not exist the method returns 0.
            if (File.Exists(settingsFileUrl))
            {
                //This file contains only paramter Like:- PAM: false
                string[] allLines = File.ReadAllLines(settingsFileUrl);
                bool paramatervalue = false;

                // Only a file of exactly one line with exactly one colon is read. "PAM: true"
                // splits into "PAM" and " true", TryParse accepts the surrounding white space, and
                // the result is 0x0010; two lines, "a:b:c" or "PAM: yes" leave 0.
                if ((allLines.Length == 1))
                {
                    allLines = allLines[0].Split(':');
                    if ((allLines.Length == 2))
                    {
                        bool.TryParse(allLines[1], out paramatervalue);
                    }
                }

                if (paramatervalue == true)
                {
                    fullDevTestValue = 0x0010;
                }
            }
            return fullDevTestValue;
        }

        /// <summary>
        /// To initialize selected GP
        /// </summary>
        /// <returns></returns>
        private bool InitializeGp(string ps3PamDllPath)
        {
            // With no system device port the method returns false without a dialog, and
            // Pretreatments then skips parameter loading.
            var systemDeviceParametermanagerPort = GetSystemDeviceParameterManagerPort();
            var blnGpLoaded = false;
            if (systemDeviceParametermanagerPort != null)
            {
                //// Read the identificaiton related parameters from the project
                //// lgiven that PS3_PAM host is enabled
                const ushort tca = 0;
                const ushort tgs = 0;
                const ushort io1 = 0;
                const ushort i1w = 0;
                const ushort o2tg = 0;
                // Each value comes from the Drive_Identification parameter of the Topology model;
                // a missing or unparsable entry is passed as 0.
                var ncd = IdentificationParamHandler.GetValue("Drive_NCD");
                var scal = IdentificationParamHandler.GetValue("Drive_SCAL");
                var c1ct = IdentificationParamHandler.GetValue("Drive_C1CT");
                var o1ct = IdentificationParamHandler.GetValue("Drive_O1CT");
                var o1cg = IdentificationParamHandler.GetValue("Drive_O1CG");
                var ctvu = IdentificationParamHandler.GetValue("Drive_CTVU");
                var pwvu = GetPWVUParamValue();
                const ushort md1 = 0x4154; //AT
                const ushort md2 = 0x5334; //S4
                const ushort md3 = 0x3930; //90
                const ushort md4 = 0x0023; //#
                const ushort i1o = 0;
                // The arguments are positional, so each one must stay in its slot of
                // InitializePam, for example i1o before md4.
                blnGpLoaded = Ps3Interpreter.InitializePam(ps3PamDllPath, ncd, scal, tca, tgs, io1, i1w, o2tg,
                    pwvu, c1ct, md1, md2, md3, i1o, md4, ctvu, o1ct, o1cg);

                if (blnGpLoaded == false)
                {
                    // On failure the user gets a modal error dialog with the Invalid_Assembly
                    // resource text, and false is returned.
                    GetFunctionsManagerBrick().DisplayMessageDialogBox(new MsgConf(MsgIco.ICOERROR,
                        MsgStyle.APPLMODAL, MsgBt.BTOK,
                        "Invalid File"), new System.Collections.Generic.List<string> { Resources.Invalid_Assembly });
                }
                else
                {
                    // Factory settings are applied only after a successful load. This happens
                    // before the base class initializes the parameters and, when a configuration
                    // is loading, pushes the saved values to the GP.
                    Ps3Interpreter.ResetToFactorySettings();
                }
            }
            return blnGpLoaded;
        }
        #endregion
    }
}
