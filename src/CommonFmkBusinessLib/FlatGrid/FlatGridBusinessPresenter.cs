using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GUILibraryInterfaces.DataObjects.FlatGridModel;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using GUIManager.Common;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Model;

namespace CommonFmkBusinessLib.FlatGrid
{
    /// <summary>
    /// The business side of a flat grid panel. On initialization it loads the grid's
    /// configuration model, which the panel's configuration names and holds
    /// (&lt;ParameterManagerPortId value="..."/&gt; and &lt;Model id="..."&gt;...&lt;/Model&gt;, in one
    /// root element), into that parameters manager and hands it to LoadConfiguration; subclasses
    /// build the grid's settings from it and answer the panel's GetFlatGridSettingsRequest.
    /// </summary>
    public class FlatGridBusinessPresenter : BusinessPresenter
    {
        private const string GuiModuleElementId = "#GUIModule#GUIModule.CD.GUIManager";

        /// <summary>False when the panel's configuration names no model that could be loaded.</summary>
        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            GUIManagerBrick guiManager = kernel?.ElementsProvider.GetElement<GUIManagerBrick>(kernel.DomainId + GuiModuleElementId);
            IModel model = LoadConfigurationModel(guiManager?.GetPanelData(id));
            if (model == null)
                return false;
            LoadConfiguration(model);
            return true;
        }

        /// <summary>Reads the grid's settings from its configuration model.</summary>
        public virtual void LoadConfiguration(IModel model)
        {
        }

        /// <summary>
        /// Sets a column from the attributes of its parameter in the grid's configuration model
        /// (Label, ColIndex, ReadOnly, Visible, Resizable, IsSortable, AutoSizeMode, FillWeight and
        /// ColumnDisplayType, an enumeration code); numbers that do not parse give 0.
        /// </summary>
        protected void SetColumnAttribute(ColumnSetting columnSetting, Dictionary<string, IExtendedAttribute> columnAttributes)
        {
            if (columnAttributes == null)
                return;
            foreach (KeyValuePair<string, IExtendedAttribute> columnAttribute in columnAttributes.Where(entry => entry.Value != null))
            {
                string value = columnAttribute.Value.AsString();
                int number;
                int.TryParse(value, out number);
                switch (columnAttribute.Key)
                {
                    case "Label": columnSetting.Label = value; break;
                    case "ColIndex": columnSetting.ColIndex = number; break;
                    case "ReadOnly": columnSetting.ReadOnly = columnAttribute.Value.AsBoolean(); break;
                    case "Visible": columnSetting.Visible = columnAttribute.Value.AsBoolean(); break;
                    case "Resizable": columnSetting.Resizeable = (Resizable)number; break;
                    case "IsSortable": columnSetting.IsSortable = columnAttribute.Value.AsBoolean(); break;
                    case "AutoSizeMode": columnSetting.AutoSizeMode = (AutoSizeMode)number; break;
                    case "FillWeight": columnSetting.FillWeight = number; break;
                    case "ColumnDisplayType":
                        var code = ((columnAttribute.Value as UInt16EnumAttribute)?.DataType as ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort>)?.GetValueByCode(value);
                        int displayType;
                        int.TryParse(code?.AsString() ?? value, out displayType);
                        columnSetting.ColumnDisplayType = (ColumnDisplayType)displayType;
                        break;
                }
            }
        }

        private IModel LoadConfigurationModel(PanelData panelData)
        {
            if (string.IsNullOrEmpty(panelData?.Configuration))
                return null;
            var configuration = new XmlDocument { XmlResolver = null };
            configuration.LoadXml(panelData.Configuration);
            string portId = (configuration.GetElementsByTagName("ParameterManagerPortId").Item(0) as XmlElement)?.GetAttribute("value");
            var modelElement = configuration.GetElementsByTagName("Model").Item(0) as XmlElement;
            string modelId = modelElement?.GetAttribute("id");
            if (string.IsNullOrEmpty(portId) || string.IsNullOrEmpty(modelId))
                return null;
            IParametersManagerPort port = kernel.ElementsProvider.GetElements<ParametersManagerBrick>()
                .Select(brick => brick.parameterManagerPort).FirstOrDefault(p => p != null && p.PMId == portId);
            if (port == null)
                return null;
            port.LoadModelFromResource(modelElement.OuterXml, null);
            return port.GetModel(modelId);
        }
    }
}
