using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ScopeCommon;
using ScopeGUI.IView;
using UIMessagesLibrary.UISpecificMessages;

namespace ScopeGUI.View
{
    /// <summary>
    /// The scope's faceplate (panel "Oscilloscope", business presenter
    /// ScopeGUI.Architecture.ScopeBusinessPresenter): the traces as lines, the channels, the legend
    /// of the traces, the comment and the scope type, and a button for each of the controller's
    /// calls. Its buttons stay disabled while the DTM holds no device with a scope.
    /// </summary>
    public class ScopePanel : PanelContainer, IScopeView
    {
        private static readonly Color[] Colors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Teal, Color.Black };

        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Name = "buttons", Dock = DockStyle.Top, AutoSize = true, Enabled = false };
        private readonly Label scopeType = new Label { Name = "scopeType", Dock = DockStyle.Top, Height = 20 };
        private readonly ListBox channels = new ListBox { Name = "channels", Dock = DockStyle.Top, Height = 80, IntegralHeight = false };
        private readonly ListBox legend = new ListBox { Name = "legend", Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TextBox comment = new TextBox { Name = "comment", Dock = DockStyle.Bottom };
        private readonly Panel graph = new Panel { Name = "graph", Dock = DockStyle.Fill, BackColor = Color.White };

        public ScopePanel()
        {
            AddButton("Slow scope", ScopeFunctionServiceConstants.ScopeSlowService);
            AddButton("Fast scope", ScopeFunctionServiceConstants.ScopeFastService);
            AddButton("Open configuration", ScopeFunctionServiceConstants.ScopeOpenConfigurationService);
            AddButton("Save configuration", ScopeFunctionServiceConstants.ScopeSaveConfigurationService);
            AddButton("Import traces", ScopeFunctionServiceConstants.ScopeImportService);
            AddButton("Export traces", ScopeFunctionServiceConstants.ScopeExportService);
            AddButton("Delete traces", "DeleteAllTraces");
            AddButton("FFT", ScopeFunctionServiceConstants.ScopeFFTConfigurationService);
            AddButton("Add comment", ScopeFunctionServiceConstants.ScopeAddTraceCommentService);
            AddButton("Save image", "SaveTraceImage");
            AddButton("Copy image", ScopeFunctionServiceConstants.ScopeCopyTraceImageService);
            Panel side = new Panel { Dock = DockStyle.Right, Width = 200 };
            side.Controls.Add(legend);
            side.Controls.Add(channels);
            side.Controls.Add(scopeType);
            graph.Paint += PaintTraces;
            Controls.Add(graph);
            Controls.Add(side);
            Controls.Add(comment);
            Controls.Add(buttons);
        }

        /// <summary>The points of each trace shown, by trace id.</summary>
        public IDictionary<string, Dictionary<double, double>> Traces { get; } = new SortedDictionary<string, Dictionary<double, double>>();

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            hmiPresenter = new ScopeHMIPresenter(this);
            return hmiPresenter;
        }

        /// <summary>
        /// With its window made, the information the controllers send from other threads comes to
        /// the panel on its own thread.
        /// </summary>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            if (!IsHandleCreated)
                CreateHandle();
            buttons.Enabled = hmiPresenter?.GetInfo("ScopeType") != null;
            ReceiveInfo("ReloadData", true);
        }

        private void AddButton(string text, string actionId)
        {
            Button button = new Button { Name = actionId, Text = text, AutoSize = true };
            button.Click += (sender, e) => hmiPresenter?.PerformAction(actionId, null);
            buttons.Controls.Add(button);
        }

        public void ReceiveInfo(string infoId, object data)
        {
            switch (infoId)
            {
                case "UpdateTraceData":
                    TraceControlInfo trace = (TraceControlInfo)data;
                    Traces[trace.TraceId] = new Dictionary<double, double>(trace.Data);
                    break;
                case "ClearTraceHMI":
                case "ClearDataPoints":
                    Traces.Clear();
                    break;
                case "ReloadData":
                    Traces.Clear();
                    foreach (TraceControlInfo shown in hmiPresenter?.GetInfo("Traces") as IEnumerable<TraceControlInfo> ?? new TraceControlInfo[0])
                    {
                        Traces[shown.TraceId] = new Dictionary<double, double>(shown.Data);
                    }
                    ShowChannels();
                    break;
                case "AddChannelParameter":
                case "RemoveChannel":
                case "SetScopeType":
                case "ScopeTypeChanged":
                case "ScopeTypeSelection":
                    ShowChannels();
                    break;
                case "ShowLegend":
                    legend.Visible = (bool)data;
                    break;
                case "AddTraceComment":
                    comment.Focus();
                    break;
                case "SaveTraceImage":
                    TraceImage image = (TraceImage)((object[])data)[0];
                    using (Bitmap bitmap = Image())
                        bitmap.Save(image.FilePath, image.ImageFormat ?? ImageFormat.Png);
                    break;
                case "CopyTraceImageToClipboard":
                    using (Bitmap bitmap = Image())
                        Clipboard.SetImage(bitmap);
                    break;
            }
            legend.DataSource = Traces.Keys.ToList();
            graph.Invalidate();
        }

        private void ShowChannels()
        {
            scopeType.Text = hmiPresenter?.GetInfo("ScopeType")?.ToString();
            channels.DataSource = (hmiPresenter?.GetInfo("Channels") as IEnumerable<ChannelParamControlInfo> ?? new ChannelParamControlInfo[0]).Select(c => c.LongLabel).ToList();
        }

        /// <summary>The traces as the faceplate draws them, with the legend where it is shown.</summary>
        private Bitmap Image()
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, graph.Width + (legend.Visible ? legend.Width : 0)), Math.Max(1, graph.Height));
            graph.DrawToBitmap(bitmap, new Rectangle(0, 0, graph.Width, graph.Height));
            if (legend.Visible)
                legend.DrawToBitmap(bitmap, new Rectangle(graph.Width, 0, legend.Width, legend.Height));
            return bitmap;
        }

        /// <summary>Draws each trace as a line, all on the scale of the points shown.</summary>
        private void PaintTraces(object sender, PaintEventArgs e)
        {
            List<KeyValuePair<double, double>> points = Traces.Values.SelectMany(t => t).ToList();
            if (points.Count == 0)
                return;
            double minX = points.Min(p => p.Key), maxX = points.Max(p => p.Key), minY = points.Min(p => p.Value), maxY = points.Max(p => p.Value);
            Func<KeyValuePair<double, double>, PointF> scale = p => new PointF(
                (float)((p.Key - minX) / (maxX > minX ? maxX - minX : 1) * (graph.Width - 1)),
                (float)((maxY - p.Value) / (maxY > minY ? maxY - minY : 1) * (graph.Height - 1)));
            int index = 0;
            foreach (Dictionary<double, double> trace in Traces.Values)
            {
                PointF[] line = trace.OrderBy(p => p.Key).Select(scale).ToArray();
                using (Pen pen = new Pen(Colors[index++ % Colors.Length]))
                {
                    if (line.Length > 1)
                        e.Graphics.DrawLines(pen, line);
                }
            }
        }

        private sealed class ScopeHMIPresenter : HMIPresenter
        {
            private readonly ScopePanel panel;

            public ScopeHMIPresenter(ScopePanel panel) : base(panel.PanelId, panel)
            {
                this.panel = panel;
            }

            public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
            {
                foreach (HMIEventMessage message in eventMessages.OfType<HMIEventMessage>())
                {
                    panel.ReceiveInfo(message.HmiEvent, message.Value);
                }
                base.SetMessagesFromExternal(eventMessages);
            }

            protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
            {
            }
        }
    }
}
