using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;

namespace FortisDtmKernelPresenters.Helpers
{
    /// <summary>
    /// Reads the current drive of the system device's topology model (MDL#Topology, the applied
    /// CFG#System_Current's CFG#Drive_Current and its option boards' CFG#OBn_Current) and the
    /// device name of the project. Values the model does not hold stay null; without a topology
    /// model every result is null.
    /// </summary>
    public class ReadTopology
    {
        private const string CurrentDrive = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|";
        private const string DriveIdentification = CurrentDrive + "PRM#Drive_Identification|ATB#Drive_";
        private const string DeviceNamePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";

        private readonly IParametersManagerPort topology;
        private readonly IParametersManagerPort environment;

        public ReadTopology(IKernel kernel)
        {
            topology = Port(kernel, "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel");
            environment = Port(kernel, "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
        }

        public string GetReference()
        {
            return Drive("Reference");
        }

        public DeviceCharacteristics GetCharacteristics()
        {
            if (topology == null)
            {
                return null;
            }
            return new DeviceCharacteristics
            {
                Reference = Drive("Reference"),
                HardwareType = Drive("HardwareType"),
                Voltage = Drive("Supply Voltage"),
                Power = Drive("Nominal Power"),
                Current = Drive("Nominal Current"),
                DeviceName = environment?.GetAttribute(DeviceNamePath)?.AsString()
            };
        }

        /// <summary>The control, power and embedded communication boards, then each option board the topology names.</summary>
        public List<DeviceStructure> GetStructure()
        {
            if (topology == null)
            {
                return null;
            }
            List<DeviceStructure> structure = new List<DeviceStructure>
            {
                Card("Control board", "Internal Card 1", null),
                Card("Power board", "Internal Card 2", null),
                Card("Embedded communication board", "Internal Card 6", "Embedded Card")
            };
            for (int board = 1; board <= 3; board++)
            {
                string optionBoard = CurrentDrive + "CFG#OB" + board + "_Current|PRM#OB" + board + "_Identification|ATB#OB" + board + "_";
                string name = topology.GetAttribute(optionBoard + "Name")?.AsString();
                if (!string.IsNullOrEmpty(name))
                {
                    DeviceStructure card = Card(name, "Option Board " + board, "Option Board " + board);
                    card.Reference = topology.GetAttribute(optionBoard + "Reference")?.AsString();
                    structure.Add(card);
                }
            }
            return structure;
        }

        private DeviceStructure Card(string card, string info, string fieldbus)
        {
            return new DeviceStructure
            {
                Card = card,
                Reference = Drive(info + " Info.Reference"),
                SerialNumber = Drive(info + " Info.SerialNumber"),
                Version = Drive(info + " Info.Version"),
                FieldBus = fieldbus == null ? null : Drive(fieldbus + " Fieldbus"),
                Address = fieldbus == null ? null : Drive(fieldbus + " Fieldbus Address")
            };
        }

        private string Drive(string attribute)
        {
            return topology?.GetAttribute(DriveIdentification + attribute)?.AsString();
        }

        private static IParametersManagerPort Port(IKernel kernel, string brick)
        {
            return kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + brick)?.parameterManagerPort;
        }
    }
}
