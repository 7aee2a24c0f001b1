/*
 * GpHandler bound to the "RAM" configuration of the DeviceParameters model. InitializeHandler
 * first initializes topology, then runs Pretreatments with the brick's loading flag and
 * interpreter DLL path, and finally gives the interpreter the list of monitored parameters.
 * Instantiation reads drive identification values and passes them to InitializePam together with
 * fixed flags and masks. On failure it shows an error dialog; on success it resets the interpreter
 * to factory settings. Both loading flags are taken from the brick.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using Ats48PlusParameterManager.Properties;

namespace Ats48PlusParameterManager.OperationHandlers
{
    public class RamConfigGpHandler : GpHandler
    {
        private IConfiguration ramConfiguration;

        private readonly AtlasParameterManagerBrick atlasParameterManagerBrick;

        public RamConfigGpHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // Null when the brick is of another type. InitializeHandler and the two loading-flag
            // properties dereference it directly, so they need an AtlasParameterManagerBrick.
            atlasParameterManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }

        /// <summary>
        /// This is GP Handler initialize function. 
        /// </summary>
        public override void InitializeHandler()
        {
            TopologyHandlerInstance.Initialize();
            Pretreatments(atlasParameterManagerBrick.ConfigurationLoadingInProgress, atlasParameterManagerBrick.GpDllFilePath);
            List<string> codeListForMonitoringParams = atlasParameterManagerBrick?.GetMonitoredParameters();
            Ps3Interpreter.SetMonitoredParameters(codeListForMonitoringParams);
        }
        
        /// <summary>
        /// Function to get the current configuration 
        /// </summary>
        public override IConfiguration GetCurrentConfiguration()
        {
            try
            {
                // The configuration is cached after the first successful lookup; while it is null,
                // each call looks it up again.
                if (ramConfiguration == null)
                {
                    IModel deviceParamModel = PmBrickInstance.GetModel("DeviceParameters");
                    ramConfiguration = deviceParamModel?.GetConfiguration("RAM");
                }
            }
            catch (Exception exception)
            {
                
            }

            return ramConfiguration;
        }

        /// <summary>
        /// Indicates if model is being loaded.
        /// </summary>
        public override bool IsModelLoadingInProgress => atlasParameterManagerBrick.ModelLoadingInProgress;

        /// <summary>
        /// Indicates if project is being loaded.
        /// </summary>
        public override bool IsProjectLoadingInProgress => atlasParameterManagerBrick.ProjectLoadingInProgress;

        /// <summary>
        /// Instantiates Gp in RAM context only.
        /// </summary>
        protected override bool InstantiateGp(string ps3PamDllPath)
        {
            return InitializeGp(ps3PamDllPath);
        }

        /// <summary>
        /// Returns 0x10 only when a file named "FullProdctCheck.txt" sits beside the executing
        /// assembly and holds exactly one line that splits on ':' into two parts, the second
        /// parsing as a bool. "Check:true" gives 0x10, while "a:b:true" (three parts) or two lines
        /// give 0.
        /// </summary>
        private ushort GetPWVUParamValue()
        {
            ushort PWVU_MASK = 0;
            string executingDir = Assembly.GetExecutingAssembly().Location;
            // The text before the last separator is the assembly's directory, which is where the
            // file is looked for.
            int currentDirLastIndex = executingDir.LastIndexOf(Path.DirectorySeparatorChar);
            string testFilePath = Path.Combine(executingDir.Substring(0, currentDirLastIndex), "FullProdctCheck.txt");

            if (File.Exists(testFilePath))
            {
                string[] content = File.ReadAllLines(testFilePath);
                bool isFlagSet = false;
                if (content.Length == 1)
                {
                    content = content[0].Split(':');
                    if (content.Length == 2)
                    {
                        bool.TryParse(content[1], out isFlagSet);
                    }
                }

                if (isFlagSet)
                {
                    PWVU_MASK = 0x10;
                }
            }

            return PWVU_MASK;
        }

        private bool InitializeGp(string ps3PamDllPath)
        {
            bool isInitialized = false;
            IParametersManagerPort portSystemDeviceObj = GetSystemDeviceParameterManagerPort();
            if (portSystemDeviceObj != null)
            {
                // Mode, Scode and the three IpFlag values are always zero here.
                ushort mode = 0;
                ushort Scode = 0;
                ushort IpFlag1 = 0;
                ushort IpFlag2 = 0;
                ushort IpFlag3 = 0;
                ushort NCD = IdentificationParamHandler.GetValue("Drive_NCD");
                ushort SCAL = IdentificationParamHandler.GetValue("Drive_SCAL");
                ushort C1CT = IdentificationParamHandler.GetValue("Drive_C1CT");
                ushort O1CT = IdentificationParamHandler.GetValue("Drive_O1CT");
                ushort O1CG = IdentificationParamHandler.GetValue("Drive_O1CG");
                ushort CTVU = IdentificationParamHandler.GetValue("Drive_CTVU");
                ushort PWVU_MASK = GetPWVUParamValue();
                ushort ALLOWEDMODEMASK = 0x4154;
                ushort FONERRREFMASK = 0x5334;
                ushort STOERRREFMASK = 0x3830;
                ushort EXTSTAWORD = 0x22;
                ushort VGP_MASK = 0;

                // Arguments are positional, so their order must match InitializePam. C1CT and CTVU
                // are passed in different places than where they were read above.
                isInitialized = Ps3Interpreter.InitializePam
                        (ps3PamDllPath, NCD, SCAL, mode, Scode, IpFlag1,
                        IpFlag2, IpFlag3, PWVU_MASK, C1CT, ALLOWEDMODEMASK,
                        FONERRREFMASK, STOERRREFMASK, VGP_MASK, EXTSTAWORD,
                        CTVU, O1CT, O1CG
                    );
                if (!isInitialized)
                {
                    // The dialog is shown and false is returned, so Pretreatments skips loading
                    // parameters.
                    GetFunctionsManagerBrick().DisplayMessageDialogBox(new MsgConf(MsgIco.MsgIcoError, MsgStyle.ModalApplication, MsgBt.MsgBtOk,
                        "Invalid File"), new List<string> { Resources.Invalid_Assembly });
                }
                else
                {
                    // going to FS mode
                    Ps3Interpreter.ResetToFactorySettings();
                }
            }
            return isInitialized;
        }
    }
}
