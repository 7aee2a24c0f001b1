using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <summary>
/// root element of the control download data
/// </summary>
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
[XmlRoot(Namespace = "", IsNullable = false)]
public class CetControlDownloadData
{
    private CetControlDownloadDataDownloadInfo downloadInfoField;
    private decimal versionField;

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public CetControlDownloadDataDownloadInfo DownloadInfo
    {
        get { return downloadInfoField; }
        set { downloadInfoField = value; }
    }

    [XmlAttribute]
    public decimal version
    {
        get { return versionField; }
        set { versionField = value; }
    }
}

/// <summary>
/// download information of the control download data
/// </summary>
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
public class CetControlDownloadDataDownloadInfo
{
    private CetControlDownloadDataDownloadInfoStream streamField;
    private string serviceCodeField;
    private string extendedIdentifierField;
    private CetControlDownloadDataDownloadInfoServiceType serviceTypeField;

    [XmlElement(Form = XmlSchemaForm.Unqualified)]
    public CetControlDownloadDataDownloadInfoStream Stream
    {
        get { return streamField; }
        set { streamField = value; }
    }

    [XmlAttribute]
    public string serviceCode
    {
        get { return serviceCodeField; }
        set { serviceCodeField = value; }
    }

    [XmlAttribute]
    public string extendedIdentifier
    {
        get { return extendedIdentifierField; }
        set { extendedIdentifierField = value; }
    }

    [XmlAttribute]
    public CetControlDownloadDataDownloadInfoServiceType serviceType
    {
        get { return serviceTypeField; }
        set { serviceTypeField = value; }
    }
}

/// <summary>
/// data stream of the download information
/// </summary>
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
public class CetControlDownloadDataDownloadInfoStream
{
    private CetControlDownloadDataDownloadInfoStreamMimetype mimetypeField;
    private string dataStreamField;
    private ulong dataSizeField;

    [XmlAttribute]
    public CetControlDownloadDataDownloadInfoStreamMimetype mimetype
    {
        get { return mimetypeField; }
        set { mimetypeField = value; }
    }

    [XmlAttribute]
    public string dataStream
    {
        get { return dataStreamField; }
        set { dataStreamField = value; }
    }

    [XmlAttribute]
    public ulong dataSize
    {
        get { return dataSizeField; }
        set { dataSizeField = value; }
    }
}
