namespace AtsBasicSystemServices.Dialogs
{
    using System;
    using GUIDeviceLibrary.Compare;
    using ParametersManager.Architecture;
    using System.Collections.Generic;

    /// <summary>
    /// Specific compare in order to filter the data to display
    /// </summary>
    public partial class AtsBasicCompareResult : CompareResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AtsBasicCompareResult" /> class.
        /// </summary>
        public AtsBasicCompareResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout.
        /// </summary>
        public override void BuildLayout(string context)
        {
            try
            {
                // The base layout has to be built before the data source and the filter can be
                // applied.
                base.BuildLayout(context);

                IParametersManagerPort port = null;
                // get the bricks (ParamMan bricks) that connect to the DB
                foreach (var element in kernel?.ElementsProvider?.GetElements<ParametersManagerBrick>())
                {
                    // there should be 1 and only 1 brick with the PMId, the last match is kept
                    if (element.parameterManagerPort.PMId.Equals("AtsBasic#DEV#Drive#DeviceModule.CD.ParameterModel"))
                    {
                        // Every match overwrites the previous one; if none matches, port stays
                        // null and is still passed on.
                        port = element.parameterManagerPort;
                    }
                }

                // A null result from GetElements makes the foreach throw, and the catch below then
                // skips the data source and the filter entirely.
                this.SetDataSourcePM(port, "DeviceParameters");

                // filter locally on the parameters that differ from their value
                this.SelectDisplayedData("AllParameters");
                // Only parameters whose value differs are shown.
                var filter = new Dictionary<string, string>()
                {
					{ "IsDifferentFromValue", "True" }
                };
                this.SetFilterData(filter);
            }
            catch (Exception)
            {
                // ignore any exception
            }
        }
    }
}
