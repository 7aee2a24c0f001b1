/*
 * Answers a panel's GetPanelStructure request with a grid layout model built from the panel's XML
 * configuration. Column widths and row heights come from the ColumnDefinition and RowDefinition
 * elements, and each OperateSubPanel is placed at its row and column with optional spans. Other
 * requests get a null response, and initialization only records the panel id that the
 * configuration lookup later uses.
 */
using ArchitectureLayer.Architecture;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Techno;
using Operate.Common;
using System;
using System.Collections.Generic;
using System.Xml;
using UIMessagesLibrary.UISpecificMessages;

namespace OperateV2.Model
{
    public class OperatePanelBusinessPresenterV2 : GUILibraryInterfaces.UIPresenter.FunctionalBusinessPresenter
    {
        public override bool InitializePresenter(string panelId)
        {
            this.panelId = panelId;
            return true;
        }

        /// <summary>
        /// Only a GetInfoRqst with id GetPanelStructure is answered; its response carries the
        /// layout but sets no InfoId.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage responseMessage = null;
            if (request is GetInfoRqst content && content.InfoId.Equals("GetPanelStructure"))
            {
                responseMessage = new GetInfoRsp(panelId)
                {
                    Value = GetOperateUIModel(panelId),
                };
            }
            return responseMessage;
        }

        public override bool ReleasePresenter()
        {
            return true;
        }

        /// <summary>
        /// An empty model is returned when the configuration is missing or empty.
        /// </summary>
        private OperateTabLayoutModel GetOperateUIModel(string panelId)
        {
            OperateTabLayoutModel operateTabLayoutModel = new OperateTabLayoutModel();
            XmlDocument xmlConfigurationDoc = new XmlDocument();
            string panelConfiguration = kernel.ElementsProvider.GetElement<GUIManagerBrick>(kernel.DomainId + "#GUIModule#GUIModule.CD.GUIManager")?.
                GetPanelData(panelId)?.Configuration;
            if (!string.IsNullOrEmpty(panelConfiguration))
            {
                xmlConfigurationDoc.InnerXml = panelConfiguration;

                XmlNodeList itemList = xmlConfigurationDoc.GetElementsByTagName("Model");
                // Grid sizes are read only when a Model element with an attribute collection
                // exists. The definitions themselves are collected from the whole document, not
                // only from under Model.
                if (itemList.Count > 0 && itemList[0].Attributes != null)
                {
                    XmlNodeList columnDefinitionList = xmlConfigurationDoc.GetElementsByTagName("ColumnDefinition");
                    operateTabLayoutModel.ColumnCount = columnDefinitionList.Count;
                    operateTabLayoutModel.ColumnList = new List<string>(columnDefinitionList.Count);
                    for (int count = 0; count < columnDefinitionList.Count; count++)
                    {
                        string width = columnDefinitionList[count].Attributes?["Width"]?.Value;
                        // A missing or empty Width becomes Auto, so the list length always equals
                        // ColumnCount. Example: widths '*', none and '200' give '*', 'Auto',
                        // '200'.
                        operateTabLayoutModel.ColumnList.Add(string.IsNullOrEmpty(width) ? "Auto" : width);
                    }

                    XmlNodeList rowDefinitionList = xmlConfigurationDoc.GetElementsByTagName("RowDefinition");
                    operateTabLayoutModel.RowCount = rowDefinitionList.Count;
                    operateTabLayoutModel.RowList = new List<string>(rowDefinitionList.Count);
                    for (int count = 0; count < rowDefinitionList.Count; count++)
                    {
                        string height = rowDefinitionList[count].Attributes?["Height"]?.Value;
                        // Heights follow the same rule, so RowList length equals RowCount.
                        operateTabLayoutModel.RowList.Add(string.IsNullOrEmpty(height) ? "Auto" : height);
                    }
                }

                // Sub-panels are read whether or not a Model element exists.
                XmlNodeList subPanelItems = xmlConfigurationDoc.GetElementsByTagName("OperateSubPanel");
                for (int count = 0; count < subPanelItems.Count; count++)
                {
                    XmlAttributeCollection attrCollection = subPanelItems[count].Attributes;
                    if (attrCollection  != null)
                    {
                        XmlAttribute panelIdAttribute = attrCollection["panelId"];
                        XmlAttribute row = attrCollection["row"];
                        XmlAttribute column = attrCollection["column"];
                        string columnSpanValue = attrCollection["columnSpan"]?.Value;
                        string rowSpanValue = attrCollection["rowSpan"]?.Value;
                        // Row and column are parsed as integers, and a missing or empty span
                        // defaults to 1. Example: columnSpan='2' with no rowSpan gives ColumnSpan
                        // 2 and RowSpan 1.
                        operateTabLayoutModel.OperateSubPanelsList.Add(new OperateSubPanels()
                        {
                            PanelId = panelIdAttribute.Value,
                            Row = int.Parse(row.Value),
                            Column = int.Parse(column.Value),
                            ColumnSpan = string.IsNullOrEmpty(columnSpanValue) ? 1 : int.Parse(columnSpanValue),
                            RowSpan = string.IsNullOrEmpty(rowSpanValue) ? 1 : int.Parse(rowSpanValue)
                        });
                    }
                }
            }
            return operateTabLayoutModel;
        }
    }
}
