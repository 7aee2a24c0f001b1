using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

[GeneratedCode("xsd", "2.0.50727.3038")]
[Serializable()]
[XmlType(AnonymousType = true)]
public enum CetControlDownloadDataDownloadInfoStreamMimetype
{
    [XmlEnum("application/base64")]
    applicationbase64,
}
