/*
 * Records anonymous usage data for one product through a connection object that BeforeRun takes
 * from the "SutServiceProvider" element. BeforeRun also subscribes to the static upload-permission
 * event and lets a run go ahead only while upload is allowed. OnRun reads the product identity
 * from DtmDetails and builds a GroupSelector from it. It then sends arguments[0] through up to
 * four switches: plain counters, and three blocks chosen by the runtime type of arguments[1].
 * AfterRun removes the event handler, so BeforeRun and AfterRun bracket each run. OnRun uses
 * sutConnect, so BeforeRun must have run first for anything to be recorded.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using JaldeMex.SutContracts;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Base for services that record anonymous per-product usage counters and min/max/average
    /// values; subclasses supply the product identity through DtmDetails.
    /// </summary>
    public abstract class DtmSutService : AsynchronousService
    {
        /// <summary>
        /// The service id passed to the base constructor. It is separate from the metric names
        /// below.
        /// </summary>
        private const string _ServiceID = "DtmSutService";
        /// <summary>
        /// Set only in BeforeRun and never cleared. Until it is assigned, every sutConnect?. call
        /// in OnRun does nothing and reports no error.
        /// </summary>
        public JaldeMex.SutBrick.SutConnect sutConnect;
        private readonly SystemDeviceBrick systemDevice;
        /// <summary>
        /// Written by BeforeRun from the static property and later by the change handler. Only
        /// BeforeRun's return value depends on it.
        /// </summary>
        private bool _isUploadAllowed;

        /// <summary>
        /// Must return exactly three items: a Guid group, a non-empty category string and a
        /// non-empty model string; any other shape makes OnRun record nothing.
        /// </summary>
        protected abstract object[] DtmDetails();
        /// <summary>
        /// These strings are both the names a caller passes as arguments[0] and the keys sent to
        /// sutConnect. Matching is an exact, case-sensitive switch comparison.
        /// </summary>
        private const string Diagnostics_Counter = "DiagnosticsCounter";
        private const string MyDashboard_Counter = "MyDashboardCounter";
        private const string Display_Counter = "DisplayCounter";
        private const string Scope_Tab_Counter = "ScopeTabCounter";
        /// <summary>
        /// The four launch counters are not plain-counter cases. They can only be raised through
        /// the five-flag list named by Dtm_Launch_And_Container_Counter_List.
        /// </summary>
        private const string Launch_In_SoMove_Counter = "LaunchInSoMoveCounter";
        private const string Launch_In_Unity_Counter = "LaunchInUnityCounter";
        private const string Launch_In_SoMachine_Counter = "LaunchInSoMachineCounter";
        private const string Launch_In_3rdParty_Counter = "LaunchIn3rdPartyCounter";
        private const string Control_Panel_Counter = "ControlPanelCounter";
        private const string Modbus_TCP_Counter = "ModbusTCPCounter";
        private const string Ethernet_IP_Counter = "EthernetIPCounter";
        private const string Modbus_SL_Counter = "ModbusSLCounter";
        private const string CANOpen_Counter = "CANOpenCounter";
        private const string Create_Protection_Counter = "CreateProtectionCounter";
        private const string Remove_Protection_Counter = "RemoveProtectionCounter";
        private const string Autotune_Counter = "AutotuneCounter";
        private const string Reset_Counter = "ResetCounter";
        /// <summary>
        /// The slash is part of the value. An entry in an option-card list must contain it to match
        /// this case.
        /// </summary>
        private const string IO_Card_Counter = "I/OCardCounter";
        private const string Communication_Card_Counter = "CommunicationCardCounter";
        private const string Safety_Card_Counter = "SafetyCardCounter";
        private const string Other_Option_Card_Counter = "OtherOptionCardCounter";
        /// <summary>
        /// These five names and No_Of_Modified_Parameters go to the min/max/average path. They have
        /// an effect only when arguments[1] is IConvertible.
        /// </summary>
        private const string Upload_Time = "UploadTime";
        private const string Download_Time = "DownloadTime";
        private const string Disconnect_Time = "DisconnectTime";
        private const string Connect_Time = "ConnectTime";
        private const string Refresh_Time = "RefreshTime";
        private const string Slow_Scope_Counter = "SlowScopeCounter";
        private const string Fast_Scope_Counter = "FastScopeCounter";
        private const string Pump_Curve_Counter = "PumpCurveCounter";
        /// <summary>
        /// No plain-counter case lists this name, so passing it as arguments[0] does nothing. It is
        /// raised only by index 0 of the five-flag list.
        /// </summary>
        private const string Dtm_Launch_Couter = "DtmLaunchCounter";
        private const string No_Of_Modified_Parameters = "NoOfModifiedParameters";
        /// <summary>
        /// These four names are written only when an IO parameter list is split into its parts.
        /// Passing one of them directly as arguments[0] matches no case.
        /// </summary>
        private const string No_Of_Embeded_Output_Parameters = "NoOfEmbededOutputParameters";
        private const string No_Of_Embeded_Input_Parameters = "NoOfEmbededInputParameters";
        private const string No_Of_Advanced_Output_Parameters = "NoOfAdvancedOutputParameters";
        private const string No_Of_Advanced_Input_Parameters = "NoOfAdvancedInputParameters";
        private const string No_Of_IO_Parameters_List = "NoOfIOParametersList";
        private const string Dtm_Launch_And_Container_Counter_List = "DtmLaunchAndContainerCounterList";
        private const string Option_Card_List = "OptionCardList";

        /// <summary>
        /// Takes the concrete brick type, which the base constructor accepts as the service owner,
        /// and keeps a typed reference to it.
        /// </summary>
        public DtmSutService(RENLAVO.SysDev.Architecture.SystemDeviceBrick serviceOwner)
            : base(_ServiceID, serviceOwner)
        {
            this.systemDevice = serviceOwner;
        }

        /// <summary>
        /// Returns false when the provider element exists but resolves to null. When the element is
        /// absent, sutConnect stays unset and every later call through it is skipped by the
        /// null-conditional operator.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            // Declared outside the if, so it is assigned only when the element is present.
            RENLAVO.SysDev.src.System.SutServiceProvider sutServiceProvider;
            // Checking ContainsElement first keeps GetElement from being called for an element
            // that is not registered.
            if (kernel.ElementsProvider.ContainsElement("SutServiceProvider"))
            {
                sutServiceProvider = 
                    kernel.ElementsProvider.GetElement<RENLAVO.SysDev.src.System.SutServiceProvider>("SutServiceProvider");
                // A null result stops the run before the permission event is subscribed.
                if (sutServiceProvider != null)
                {
                    // Copies the provider's current connection. A later change on the provider is
                    // not seen until the next BeforeRun.
                    sutConnect = sutServiceProvider.SutConnectInstance;
                }
                else return false;
            }
            // Subscribed here and removed in AfterRun, so each run adds exactly one handler to the
            // static event and does not leak this instance.
            JaldeMex.SutBrick.ImprovementProgramWatcher.SutUploadAllowedChanged += HandlerSutUploadAllowedChanged;
            // Reads the permission now. Changes after this point reach the field only through
            // HandlerSutUploadAllowedChanged.
            _isUploadAllowed = JaldeMex.SutBrick.ImprovementProgramWatcher.IsSutUploadAllowed;
            // The run only proceeds when the user currently allows usage data upload.
            return _isUploadAllowed;
        }

        /// <summary>
        /// interupted is not read. The handler is removed whether or not the run completed.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            JaldeMex.SutBrick.ImprovementProgramWatcher.SutUploadAllowedChanged -= HandlerSutUploadAllowedChanged;
            // Returns an empty array, not null, so callers can index-check it without a null test.
            return new object[] { };
        }

        /// <summary>
        /// arguments[0] is the counter or value name. arguments[1], when present, is read by
        /// whichever of the three blocks below matches its runtime type. Names that match no case
        /// are ignored silently.
        /// </summary>
        protected override void OnRun(params object[] arguments)
        {
            // DtmDetails is called on every run, even when arguments is empty and the result is
            // not used.
            object[] dtmDetail = DtmDetails();
            if (arguments != null && arguments.Length != 0)
            {
                string commandname = arguments[0] as string;
                // A null name, a null identity array, or any length other than three ends the run
                // with nothing recorded.
                if (commandname != null && dtmDetail != null && dtmDetail.Length == 3)
                {
                    // The `as Guid?` cast gives null for anything that is not a boxed Guid, and
                    // the HasValue test below then rejects it.
                    Guid? group = dtmDetail[0] as Guid?;
                    string category = dtmDetail[1] as string;
                    // The null test and IsNullOrEmpty together reject both a non-string and an
                    // empty string. For example, a category of "" stops the run here.
                    if (group.HasValue && category != null && !string.IsNullOrEmpty((string)dtmDetail[1]))
                    {
                        string model = dtmDetail[2] as string;
                        if (model != null && !string.IsNullOrEmpty((string)dtmDetail[2]))
                        {
                            // HasValue was checked above, so GetValueOrDefault returns the real
                            // Guid and never the default.
                            GroupSelector selector =
                                new GroupSelector(group.GetValueOrDefault(), category, model);

                            // Plain counters: each recognised name increments the product counter
                            // of the same name by one.
                            switch (commandname)
                            {
                                // A name found here also passes through the later blocks. None of
                                // their switches contain plain-counter names, so nothing is
                                // recorded twice.
                                case Diagnostics_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Diagnostics_Counter, 1);
                                    break;
                                case MyDashboard_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, MyDashboard_Counter, 1);
                                    break;
                                case Display_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Display_Counter, 1);
                                    break;
                                case Control_Panel_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Control_Panel_Counter, 1);
                                    break;
                                case Modbus_TCP_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Modbus_TCP_Counter, 1);
                                    break;
                                case Ethernet_IP_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Ethernet_IP_Counter, 1);
                                    break;
                                case Modbus_SL_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Modbus_SL_Counter, 1);
                                    break;
                                case CANOpen_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, CANOpen_Counter, 1);
                                    break;
                                case Create_Protection_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Create_Protection_Counter, 1);
                                    break;
                                case Remove_Protection_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Remove_Protection_Counter, 1);
                                    break;
                                case Autotune_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Autotune_Counter, 1);
                                    break;
                                case Reset_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Reset_Counter, 1);
                                    break;
                                case Slow_Scope_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Slow_Scope_Counter, 1);
                                    break;
                                case Fast_Scope_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Fast_Scope_Counter, 1);
                                    break;
                                case Pump_Curve_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Pump_Curve_Counter, 1);
                                    break;
                                case Scope_Tab_Counter:
                                    sutConnect?.IncreaseProductCounter(selector, Scope_Tab_Counter, 1);
                                    break;


                            }

                            // This block and the two after it are independent if statements, so
                            // all three are tested. At most one can act, because arguments[1] has
                            // only one runtime type.
                            if (arguments.Length > 1 && arguments[1] != null)
                            {
                                // Numbers and strings implement IConvertible, so a string such as
                                // "2.5" is accepted here as well as a boxed int or double.
                                IConvertible time = arguments[1] as IConvertible;
                                if (time != null)
                                {
                                    // A null provider means the current culture is used for
                                    // strings. For example, the int 1500 becomes 1500.0, while the
                                    // string "abc" throws a FormatException that OnRun does not
                                    // catch.
                                    double result = time.ToDouble(null);

                                    // If the value converts but the name is not a timing name, the
                                    // converted value is discarded.
                                    switch (commandname)
                                    {
                                        case Upload_Time:
                                            sutConnect?.UpdateProductMinMaxAvgValue(selector, Upload_Time, result);
                                            break;
                                        case Disconnect_Time:
                                            sutConnect?.UpdateProductMinMaxAvgValue(selector, Disconnect_Time, result);
                                            break;
                                        case Download_Time:
                                            sutConnect?.UpdateProductMinMaxAvgValue(selector, Download_Time, result);
                                            break;
                                        case Connect_Time:
                                            sutConnect?.UpdateProductMinMaxAvgValue(selector, Connect_Time, result);
                                            break;
                                        case Refresh_Time:
                                            sutConnect?.UpdateProductMinMaxAvgValue(selector, Refresh_Time, result);
                                            break;
                                        case No_Of_Modified_Parameters:
                                            sutConnect?.UpdateProductMinMaxAvgValue(selector, No_Of_Modified_Parameters, result);
                                            break;
                                    }
                                }
                            }

                            // A List<int> is not IConvertible, so only this block or the
                            // option-card block below can act on it, never the timing block above.
                            if (arguments.Length > 1 && arguments[1] != null)
                            {
                                // Only an exact List<int> matches. Other integer collections, such
                                // as an int[], give null and are skipped.
                                List<int> IOParameterCountList = arguments[1] as List<int>;
                                if (IOParameterCountList != null)
                                {
                                    switch (commandname)
                                    {
                                        // For example, [3, 2, 0, 1] records embedded output 3,
                                        // embedded input 2, advanced output 0 and advanced input
                                        // 1.
                                        case No_Of_IO_Parameters_List:
                                            // Exactly four counts are expected, in the order
                                            // embedded output, embedded input, advanced output,
                                            // advanced input. Any other length is ignored.
                                            if (IOParameterCountList != null && IOParameterCountList.Count == 4)
                                            {
                                                // The four values are sent one by one, each as its
                                                // own min/max/average series under its own name.
                                                sutConnect?.UpdateProductMinMaxAvgValue(selector, No_Of_Embeded_Output_Parameters, IOParameterCountList[0]);
                                                sutConnect?.UpdateProductMinMaxAvgValue(selector, No_Of_Embeded_Input_Parameters, IOParameterCountList[1]);
                                                sutConnect?.UpdateProductMinMaxAvgValue(selector, No_Of_Advanced_Output_Parameters, IOParameterCountList[2]);
                                                sutConnect?.UpdateProductMinMaxAvgValue(selector, No_Of_Advanced_Input_Parameters, IOParameterCountList[3]);
                                            }
                                            break;
                                        case Dtm_Launch_And_Container_Counter_List:
                                            // Exactly five flags are expected. A flag counts as
                                            // set only when it equals 1. Index 0 marks a launch.
                                            // Indexes 1 to 4 are the containers, and only the
                                            // first set one is counted.
                                            if (IOParameterCountList != null && IOParameterCountList.Count == 5)
                                            {
                                                // For example, [1, 0, 1, 1, 0] raises the launch
                                                // counter and the index 2 counter. The index 3 flag
                                                // is not counted, because the index 2 match leaves
                                                // the switch first.
                                                if (IOParameterCountList[0] == 1)  //Dtm Launched
                                                {
                                                    sutConnect?.IncreaseProductCounter(selector, Dtm_Launch_Couter, 1);
                                                }

                                                // Any value other than 1 counts as unset, so a flag
                                                // of 2 or -1 is treated like 0.
                                                if (IOParameterCountList[1] == 1)
                                                {
                                                    sutConnect?.IncreaseProductCounter(selector, Launch_In_SoMove_Counter, 1);
                                                    // This break leaves the switch, so the later
                                                    // container flags are not checked once one has
                                                    // matched.
                                                    break;
                                                }
                                                if (IOParameterCountList[2] == 1)
                                                {
                                                    sutConnect?.IncreaseProductCounter(selector, Launch_In_Unity_Counter, 1);
                                                    break;
                                                }
                                                if (IOParameterCountList[3] == 1)
                                                {
                                                    sutConnect?.IncreaseProductCounter(selector, Launch_In_SoMachine_Counter, 1);
                                                    break;
                                                }
                                                if (IOParameterCountList[4] == 1)
                                                {
                                                    sutConnect?.IncreaseProductCounter(selector, Launch_In_3rdParty_Counter, 1);
                                                    break;
                                                }
                                            }
                                            // Reached when the list is not five long or no
                                            // container flag is set. The launch flag at index 0
                                            // may still have been counted.
                                            break;
                                    }
                                }
                            }

                            if (arguments.Length > 1 && arguments[1] != null)
                            {
                                // Only an exact List<string> matches. A string[] or any other
                                // string collection is skipped.
                                List<string> optionCardList = arguments[1] as List<string>;
                                if (optionCardList != null)
                                {
                                    switch (commandname)
                                    {
                                        case Option_Card_List:
                                            // Each entry in the list increments one card counter,
                                            // so a card type listed twice counts twice. Unknown
                                            // entries are skipped.
                                            foreach (string optionCard in optionCardList)
                                            {
                                                // For example, ["SafetyCardCounter",
                                                // "SafetyCardCounter", "X"] raises the safety card
                                                // counter by 2 and skips "X".
                                                switch (optionCard)
                                                {
                                                    case IO_Card_Counter:
                                                        sutConnect?.IncreaseProductCounter(selector, IO_Card_Counter, 1);
                                                        break;
                                                    case Communication_Card_Counter:
                                                        sutConnect?.IncreaseProductCounter(selector, Communication_Card_Counter, 1);
                                                        break;
                                                    case Safety_Card_Counter:
                                                        sutConnect?.IncreaseProductCounter(selector, Safety_Card_Counter, 1);
                                                        break;
                                                    case Other_Option_Card_Counter:
                                                        sutConnect?.IncreaseProductCounter(selector, Other_Option_Card_Counter, 1);
                                                        break;
                                                }
                                            }
                                            // Ends the outer switch after the whole list has been
                                            // processed. The inner breaks only leave the per-entry
                                            // switch.
                                            break;
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised from the static watcher; keeps the cached permission in step between runs.
        /// </summary>
        private void HandlerSutUploadAllowedChanged(object sender, JaldeMex.SutBrick.SutUploadAllowedChangedEventArgs e)
        {
            // Replaces the cached value. BeforeRun reads the static property again at the start of
            // every run, so each run starts from a fresh value.
            _isUploadAllowed = e.UploadAllowed;
        }
    }
}
