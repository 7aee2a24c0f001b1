using System.Collections.Generic;
using System.Xml;

namespace TechnologicalKernel.Communication.Protocols
{
    /// <summary>
    /// Converts one protocol's buffers between the internal (PS3) requests of the architecture
    /// layer and the FDT communication documents of the frame's channel.
    /// </summary>
    internal interface IProtocolConvertor
    {
        /// <summary>The protocol's id (its FDT bus category).</summary>
        string GetManagedProtocolId();

        string FromPS3DeviceIdentificationToFdt(string ps3DeviceIdentification);

        string ToFdtConnectionRequest(XmlReader ps3ComRequest);

        string ToPs3ConnectionResponse(XmlReader fdtComResponse);

        string ToFdtTransactionRequest(XmlReader ps3ComRequest);

        string ToPs3TransactionResponse(XmlReader fdtComResponse);

        string ToFdtDisconnectionRequest(XmlReader ps3DisconnectRequest);

        string ToPs3DisconnectionResponse(XmlReader fdtComResponse);

        string ToAbortRequest(XmlReader ps3Request);

        /// <summary>Writes the protocol's BusInformation into the FDT parameter document.</summary>
        void AppendConnectionInfo(XmlWriter outputWriter, XmlReader ps3Information);

        /// <summary>The BusInformation the frame set, to the PS3 connection information.</summary>
        string ToPs3ConnectionInfo(XmlReader fdtConnectionInfo);

        bool SupportsProcessChannel();

        void AppendChannelReference(XmlWriter writer);

        /// <summary>The process channels: channel id to channel class type.</summary>
        Dictionary<string, string> GetChannels();

        string GetBasicChannelParameter(string channelId);
    }
}
