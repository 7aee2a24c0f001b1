// Build tool, no stand-in (Dtm.csproj, MakeReferenceCatalogues): writes a kernel's reference catalogue,
// the BinaryFormatter file its ReadFirmwareReferenceConfiguration reads, from the catalogue's plain XML
// list. The build compiles it with the catalogue's own model sources under the assembly name Dtm, so
// that the file names the types as Dtm.dll holds them.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

internal static class MakeReferenceCatalogue
{
    /// <summary>Arguments: the XML list, the full name of its root type, the file to write.</summary>
    private static void Main(string[] args)
    {
        object catalogue;
        using (Stream list = File.OpenRead(args[0]))
        {
            catalogue = new XmlSerializer(Type.GetType(args[1], true)).Deserialize(list);
        }
        Directory.CreateDirectory(Path.GetDirectoryName(args[2]));
        using (Stream file = File.Create(args[2]))
        {
            new BinaryFormatter().Serialize(file, catalogue);
        }
    }
}
