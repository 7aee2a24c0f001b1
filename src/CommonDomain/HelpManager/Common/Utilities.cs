using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Globalization;

namespace CommonDomain.HelpManager.Common
{
    public static class Utilities
    {
        /// <summary>
        /// Looks up the lower-cased extension, such as ".txt", under HKEY_CLASSES_ROOT and returns
        /// its "Content Type" value, falling back to the default when the key or value is absent.
        /// </summary>
        public static string GetMimeTypes(string Filename)
        {
            //default return mime type
            string mimeType = "application/octetstream";

            //get FileExtension from the FileName
            string extension = Path.GetExtension(Filename).ToLower(CultureInfo.CurrentCulture);

            //using FileExtension get the registry key (mime types stored in registry under ClassesRoot)
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(extension);

            //then get mime type from registry entry
            if (regKey != null && regKey.GetValue("Content Type") != null)
                mimeType = regKey.GetValue("Content Type").ToString();

            //return the mime type
            return mimeType;
        }
        /// <summary>
        /// Method to get the file extension, accepts file name as input and returns file extension as output
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string GetFileExtension(string FileName)
        {
            // The leading dot is stripped, so "Report.PDF" gives "pdf" and a name without an
            // extension gives an empty string.
            return Path.GetExtension(FileName).ToLower(CultureInfo.CurrentCulture).Trim(new char[] { '.' });
        }
        /// <summary>
        /// Validates the specified XML file against the specified schema.
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <param name="schemaPath"></param>
        private static void ValidateXML(string xmlPath, string schemaPath)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            doc.XmlResolver = null;

            FileInfo fSchema = new FileInfo(schemaPath);

            FileInfo f = new FileInfo(xmlPath);

            doc.Load(f.FullName);

            ValidationEventHandler eventHandler =
                   new ValidationEventHandler(ValidationHandler);

            XmlSchemaSet xmlSchemas = new XmlSchemaSet();
            // A null namespace makes the set take the target namespace declared inside the schema
            // file.
            xmlSchemas.Add(null, fSchema.FullName);

            //attach the schema to the document
            doc.Schemas.Add(xmlSchemas);

            doc.Validate(eventHandler);
        }

        /// <summary>
        /// Validations the error display.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="vargs">The vargs.</param>
        public static void ValidationHandler(
            object sender,
            ValidationEventArgs vargs)
        {
            // Throwing here stops Validate at the first schema error, so callers see only that one
            // message as an XmlSchemaException.
            throw new XmlSchemaException(vargs.Message);
        }
    }
}
