using System.Linq;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Device;

namespace DevicesDomain.Services
{
    /// <summary>
    /// GetDocumentation, whose answer the technological kernel puts into the frame's documentation
    /// (IDtmDocumentation): the tables of the DTM's print services under one root, Documentation:
    /// the system device's topology table (SystemGetTopologyTableToPrint over its topology's
    /// System_Current), then, for each drive, the table of each group of its parameter model that
    /// its GetParameterTableToPrint maps to the document's columns (a group it maps none for has
    /// nothing to print).
    /// </summary>
    [DefaultService(true)]
    public class GetDocumentationService : SynchronousService
    {
        private const string TopologyTableServiceId = "SystemGetTopologyTableToPrint";
        private const string TopologyPath = "MDL#Topology|CFG#System_Current";

        public GetDocumentationService(DeviceServicesBrick serviceOwner)
            : base("GetDocumentation", serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            StringBuilder tables = new StringBuilder();
            DeviceBrick[] devices = kernel.ElementsProvider.GetElements<DeviceBrick>().ToArray();
            foreach (SystemDeviceBrick system in devices.OfType<SystemDeviceBrick>().Where(d => d.SynchronousServiceExists(TopologyTableServiceId)))
            {
                tables.Append(system.ExecuteSynchronousDeviceService(TopologyTableServiceId, system.ParametersManager?.GetElement(TopologyPath), "Topology")[0]);
            }
            foreach (DeviceBrick drive in devices.Where(d => !(d is SystemDeviceBrick) && d.SynchronousServiceExists(GetParameterTableToPrint.ServiceId)))
            {
                IModel model = drive.ParametersManager?.GetModel("DeviceParameters");
                foreach (IGroup group in model != null ? model.GetGroups() : new IGroup[0])
                {
                    string table = drive.ExecuteSynchronousDeviceService(GetParameterTableToPrint.ServiceId, group.Path, group.Id)[0] as string;
                    XmlDocument printed = new XmlDocument();
                    printed.LoadXml(table);
                    if (printed.SelectSingleNode("/ParameterTable/FdtDocumentVariables/FdtMapping") != null)
                    {
                        tables.Append(table);
                    }
                }
            }
            return new object[] { ServiceBuffers.Write("Documentation", tables.ToString()) };
        }
    }
}
