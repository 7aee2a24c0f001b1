using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// ManageItemListService: the frame's item list (IDtmParameter GetItemList, Read, Write) over the
    /// RAM parameters of the devices the DTM holds, an item a parameter, named device.mnemonic.
    /// "Get" answers the DtmItemInfoList, "Read" the DtmItemList of the values, and "Write" with an
    /// item list (&lt;DtmItem idRef=".." value=".."/&gt; elements) changes each parameter it names, a
    /// value the parameter refuses (out of its range, unreadable) leaving it as it was, and answers
    /// the DtmItemList of those items as they stand after it. In connected mode (the system device
    /// synchronized) each parameter changed is sent to its device too (its WriteSynchronizedParameter
    /// service), as the screens send a value edited online.
    /// </summary>
    [DefaultService(true)]
    public class ManageItemListService : SynchronousService
    {
        private const string ItemListNamespace = "x-schema:DTMItemListSchema.xml";
        private const string DataTypesNamespace = "x-schema:FDTDataTypesSchema.xml";
        private const string WriteParameterServiceId = "WriteSynchronizedParameter";

        private readonly DeviceServicesBrick device;

        public ManageItemListService(DeviceServicesBrick serviceOwner)
            : base("ManageItemListService", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string request = arguments != null && arguments.Length > 0 ? arguments[0] as string : null;
            Dictionary<string, DeviceBrick> owners = new Dictionary<string, DeviceBrick>();
            Dictionary<string, IParameter> items = Items(owners);
            switch (request)
            {
                case "Get":
                    return new object[] { ItemList("DtmItemInfoList", items.Select(i => Item("DtmItemInfo", i.Key, "name", i.Value.Id))) };
                case "Read":
                    return new object[] { ItemList("DtmItemList", items.Select(i => Item("DtmItem", i.Key, "value", Value(i.Value)))) };
                case "Write":
                    XmlDocument written = new XmlDocument();
                    written.LoadXml(arguments.Length > 1 ? arguments[1] as string ?? string.Empty : string.Empty);
                    List<string> names = new List<string>();
                    SystemDeviceBrick systemDevice = kernel.ElementsProvider.GetElements<SystemDeviceBrick>().FirstOrDefault();
                    bool online = systemDevice != null && systemDevice.IsInSynchroMode;
                    foreach (XmlElement item in written.GetElementsByTagName("DtmItem"))
                    {
                        IParameter parameter;
                        if (items.TryGetValue(item.GetAttribute("idRef"), out parameter))
                        {
                            IAttribute value = parameter.GetAttribute("Value");
                            if (value != null && value.ChangeFromString(this, item.GetAttribute("value"), true) && online)
                            {
                                owners[item.GetAttribute("idRef")].ExecuteSynchronousDeviceService(WriteParameterServiceId, parameter);
                            }
                            names.Add(item.GetAttribute("idRef"));
                        }
                    }
                    return new object[] { ItemList("DtmItemList", names.Select(n => Item("DtmItem", n, "value", Value(items[n])))) };
                default:
                    return null;
            }
        }

        /// <summary>The RAM parameters of every device but the system device, by device.mnemonic; their devices go into owners.</summary>
        private Dictionary<string, IParameter> Items(Dictionary<string, DeviceBrick> owners)
        {
            Dictionary<string, IParameter> items = new Dictionary<string, IParameter>();
            foreach (KeyValuePair<DeviceBrick, IConfiguration> ram in device.DriveRamConfigurations())
            {
                foreach (IParameter parameter in ram.Value.GetParameters())
                {
                    items[ram.Key.DeviceId + "." + parameter.Id] = parameter;
                    owners[ram.Key.DeviceId + "." + parameter.Id] = ram.Key;
                }
            }
            return items;
        }

        private static string Value(IParameter parameter)
        {
            return parameter.GetAttribute("Value")?.AsString() ?? string.Empty;
        }

        private static string Item(string element, string idRef, string attribute, string value)
        {
            XmlDocument document = new XmlDocument();
            XmlElement item = document.CreateElement(element);
            item.SetAttribute("idRef", idRef);
            item.SetAttribute(attribute, value);
            return item.OuterXml;
        }

        private static string ItemList(string listElement, IEnumerable<string> items)
        {
            return "<FDT xmlns=\"" + ItemListNamespace + "\" xmlns:fdt=\"" + DataTypesNamespace + "\"><" + listElement + ">" + string.Concat(items) + "</" + listElement + "></FDT>";
        }
    }
}
