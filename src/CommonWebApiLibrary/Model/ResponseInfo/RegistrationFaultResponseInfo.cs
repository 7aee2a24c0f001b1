/*
 * Gives the same code-and-description fault two shapes, one read by XmlSerializer and one by JSON.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace CommonWebApiLibrary.Model.ResponseInfo
{
    /// <summary>
    /// XmlSerializer rejects a document whose root element is not fault in exactly this namespace.
    /// </summary>
    [XmlRoot(ElementName = "fault", Namespace = "http://www.zallanex-electric.com/ifw/common/message/Fault/v1")]
    public class RegistrationXmlFaultResponseInfo
    {
        [XmlElement(ElementName = "code")]
        public string Code { get; set; }

        [XmlElement(ElementName = "description")]
        public string Description { get; set; }
    }

    public class RegistrationJsonFaultResponseInfo
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
