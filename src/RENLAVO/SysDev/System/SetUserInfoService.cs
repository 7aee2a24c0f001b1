/*
 * Receives user and project information as an XML string and writes it into the system device's
 * extra-data parameters. DecodeParameters does all the work. It looks up the UserInformation and
 * ProjectInformation parameters, loads the XML and, when the data folder is on disk, validates it
 * against a schema. It then copies each SetUserInfoArgs attribute into the matching parameter
 * attribute. ExecuteService adds no work and yields true, and EncodeResult turns its first element
 * into a SetUserInfoRet XML reply.
 */
namespace RENLAVO.SysDev.System
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Xml;
    using global::System.Xml.Schema;

    using RENLAVO.FM;
    using RENLAVO.SysDev.Architecture;

    using ParametersManager.Architecture;

    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;
    using Tools.Xml;

    [DefaultService(true)]
    internal class SetUserInfoService : InputService
    {
        #region Properties

        /// <summary>
        /// Relative path resolved through kernel.GetFullAbsoluteDataPath; it is used only when the
        /// data folder is not zipped.
        /// </summary>
        private const string _SERVICE_SCHEMA_FILE =
                            @".\data\Schemas\DtmFmk\Interface_DD_TL\DDTechnoInt\Services\Internal\App\SetUserInfoArgs.xsd";

        /// <summary>
        /// XPath expressions that each select one attribute of the SetUserInfoArgs root element.
        /// projectName, userName and userLevel are required for any update; the others are
        /// optional.
        /// </summary>
        private const string _SetUserInfoArgsLoginTimeAttribute =
                            "./SetUserInfoArgs/@loginTime";

        private const string _SetUserInfoArgsAdministratorAttribute =
                    "./SetUserInfoArgs/@administrator";

        private const string _SetUserInfoArgsProjectNameAttribute =
                    "./SetUserInfoArgs/@projectName";

        private const string _SetUserInfoArgsUserNameAttribute =
                    "./SetUserInfoArgs/@userName";

        private const string _SetUserInfoArgsUserLevelAttribute =
                    "./SetUserInfoArgs/@userLevel";

        private const string _SetUserInfoArgsOemServiceAttribute =
                    "./SetUserInfoArgs/@oemService";

        private const string _SetUserInfoArgsLoginLocationAttribute =
            "./SetUserInfoArgs/@loginLocation";

        // SetUserInfoServiceRet
        private const string _SuccessAttributeName =
                     "successed";

        /// <summary>
        /// Root element of the reply; its result attribute is named by _SuccessAttributeName.
        /// </summary>
        private const string _SetUserInfoRetNodeName =
                     "SetUserInfoRet";

        private readonly SystemDeviceBrick systemDevice;
        #endregion


        #region ctor

        public SetUserInfoService(DeviceBrick serviceOwner)
            : base("SetUserInfo", serviceOwner)
        {
            // Direct cast, so an owner of another DeviceBrick type throws InvalidCastException at
            // construction.
            this.systemDevice = (SystemDeviceBrick)serviceOwner;
        }

        #endregion


        #region IService Members
        protected override object[] DecodeParameters(object[] parameters)
        {
            // Both parameters and all seven attribute handles are looked up before the XML is
            // read, on every call.
            ParametersManager.Valorizations.Parameters.IParameter parmUserInfo =
                this.systemDevice.extraDataParametersManager.GetElement(
                    "MDL#Environment|CFG#ProjectInformation|PRM#UserInformation") as ParametersManager.Valorizations.Parameters.IParameter;

            ParametersManager.Valorizations.Parameters.IParameter parmProjectInfo =
                this.systemDevice.extraDataParametersManager.GetElement(
                    "MDL#Environment|CFG#ProjectInformation|PRM#ProjectInformation") as ParametersManager.Valorizations.Parameters.IParameter;

            ParametersManager.Valorizations.Attributes.IAttribute attUserLevel =
                parmUserInfo.GetAttribute("UserLevel");
            ParametersManager.Valorizations.Attributes.IAttribute attUserName =
                parmUserInfo.GetAttribute("UserName");
            ParametersManager.Valorizations.Attributes.IAttribute attIsAdministrator =
                parmUserInfo.GetAttribute("IsAdministrator");
            ParametersManager.Valorizations.Attributes.IAttribute attHasOemRights =
                parmUserInfo.GetAttribute("HasOEMRights");
            ParametersManager.Valorizations.Attributes.IAttribute attLoginLocation =
                parmProjectInfo.GetAttribute("LoginLocation");

            ParametersManager.Valorizations.Attributes.IAttribute attLoginTime =
                parmProjectInfo.GetAttribute("LoginTime");
            ParametersManager.Valorizations.Attributes.IAttribute attProjectName =
                parmProjectInfo.GetAttribute("ProjectName");

            XmlDocument xmlDoc = new XmlDocument();
            // A null XmlResolver stops LoadXml from fetching external DTDs or entities that the
            // input refers to.
            xmlDoc.XmlResolver = null;
            // parameters[0] must be the XML text: a non-string throws InvalidCastException, and
            // malformed XML throws XmlException from LoadXml.
            string encodedParameters = (string)parameters[0];
            xmlDoc.LoadXml(encodedParameters);

            // With a zipped data folder the document is used without validation. Validation
            // failures go to InputService._OnSchemaValidationFailed.
            if (systemDevice != null && !this.kernel.FilesManager.DataFolderZipped)
            {
                xmlDoc.Schemas.Add(
                    null,
                    this.kernel.GetFullAbsoluteDataPath(null, _SERVICE_SCHEMA_FILE));

                xmlDoc.Validate(
                    new global::System.Xml.Schema.ValidationEventHandler(InputService._OnSchemaValidationFailed));
            }

            XmlAttribute projectNameNode =
                xmlDoc.SelectSingleNode(_SetUserInfoArgsProjectNameAttribute) as XmlAttribute;
            XmlAttribute userNameNode =
                xmlDoc.SelectSingleNode(_SetUserInfoArgsUserNameAttribute) as XmlAttribute;
            XmlAttribute userLevelNode =
                xmlDoc.SelectSingleNode(_SetUserInfoArgsUserLevelAttribute) as XmlAttribute;

            // All three required attributes must be present. If any one is missing, no parameter
            // attribute is changed, including the optional ones.
            if ((null != projectNameNode) &&
                (null != userNameNode) &&
                (null != userLevelNode))
            {
                XmlAttribute loginTimeNode =
                    xmlDoc.SelectSingleNode(_SetUserInfoArgsLoginTimeAttribute) as XmlAttribute;
                if (null != loginTimeNode)
                {
                    // Each ChangeFromString call receives this service and the raw attribute text;
                    // any conversion of the text is left to the attribute.
                    attLoginTime.ChangeFromString(this, loginTimeNode.Value);
                }

                XmlAttribute administratorNode =
                      xmlDoc.SelectSingleNode(_SetUserInfoArgsAdministratorAttribute) as XmlAttribute;
                if (null != administratorNode)
                {
                    attIsAdministrator.ChangeFromString(this, administratorNode.Value);
                }

                // The required values are written after loginTime and administrator and before
                // oemService and loginLocation.
                attProjectName.ChangeFromString(this, projectNameNode.Value);
                attUserName.ChangeFromString(this, userNameNode.Value);
                attUserLevel.ChangeFromString(this, userLevelNode.Value);

                XmlAttribute oemServiceNode =
                    xmlDoc.SelectSingleNode(_SetUserInfoArgsOemServiceAttribute) as XmlAttribute;
                if (null != oemServiceNode)
                {
                    attHasOemRights.ChangeFromString(this, oemServiceNode.Value);
                }

                XmlAttribute loginLocationNode =
                    xmlDoc.SelectSingleNode(_SetUserInfoArgsLoginLocationAttribute) as XmlAttribute;
                if (null != loginLocationNode)
                {
                    attLoginLocation.ChangeFromString(this, loginLocationNode.Value);
                }
            }

            // No decoded values are handed on; the parameter writes above are the whole effect.
            return new object[] {
                };
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            // Reports success whatever DecodeParameters found.
            return new object[] { true };
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlDeclaration;
            /*Résultat de l'Execution du service"SetUserInfoServices"*/
            //<?xml version="1.0" encoding="utf-8" ?>
            //<SetUserInfoRet successed="false">
            //</SetUserInfoRet>
            xmlDeclaration = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, null, null);
            xmlDoc.AppendChild(xmlDeclaration);

            XmlElement nodeRoot = xmlDoc.CreateElement(_SetUserInfoRetNodeName);
            // Convert.ToString gives "True" or "False", and ToLower makes it "true" or "false". A
            // true result therefore yields a SetUserInfoRet element with successed="true".
            nodeRoot.SetAttribute(_SuccessAttributeName,
                Convert.ToString(parameters[0], global::System.Globalization.CultureInfo.InvariantCulture).ToLower());

            xmlDoc.AppendChild(nodeRoot);


            // InnerXml includes the declaration node, so the reply string starts with it.
            return new object[] { xmlDoc.InnerXml };
        }
        #endregion
    }
}
