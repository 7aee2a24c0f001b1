using System;
using System.Collections.Generic;
using System.Globalization;
using CommonDiagnosticsFileDecoder;

namespace ATS48PlusServicesCommon.EthernetDiagnostics
{
    /// <summary>
    /// The decoding part of the loop: the uploaded diagnostics file is read against the file
    /// structure of the active view (the FDR file through the FDR decoder, which names the drive's
    /// error and status texts), and its text and whole-number values go to the model.
    /// </summary>
    public partial class EthernetDiagnosticsService
    {
        private void Decode(byte[] fileData)
        {
            string structurePath = fileData == null ? null : GetXmlFileStructurePath();
            if (string.IsNullOrEmpty(structurePath))
            {
                return;
            }
            var template = new EthernetDiagFileTemplate();
            template.CreateFileStructureTemplate(structurePath);
            FileDecoder decoder = _fileDecoderName == FdrFileDecoder
                ? new FdrFileDecoder(template.GetFileTemplate(), fileData, _deviceBrick)
                : new FileDecoder(template.GetFileTemplate(), fileData);
            Dictionary<string, object> values = decoder.DecodeFileData();
            if (values == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> item in values)
            {
                if (item.Value is string || item.Value is ushort || item.Value is uint)
                {
                    UpdateModel(item.Key, Convert.ToString(item.Value, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
