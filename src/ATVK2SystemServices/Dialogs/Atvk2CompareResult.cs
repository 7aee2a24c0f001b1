using CommonParameterTemplates;
using GUIDeviceLibrary.Compare;
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;


namespace ATVK2SystemServices.Dialogs
{
    public partial class ATVK2CompareResult : CompareResult
    {
        /// <summary>
        ///     Initializes a Atvk2CompareResult instance
        /// </summary>
        public ATVK2CompareResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overrides BuildLayout to update IDictionary to row
        /// </summary>
        /// <param name="context"></param>
        public override void BuildLayout(string context)
        {
            try
            {
                base.BuildLayout(context);
                IParametersManagerPort parametersManagerPort = null;
                // If kernel or ElementsProvider is null, or GetElements returns null, the loop
                // throws, and the catch keeps only the base layout.
                foreach (var parametersManagerB in kernel?.ElementsProvider?.GetElements<ParametersManagerBrick>())
                {
                    // The last matching brick wins. With none, a null port is passed to
                    // SetDataSourcePM.
                    if (parametersManagerB.parameterManagerPort.PMId.Equals("K2#DEV#Drive#DeviceModule.CD.ParameterModel"))
                    {
                        parametersManagerPort = parametersManagerB.parameterManagerPort;
                    }
                }

                // Update data source to load all parameters from Device
                SetDataSourcePM(parametersManagerPort, "DeviceParameters");

                // Uncheck all "You can decide to only load these objects"
                SelectDisplayedData("AllParameters");

                // Update IsDifferentFromValue data grid filter
                var filtering = new Dictionary<string, string> { { "IsDifferentFromValue", "True" } };
                // Keeps only rows whose IsDifferentFromValue reads "True", so parameters equal to
                // the device's values are hidden.
                SetFilterData(filtering);
            }
            catch (Exception)
            {
            }
        }
    }
}
