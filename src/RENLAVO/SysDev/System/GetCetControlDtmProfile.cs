/*
 * Keeps an active profile id in memory and lets callers get or set it. DecodeParameters stores a
 * sub-action and optional content from a nested array in the first argument. ExecuteService reads
 * those fields rather than its own parameters and switches on the sub-action. A get builds a small
 * XML reply holding the id, a set parses the id out of supplied XML and answers "true", and an
 * unknown sub-action yields an empty string.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev;
using RENLAVO.SysDev.Architecture;
using Tools.Xml;

namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    public class GetCetControlDtmProfile : InputService
    {
        private string subAction;
        private string setprofileContent;
        /// <summary>
        /// Reported by a get until a set replaces it; held only in this instance.
        /// </summary>
        private string activeProfile = "1";

        public GetCetControlDtmProfile(DeviceBrick serviceOwner)
          : base("CetControlDtmProfile", serviceOwner)
        {
        }

        #region Service/set methods (decoding and executing)

        /// <summary>
        /// For example { new object[] { "SetActiveProfile", xml } } fills both fields, while a
        /// first argument that is not an object[] leaves both empty, so no case matches.
        /// </summary>
        protected override object[] DecodeParameters(object[] parameters)
        {
            subAction = string.Empty;
            setprofileContent = string.Empty;
            if ((parameters != null) && (parameters.Length > 0))
            {
                object[] pms;
                if ((pms = (parameters[0] as object[])) != null)
                {
                    if (pms.Length > 0)
                        subAction = pms[0] as string;

                    if (pms.Length > 1)
                        setprofileContent = pms[1] as string;
                }
            }

            // The decoded values travel through the fields, so this array is never consulted.
            return new object[0];
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            string resultContent = string.Empty;
            switch (subAction)
            {
                case "GetActiveProfile":
                    resultContent = GetGetActiveProfile();
                    break;
                case "SetActiveProfile":
                    resultContent = SetActiveProfile(setprofileContent);
                    break;
            }

            return new object[] { resultContent };
        }

        private string GetGetActiveProfile()
        {
            KeyValuePair<string, string> schemaAttributekv = new KeyValuePair<string, string>("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            StringBuilder sb = new StringBuilder();
            // Output is gathered in sb and returned as one string after CloseBuffer.
            XmlWriter xw = Writing.CreateXmlWriter(false, false, sb);
            Writing.StartBuffer(xw, "CetControlActiveProfile",null, new KeyValuePair<string, string>[] { schemaAttributekv });
            xw.WriteStartElement("ActiveProfile");
            {
                xw.WriteStartElement("Profile");
                // Written as ActiveProfile containing a single Profile element whose id attribute
                // is the stored value.
                xw.WriteAttributeString("id", activeProfile);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
            Writing.CloseBuffer(xw);

            return sb.ToString();
        }

        private string SetActiveProfile(string profileContent)
        {
            using (XmlReader reader = Reading.CreateXmlReader(profileContent, true, true, true))
            {
                // The id is taken from the first Profile element after the first ActiveProfile
                // element in the supplied content.
                reader.ReadToFollowing("ActiveProfile");
                reader.ReadToFollowing("Profile");
                activeProfile = reader.GetAttribute("id");
            }

            // The reply is "true" whenever parsing does not throw.
            return "true";
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            return parameters;
        }
        #endregion
    }
}
