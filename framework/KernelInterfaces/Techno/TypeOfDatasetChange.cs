using System;

namespace KernelInterfaces.Techno
{
    /// <summary>
    /// Kinds of change a dataset (a parameter file, an Ethernet configuration, the whole device
    /// configuration) went through. Flags: results of several checks are OR-ed together. The
    /// no-change names all stand for 0.
    /// </summary>
    [Flags]
    public enum TypeOfDatasetChange
    {
        NoChange = 0,
        None = NoChange,
        NONE = NoChange,
        NO_CHANGE = NoChange,
        NoModification = NoChange,
        TpgOk = NoChange,
        ConfigurationChanged = 1,
        MODIFIED = ConfigurationChanged,
        ParameterValue = 1 << 1,
        Parameter = 1 << 2,
        MultipleParameterModification = 1 << 3,
        ConfigurationParameterChange = 1 << 4,
        InternalParameterChange = 1 << 5,
        CommunicationParameterConfiguration = 1 << 6,
        EthernetParameterChanges = 1 << 7,
        IO_SCAN_CUSTOM_CHANGED = 1 << 8,
        AssemblyMappingChange = 1 << 9,
        IoVariableLayoutChange = 1 << 10,
        IoVariableTagRename = 1 << 11,
        ProcessImageLayoutChange = 1 << 12,
        ProcessImagesizeChange = 1 << 13,
        RampUpload = 1 << 14,
        Download = 1 << 15,
        Memory = 1 << 16,
        DatasetPartial = 1 << 17,
        CaptionData = 1 << 18,
        ValueData = 1 << 19
    }
}
