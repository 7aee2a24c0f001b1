/*
 * Signs and verifies XML and JSON configuration files with an RSA key that is decrypted, on each
 * request, through a certificate persistence manager pointed at the executing assembly's folder.
 * DoExecute first calls Initialize to load the key into the shared fields, then dispatches on a
 * command string in the first argument and wraps the chosen operation's boolean in a one-element
 * array. XML files receive an enveloped XML-DSig signature appended to the root element. JSON
 * files receive a base64 RSA signature over the SHA-256 hash of the object's text without its
 * "Signature" property, stored back under that property. An unsigned file passes verification only
 * if the user confirms a warning dialog.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Synchronous service whose commands are reached only through DoExecute; callers pass the
    /// command name first and the operation's inputs after it.
    /// </summary>
    public class SignAndVerifyDocumentService : ArchitectureLayer.Services.SynchronousService
    {
        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="SignAndVerifyDocumentService"/> class.
        /// </summary>
        /// <param name="serviceOwner"> The service owner.</param>
        public SignAndVerifyDocumentService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner)
          : base(_ServiceID, (ArchitectureLayer.Services.IServiceOwner)serviceOwner) { }
        #endregion

        #region FIELDS & PROPERTIES

        /// <summary>
        /// XML text of the RSA key returned by DecryptEssentialsKey; empty when no key could be
        /// obtained.
        /// </summary>
        private string _KeyXml;
        /// <summary>
        /// Points at _RsaAlg once a key string has loaded; stays null otherwise, which makes the
        /// signing methods refuse. It is never reset, so a key loaded by an earlier request remains
        /// in place.
        /// </summary>
        private RSA _Key;
        private const string _ServiceID = "SignAndVerifyDocumentService";
        private readonly string _Signature = "Signature";
        /// <summary>
        /// Key container created with the object; FromXmlString replaces its key. The JSON methods
        /// call it directly instead of going through _Key.
        /// </summary>
        private readonly RSACryptoServiceProvider _RsaAlg = new RSACryptoServiceProvider(2048);
        /// <summary>
        /// Identifier handed to the persistence manager for both initialization and decryption;
        /// derived classes can assign it.
        /// </summary>
        protected string _Identifier = string.Empty;
        #endregion

        #region SERVICE REQUEST

        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <param name="arguments"> The arguments.</param>
        /// <returns> The result of the service.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Runs before every command, so the key is decrypted and reloaded on each request.
            Initialize();
            object[] result = null;
            if (arguments != null && arguments.Length > 0)
            {

                // A first argument that is not a string becomes null, matches no case, and the
                // method returns null.
                switch (arguments[0] as string)
                {
                    case "SignXmlConfigFile":
                        // Expects the command, an XmlDocument and a target path; an argument of
                        // another type becomes null, and signing then reports false.
                        if (arguments.Length == 3)
                        {
                            XmlDocument xmlDocument = arguments[1] as XmlDocument; // Ensure correct type
                            string filePath = arguments[2] as string;

                            bool isSigned = SignXmlConfigFile(xmlDocument, filePath);
                            result = new object[] { isSigned };
                        }
                        break;

                    case "VerifyXmlConfigFile":
                        if (arguments.Length == 2)
                        {
                            string filePath = arguments[1] as string;

                            // VerifyXmlConfigFile yields only true or false, so the boxed value is
                            // never null.
                            bool? isValidXml = VerifyXmlConfigFile(filePath);
                            result = new object[] { isValidXml };
                        }
                        break;

                    case "SignJsonConfigFile":
                        if (arguments.Length == 2)
                        {
                            string path = arguments[1] as string;

                            bool isValidJson = SignJsonFile(path);
                            result = new object[] { isValidJson };
                        }
                        break;

                    case "VerifyJsonConfigFile":
                        if (arguments.Length == 2)
                        {
                            string filePath = arguments[1] as string;

                            bool isValidJson = VerifyJsonConfigFile(filePath);
                            result = new object[] { isValidJson };
                        }
                        break;
                }
            }

            // Null when arguments are missing, the command is unknown, or the argument count does
            // not match the command.
            return result;
        }

        private void Initialize()
        {
            // The key material is looked up relative to the folder that holds the executing
            // assembly.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _KeyXml = DecryptEssentialsKey(path);
            if (!string.IsNullOrEmpty(_KeyXml))
            {
                // Replaces the key pair in _RsaAlg; key XML that cannot be parsed throws here,
                // outside any catch, and the exception leaves DoExecute.
                _RsaAlg.FromXmlString(_KeyXml);
                _Key = _RsaAlg;
            }
        }
        /// <summary>
        /// Returns the decrypted key bytes decoded as UTF-8, or an empty string if initialization
        /// reports false, no bytes come back, or any call throws.
        /// </summary>
        private string DecryptEssentialsKey(string certPath)
        {
            string result = string.Empty;
            try
            {
                DD.CertificateManager.PersistenceManagement.CertificatePersistenceManager IPersistenceManager =
                    new DD.CertificateManager.PersistenceManagement.CertificatePersistenceManager();
                // The manager's initialization result goes through Convert.ToBoolean before the
                // decryption call is attempted.
                if (Convert.ToBoolean(IPersistenceManager.Initialize(_Identifier, certPath)))
                {
                    byte[] decryptedKey = IPersistenceManager.DecryptDTMEssentialKey(certPath, _Identifier);
                    if (decryptedKey != null)
                    {
                        return result = Encoding.UTF8.GetString(decryptedKey, 0, decryptedKey.Length);
                    }
                }
            }
            catch (Exception e)
            {

            }
            return result;
        }


        private bool SignXmlConfigFile(XmlDocument xmlDocument, string filePath)
        {
            bool signed = false;
            try
            {
                if (xmlDocument != null)
                {
                    xmlDocument.PreserveWhitespace = false;


                    // With no key the document is still saved unsigned, and the method reports
                    // false.
                    if (_Key != null)
                    {

                        // Sign the XML document.
                        SignedXml signedXml = new SignedXml(xmlDocument);
                        signedXml.SigningKey = _Key;
                        // Reference the whole document.
                        Reference reference = new Reference();
                        // An empty URI makes the reference cover the whole document.
                        reference.Uri = "";

                        // Add an enveloped transformation to the reference.
                        XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                        // The enveloped transform leaves the Signature element out of the digest,
                        // so appending it after signing does not break verification.
                        reference.AddTransform(env);

                        // Add the reference to the SignedXml object.
                        signedXml.AddReference(reference);

                        // Compute the signature.
                        signedXml.ComputeSignature();

                        // Get the XML representation of the signature and save
                        // it to an XmlElement object.
                        XmlElement xmlDigitalSignature = signedXml.GetXml();

                        // Add the element to the XML document.
                        if (xmlDocument.DocumentElement != null)
                        {
                            // ImportNode is needed because GetXml builds the element for a
                            // different owner document. A document without a root element gets no
                            // signature, even though one was computed.
                            xmlDocument.DocumentElement.AppendChild(
                                xmlDocument.ImportNode(xmlDigitalSignature, true));

                        }
                        // A leading XML declaration is dropped, so the saved file starts directly
                        // with its first node after the declaration.
                        if (xmlDocument.FirstChild is XmlDeclaration)
                        {
                            xmlDocument.RemoveChild(xmlDocument.FirstChild);
                        }
                    }

                    // Overwrites filePath; any failure here falls into the catch and the method
                    // returns false.
                    xmlDocument.Save(filePath);
                }


                // True only when a document and a key were both present and nothing threw.
                signed = xmlDocument != null && _Key != null;
            }
            catch (Exception e)
            {
                
            }
            return signed;
        }
        /// <summary>
        /// Returns false for a missing or unloadable file, a bad signature, or a declined dialog.
        /// </summary>
        private bool? VerifyXmlConfigFile(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the file
                // loads.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(filePath);
                bool? result = VerifySignature(xmlDocument);
                // Equals(true) turns any non-true value into false.
                return result.Equals(true);
            }
            catch (Exception e)
            {
                return false;
            }
        }

        private bool? VerifySignature(XmlDocument xmlDocument)
        {
            try
            {
                SignedXml signedXml = new SignedXml(xmlDocument);

                // Only the first element whose tag name is "Signature" is checked; others are
                // ignored.
                XmlNodeList nodeList = xmlDocument.GetElementsByTagName(_Signature);

                if (nodeList.Count > 0)
                {
                    signedXml.LoadXml((XmlElement)nodeList[0]);

                    // If no key has loaded, CheckSignature throws ArgumentNullException and the
                    // catch returns false.
                    return signedXml.CheckSignature(_Key);
                    
                }
              // A document without a Signature element is accepted only on the user's Yes.
              return AskUserConfirmationOnOpeningNonSecuredFile();
            }
            catch (Exception e)
            {
                return false;
            }
        }

        private bool SignJsonFile(string filePath)
        {
            try
            {
                if (_Key == null)
                {
                    return false;
                }
                var json = File.ReadAllText(filePath);
                JObject jsonObject = JObject.Parse(json);

                // Removing any previous signature ensures that the hashed content matches what
                // verification later hashes after its own removal.
                jsonObject.Remove(_Signature);
                // Both signing and verifying hash the text produced by JObject.ToString, not the
                // raw file bytes. Formatting or whitespace edits therefore do not affect the
                // result, but changing a property value does.
                string jsonWithoutSign = jsonObject.ToString();
                byte[] jsonBytes = Encoding.UTF8.GetBytes(jsonWithoutSign);

                using (SHA256 shaM = SHA256.Create())
                {
                    byte[] hash = shaM.ComputeHash(jsonBytes);
                    // The SHA-256 OID tells SignHash which hash algorithm produced the 32-byte
                    // digest.
                    string signature = Convert.ToBase64String(
                        _RsaAlg.SignHash(hash, CryptoConfig.MapNameToOID("SHA256")));
                    // The signature is added only after hashing, as a new property.
                    jsonObject[_Signature] = signature;
                    // Convert back to string with Signature
                    string jsonWithSign = jsonObject.ToString();
                    // Save the updated JSON back to a file
                    File.WriteAllText(filePath, jsonWithSign);
                    return true;
                }
            }
            catch (Exception e)
            {

                // Read, parse or write errors return false; failures before WriteAllText leave the
                // file untouched.
                return false;
            }
        }
        private bool VerifyJsonConfigFile(string filePath)
        {

            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }
                var json = File.ReadAllText(filePath);
                JObject jsonObject = JObject.Parse(json);

                // Yields null when the property is absent or null, which leads to the confirmation
                // dialog below.
                string sign = jsonObject[_Signature]?.Value<string>();

                if (!string.IsNullOrEmpty(sign))
                {
                    jsonObject.Remove(_Signature);
                    string jsonWithoutSign = jsonObject.ToString();
                    // Text that is not valid base64 throws FormatException, and the catch returns
                    // false.
                    byte[] signature = Convert.FromBase64String(sign);
                    byte[] jsonByte = Encoding.UTF8.GetBytes(jsonWithoutSign);
                    using (SHA256 shaM = SHA256.Create())
                    {
                        var hash = shaM.ComputeHash(jsonByte);
                        // Verifies against the hash of the re-serialized object without the
                        // signature, which is the same form the signing method hashed.
                        return _RsaAlg.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA256"), signature);
                    }
                }
                return AskUserConfirmationOnOpeningNonSecuredJsonFile();
            }
            catch (Exception e)
            {

                return false;
            }
        }

        /// <summary>
        /// Shows a Yes/No warning dialog and returns true only for Yes. It has no catch of its own,
        /// so errors are caught by VerifySignature and become false.
        /// </summary>
        private bool AskUserConfirmationOnOpeningNonSecuredFile()
        {
            ScopeGUI.Services.DialogService.SetResource(kernel);
            var warningMessage = new List<string>
            {
                Properties.Resources.Message_FileIntegritySecurityConfirmation ?? "",
            };

            return ScopeGUI.Services.DialogService.DisplayMessageDialogBox(
                new RENLAVO.FM.MsgConf(FM.MsgIco.Exclamation, FM.MsgStyle.YesNo, FM.MsgBt.Yes, Properties.Resources.Message_Title_Warning),
                kernel,
                warningMessage) == FM.MsgBt.Yes;

        }

        /// <summary>
        /// Shows a confirm/cancel safety warning through a functions manager brick and returns true
        /// only on confirmation; any exception leaves the result false.
        /// </summary>
        private bool AskUserConfirmationOnOpeningNonSecuredJsonFile()
        {
                bool userIsOk = false;
                try
                {
                FM.Architecture.SafetyParams ap = new FM.Architecture.SafetyParams(
                    FM.Architecture.SafetyParams.eSafetyType.Warning,
                    Properties.Resources.Message_Title_Warning,
                    FM.Architecture.SafetyParams.ePopupButtonType.Confirm_Cancel,
                    Properties.Resources.Message_StatementOfHazard,
                    Properties.Resources.Message_StatementOfAvoidance,
                    Properties.Resources.Message_StatementOfConsequence,
                    Properties.Resources.Message_StatementOfUserAction
                    );
                // The null-conditional chain gives a null brick when kernel or its provider is
                // missing, so no dialog opens and the result stays false.
                FM.Architecture.FunctionsManagerBrick FMBrick =
                                     kernel?.ElementsProvider?.GetElement<FM.Architecture.FunctionsManagerBrick>(kernel?.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions");
                object[] rVal = FMBrick?.DisplayComplexDialogBoxNoBorder("SafetyWarningDialogId", ap);
                if (rVal != null && rVal.Length > 0)
                {
                    // Only an int value of 1 in the first returned slot counts as confirmation;
                    // any other value or type is treated as refusal.
                    if (rVal[0] is int result)
                    {
                        if (result == 1)
                        {
                            userIsOk = true;
                        }
                    }
                }                    
            }
                catch (Exception e)
                {

                }       
            return userIsOk;
        }
        #endregion
    }
}
