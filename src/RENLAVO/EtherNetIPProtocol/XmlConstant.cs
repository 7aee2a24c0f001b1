/*
 * Names shared with the XML message formats. They cover relative paths to the XSD schemas for the
 * abort, connect, disconnect and read-device-identification requests and responses, root element
 * names for the first three message pairs, and attribute names. The request classes in this
 * document write the same names as literals rather than through these constants.
 */
namespace RENLAVO.EtherNetIPProtocol
{
    internal static class XmlConstant
    {
        /// <summary>
        /// The schema paths are relative and use backslash separators, so they resolve against the
        /// current working directory. Each sits under a folder named with the same identifier as
        /// ETHERNETIP_ID.
        /// </summary>
        public const string _SCHEMA_PATH_TK_ABORT_REQUEST = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\EIPAbortRequest.xsd";
        public const string _SCHEMA_PATH_TK_ABORT_RESPONSE = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\EIPAbortResponse.xsd";

        public const string _SCHEMA_PATH_TK_CONNECT_REQUEST = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\EIPConnectRequest.xsd";
        public const string _SCHEMA_PATH_TK_CONNECT_RESPONSE = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\EIPConnectResponse.xsd";

        public const string _SCHEMA_PATH_TK_DISCONNECT_REQUEST = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\EIPDisconnectRequest.xsd";
        public const string _SCHEMA_PATH_TK_DISCONNECT_RESPONSE = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\EIPDisconnectResponse.xsd";

        /// <summary>
        /// Unlike the other schemas, the device identification schemas use an MB prefix rather than
        /// EIP.
        /// </summary>
        public const string _SCHEMA_PATH_TK_READ_DEVICE_IDENTIFICATION_REQUEST = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\MBReadDeviceIdentificationRequest.xsd";
        public const string _SCHEMA_PATH_TK_READ_DEVICE_IDENTIFICATION_RESPONSE = ".\\data\\Schemas\\DtmFmk\\Interface_DD_TL\\DDTechnoInt\\Services\\External\\Comm\\6cd80f51-019d-4e60-aeac-b10144943b4b\\MBReadDeviceIdentificationResponse.xsd";

        /// <summary>
        /// The request roots and the connect and disconnect response roots match the names that the
        /// request classes pass to StartBuffer and ReadToFollowing.
        /// </summary>
        public const string _ROOT_XML_ABORT_REQUEST = "EIPAbortRequest";
        public const string _ROOT_XML_ABORT_RESPONSE = "EIPAbortResponse";

        public const string _ROOT_XML_CONNECT_REQUEST = "EIPConnectRequest";
        public const string _ROOT_XML_CONNECT_RESPONSE = "EIPConnectResponse";

        public const string _ROOT_XML_DISCONNECT_REQUEST = "EIPDisconnectRequest";
        public const string _ROOT_XML_DISCONNECT_RESPONSE = "EIPDisconnectResponse";

        /// <summary>
        /// communicationReference, extendedIdentifier and timeOut are the attribute names written
        /// by the request classes in this document.
        /// </summary>
        public const string _ATTRIBUTE_XML_COMMUNICATION_REFERENCE = "communicationReference";
        public const string _ATTRIBUTE_XML_EXTENDED_ID = "extendedIdentifier";
        public const string _ATTRIBUTE_XML_COMMUNICATION_ID = "communicationId";
        public const string _ATTRIBUTE_XML_START_ADDRESS = "startAddress";
        public const string _ATTRIBUTE_XML_ADDRESS = "address";
        public const string _ATTRIBUTE_XML_OUTPUT_ADDRESS = "outputAddress";
        public const string _ATTRIBUTE_XML_TIMEOUT = "timeOut";
        public const string _ATTRIBUTE_XML_RETRY_NUMBER = "retryNumber";
        public const string _ATTRIBUTE_XML_PRIVATE_REQUEST = "privateRequest";
        public const string _ATTRIBUTE_XML_VALUE = "value";
    }
}
