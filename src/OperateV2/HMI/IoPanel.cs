/*
 * Shows one control per I/O parameter and keeps those controls current from presenter data.
 * BuildLayout and UpdateIOControl rebuild the whole set: InitializeIoPanel asks the
 * IoPanelHmiPresenter for IOParamControlInfo items, replaces ParameterControls, and
 * GetIoParameterControl turns each item into an IOParameterControl registered under its Code.
 * UpdateParameterControl then patches one existing control by code. The add-icon click toggles
 * showAllIO, which decides whether unassigned I/O is visible. Calls from other threads are moved
 * to the UI thread with BeginInvoke before any control is touched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.UIPresenter;
using Operate.Common;
using OperateV2.HMI.Properties;
using Operate.HMIControls;

namespace OperateV2.HMI
{
    public class IoPanel : BaseChildOperatePanel
    {
        public IoPanel()
        {
            InitializeComponent();
        }

        public void UpdateIOControl()
        {
            // BeginInvoke needs a window handle, so before one exists this call does nothing and
            // the first build is left to BuildLayout.
            if (IsHandleCreated)
            {
                if (InvokeRequired)
                {
                    // Queued asynchronously, so this method returns before the panel is rebuilt.
                    BeginInvoke(new MethodInvoker(() =>
                    {
                        InitializeIoPanel();
                    }));
                }
                else
                {
                    InitializeIoPanel();
                }
            }
        }

        #region UI Events

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            SetAddIconImage(Resources.ShowAll);
            // Needs hmiPresenter to already be the IoPanelHmiPresenter from CreateHMIPresenter,
            // because InitializeIoPanel casts it and calls it.
            InitializeIoPanel();
        }

        #endregion

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // Created on the first call and reused on later calls.
            return hmiPresenter ?? (hmiPresenter = new IoPanelHmiPresenter(id, this));
        }

        public override void UpdateParameterControl(ParamControlInfo controlInfo)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    // Re-enters this method on the UI thread, where InvokeRequired is false; the
                    // return below keeps the work from also running on the calling thread.
                    UpdateParameterControl(controlInfo);
                }));
                return;
            }
            
            base.UpdateParameterControl(controlInfo);
            var ioControlInfo = controlInfo as IOParamControlInfo;
            // Infos that are not I/O infos stop after the base update.
            if (ioControlInfo == null)
            {
                return;
            }

            // Codes that have no control from the last build are ignored.
            if (ParameterControls.ContainsKey(ioControlInfo.Code))
            {
                var ioControl = ParameterControls[ioControlInfo.Code] as IOParameterControl;
                var assignedIoLabel = ioControlInfo.Value;
                if (ioControlInfo.Assigned)
                {
                    if (!string.Equals(ioControlInfo.Value, ioControlInfo.AssignedParamCode,
                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        assignedIoLabel = ioControlInfo.Value;
                    }
                }
                else
                {
                    // Unassigned I/O shows the IO_NOT_ASSIGNED resource text instead of its value.
                    assignedIoLabel = OperateV2.HMI.Properties.Resources.IO_NOT_ASSIGNED;
                }

                if (ioControl != null)
                {
                    ioControl.Assigned = ioControlInfo.Assigned;
                    ioControl.AssignedParameterLabel = assignedIoLabel;
                    // Assigned I/O stays visible, while unassigned I/O is visible only while
                    // show-all is on.
                    ioControl.Visible = ioControlInfo.Assigned || showAllIO;
                    // Bit infos carry only an activation state, and analog infos also carry a
                    // value.
                    if (ioControlInfo is IOBitParamControlInfo ioBitParameterControl)
                    {
                        ioControl.ActivatedStatus = ioBitParameterControl.Activated;
                    }
                    else if (ioControlInfo is IOAnalogParamControlInfo ioAnalogParameterControl)
                    {
                        ioControl.ActivatedStatus = ioAnalogParameterControl.Activated;
                        ioControl.AnalogValue = ioAnalogParameterControl.AnalogValue;
                    }
                }
            }
        }

        #region UI Events

        /// <summary>
        /// Toggled by the add icon and false at start, so unassigned I/O begins hidden; it is read
        /// whenever controls are built or updated.
        /// </summary>
        private bool showAllIO;

        protected override void OnPicBoxAddParameterClick(object sender, EventArgs e)
        {
            // When modification is not allowed, the click leaves visibility unchanged.
            if (!AllowModification)
            {
                return;
            }

            ShowAllIo();
        }

        #endregion

        private void ShowAllIo()
        {
            showAllIO = !showAllIO;
            foreach (var p in ParameterControls.Values)
            {
                if (p is IOParameterControl ioParameter)
                {
                    // DO NOT REMOVE, it forces the refresh of the user control if it is already visible to let transparency work
                    ioParameter.Visible = true;

                    // Assigned controls stay visible in both modes, and only unassigned ones
                    // follow the toggle.
                    ioParameter.Visible = ioParameter.Assigned || showAllIO;
                }
            }
        }

        private void InitializeIoPanel()
        {
            var listOfParamControlInfo = ((IoPanelHmiPresenter) hmiPresenter).GetListOfParameterControlInfo();
            // Replaced before building so that GetIoParameterControl registers into an empty map
            // and codes from the previous build are dropped.
            ParameterControls = new Dictionary<string, Control>();
            if (listOfParamControlInfo != null)
            {
                var controlsToAdd =
                    GetIoControlsToAdd(listOfParamControlInfo as List<IOParamControlInfo>);
                // The array holds every built control, including those created hidden.
                PopulateControls(controlsToAdd);
            }
        }

        private Control[] GetIoControlsToAdd(List<IOParamControlInfo> listOfParamControlInfo)
        {
            var list = new List<Control>(listOfParamControlInfo.Count);
            foreach (var t in listOfParamControlInfo)
            {
                // Null entries are skipped.
                if (t != null)
                {
                    var control = GetIoParameterControl(t);
                    if (control != null)
                    {
                        list.Add(control);
                    }
                }
            }

            return list.ToArray();
        }

        private Control GetIoParameterControl(IOParamControlInfo controlInfo)
        {
            if (controlInfo == null)
            {
                return null;
            }

            // The label is chosen the same way as in UpdateParameterControl.
            var assignedIoLabel = controlInfo.Value;
            if (controlInfo.Assigned)
            {
                if (!string.Equals(controlInfo.Value, controlInfo.AssignedParamCode,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    assignedIoLabel = controlInfo.Value;
                }
            }
            else
            {
                assignedIoLabel = OperateV2.HMI.Properties.Resources.IO_NOT_ASSIGNED;
            }

            // Hidden parameters never show, even in show-all mode; for example, an item with
            // Assigned false and IsParameterHidden false shows only while showAllIO is true.
            var ioControl = new IOParameterControl
            {
                Name = controlInfo.Id,
                ActivatedStatus = controlInfo.Activated,
                Code = controlInfo.Code,
                AssignedParameterLabel = assignedIoLabel,
                Assigned = controlInfo.Assigned,
                Visible = !controlInfo.IsParameterHidden && (controlInfo.Assigned || showAllIO),
                ToolTipText = controlInfo.LongLabel
            };

            // An info that is neither bit nor analog keeps the initializer's values and leaves
            // IsAnalogOutput unset.
            if (controlInfo is IOBitParamControlInfo ioBitControlInfo)
            {
                ioControl.ActivatedStatus = ioBitControlInfo.Activated;
                ioControl.IsAnalogOutput = false;
            }
            else if (controlInfo is IOAnalogParamControlInfo ioAnalogControlInfo)
            {
                ioControl.ActivatedStatus = ioAnalogControlInfo.Activated;
                ioControl.IsAnalogOutput = true;
                ioControl.AnalogValue = ioAnalogControlInfo.AnalogValue;
            }

            // Only the first control per code is registered. A later duplicate is still returned
            // for populating but receives no updates by code.
            if (!ParameterControls.ContainsKey(ioControl.Code))
            {
                ParameterControls.Add(ioControl.Code, ioControl);
            }
            return ioControl;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;
    }
}
