/*
 * Loads the brick's configuration and saved project data, then brings derived parameter values
 * back in line. DoLoadConfiguration reads file paths from the configuration XML through
 * SetDllPathFromXml and then creates the parameter manager port. LoadingData loads the saved data
 * with consistency disabled and re-enables it. It then refreshes brick parameters, strips NUL
 * padding from the SNMP community names, updates protection status and enables or disables the
 * configuration services according to the synchronization attribute. The loadingIsInProgress flag
 * tells the catch block in LoadingData whether consistency still has to be restored after a
 * failure.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using RENLAVO.SysDev.Architecture;
using System.Xml.XPath;
using System.IO;

//L'espace de noms du DTM
namespace FortisParametersManager
{
#region Classe du DTM

    public partial class FortisParametersManagerBrick:CommonDtmComponent.CommonDtmParameterManager.DtmParameterManagerBrick
                                                , ArchitectureLayer.Services.IAsynchronousServiceLauncher //Pour brick avec port distant
    {
        #region Méthodes

        /// <summary>
        /// This method is used to update Fdr status.
        /// </summary>
        private void UpdateFdrStatusMessage()
        {
            // The status text is built only when the synchronization attribute reads
            // SynchronizedYes.
            if (synchronizationAtt != null && string.Equals(synchronizationAtt.AsString(), SynchronizedYes))
            {
                if (fds1ValueAttribute != null && fdrStatusAttribute != null && fdr0ValueAttribute != null)
                {
                    // The two displayed values are joined with " : ", so displayed values "A" and
                    // "B" give "A : B".
                    var fdrStatus = fds1ValueAttribute.AsDisplayedValue() + " : " + fdr0ValueAttribute.AsDisplayedValue();
                    fdrStatusAttribute.ChangeFrom(this, fdrStatus);
                }
            }
            else
            {
                // When not synchronized, including when synchronizationAtt is null, the status
                // text is cleared.
                fdrStatusAttribute.ChangeFrom(this, string.Empty);
            }
        }

        /// <summary>
        /// Writes the value into the "Value" attribute of the named parameter in ramConfiguration,
        /// and does nothing if the configuration, the parameter or the attribute is missing.
        /// </summary>
        private void UpdateValueAttribute(string parameterId, ushort value)
        {
            if (ramConfiguration != null)
            {
                var parameter = ramConfiguration.GetParameter(parameterId);
                if (parameter != null)
                {
                    var attribute = parameter.GetAttribute("Value");
                    if (attribute != null)
                    {
                        attribute.ChangeFrom(this, value, true);
                    }
                }
            }
        }

        private void UpdateCommunityNameParameters()
        {
            // Each null-conditional chain yields null when any level is missing, so each of the
            // three community names is cleaned independently of the others.
            var communityNameParamAttribute = deviceModel?.GetConfiguration("SNMPAdvanced")?.GetParameter("GetCommunityName")?.GetAttribute("Value");
            var communityWriteNameParamAttribute = deviceModel?.GetConfiguration("SNMPAdvanced")?.GetParameter("SetCommunityName")?.GetAttribute("Value");
            var communityTrapNameParamAttribute = deviceModel?.GetConfiguration("SNMPAdvanced")?.GetParameter("TrapCommunityName")?.GetAttribute("Value");

            if (communityNameParamAttribute != null)
            {
                string communityNameValue = RemoveInvalidCharacters(communityNameParamAttribute.AsString());
                // The cleaned string is written back into the same attribute it was read from.
                communityNameParamAttribute.ChangeFrom(this, communityNameValue, true);
            }
            if (communityWriteNameParamAttribute != null)
            {
                string communityWriteValue = RemoveInvalidCharacters(communityWriteNameParamAttribute.AsString());
                communityWriteNameParamAttribute.ChangeFrom(this, communityWriteValue, true);
            }
            if (communityTrapNameParamAttribute != null)
            {
                string communityTrapValue = RemoveInvalidCharacters(communityTrapNameParamAttribute.AsString());
                communityTrapNameParamAttribute.ChangeFrom(this, communityTrapValue, true);
            }
        }

        /// <summary>
        /// Keeps one NUL-free segment of the string. "public\0\0" splits into ["public","",""] and
        /// gives "public". "\0abc\0" splits into ["","abc",""] and gives "abc". A string without
        /// NUL is returned unchanged.
        /// </summary>
        private string RemoveInvalidCharacters(string value)
        {
            if (value.Contains("\0"))
            {
                string[] split = value.Split('\0');
                // The value contains at least one NUL, so Split returns at least two elements and
                // split[1] is always in range.
                if (split.Length > 0)
                {
                    if (split[0] != string.Empty)
                    {
                        value = split[0];
                    }
                    else
                    {
                        // Only the second segment is tried, so "\0\0x" gives an empty string.
                        value = split[1];
                    }
                }
            }

            return value;
        }
        #endregion

        #region CommonParametersManager/CommonUserConfigurationManager implmementation

        #region IComponentWithXmlConfiguration Membres

        /// <summary>
        /// This method is used to Load The DTM Data
        /// </summary>
        /// <param name="configDocument">The config document</param>
        protected override void DoLoadConfiguration(XmlDocument configDocument)
        {
            // An exception during loading is passed on, so the kernel does not keep a brick without
            // its paths and port.
            try
            {
                // Load the WinPamDTM configuration
                base.DoLoadConfiguration(configDocument);

                //Recherche et affectation du path de la Dll Ps3Pam
                this.ps3PamDllPath = SetDllPathFromXml(configDocument, Ps3PamDllFileXmlNodeName);
                // Uses the same lookup as the Ps3Pam path, so a missing node leaves the path as an
                // empty string instead of failing the load.
                this.wrapperDllPath = SetDllPathFromXml(configDocument, WrapperDllFileXmlNodeName);
                this.diagnosticEtherFilePath = SetDllPathFromXml(configDocument, DiagnosticEtherFileNodeName);
                
                // The port is created last, after all three paths have been read.
                this.parameterManagerPort = new FortisParametersManagerPort(this, this);
              
            }
            catch (System.Exception)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

    

        /// <summary>
        /// This method is used to Load the ps3PamDll file Path or the wrapperDll path from the xmlConfiguration
        /// </summary>
        /// <param name="configDocument">The configuration document of the DTM</param>
        /// <param name="XmlNodeName">The entered value</param>
        /// <returns>The DllPath</returns>
        protected string SetDllPathFromXml(System.Xml.XmlDocument configDocument, string XmlNodeName)
        {
            // Returns an empty string when the document has no root element, when the node is not
            // found or when any exception is raised during the lookup.
            string DllPath = string.Empty;
            try
            {
                if (configDocument.DocumentElement != null)
                {
                    // The node name is evaluated as an XPath relative to the root element.
                    System.Xml.XmlNode FileNode = configDocument.DocumentElement.SelectSingleNode(XmlNodeName);

                    if (FileNode != null && FileNode.Attributes != null)
                    {
                        // The attribute indexer returns null for a missing attribute, and reading
                        // Value then throws. That exception is swallowed below, so the result
                        // stays empty.
                        DllPath = FileNode.Attributes[OperationsFileXmlAttributeName].Value;
                    }
                }

            }
            catch (System.Exception)
            {
            }
            return DllPath;
        }

        /// <summary>
        /// This method is used to Load The Data element
        /// </summary>
        /// <param name="dataElement">The data element</param>
        protected override void LoadingData(System.Xml.XmlElement dataElement)
        {
            try
            {
                // Set flag to indicate parameters are being loaded from project file.
                this.openingTheSavedProject = true;
                // Consistency stays off for the base load and for ResetPwvuValue, and is turned
                // back on only after loadingIsInProgress is cleared.
                DisableConsistency();
                // The catch block reads this flag to decide whether consistency and the parameter
                // refresh still have to be restored.
                this.loadingIsInProgress = true;
                base.LoadingData(dataElement);
                ResetPwvuValue();

                this.loadingIsInProgress = false;
                EnableConsistency();
                // Runs only after consistency is re-enabled, so the refresh applies to the fully
                // loaded values.
                UpdateBrickParameters(false);
                UpdateCommunityNameParameters();
                if (this.protectionManager != null)
                {
                    protectionManager.UpdateDataSourceStatus();
                    protectionManager.UpdateLockingStatus();
                }

                ResetAnyPesistedAttributes();
                ResetReadOnlyPropertyOfParameters();

                if (systExtraPMPort != null)
                {
                    // A non-empty ControlParameters value switches the kernel to
                    // IsControlInterfacePlus. This code never switches it back.
                    var ctrlParamAtt = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters");
                    if (ctrlParamAtt != null)
                    {
                        var ctrlparam = ctrlParamAtt.AsString();

                        if (!kernel.IsControlInterfacePlus && (!string.IsNullOrEmpty(ctrlparam)))
                        {
                            kernel.IsControlInterfacePlus = true;
                        }
                    }
                }

                var myMenuGroup = deviceModel?.GetGroup(MYMENU_GROUP);

                // EndModification is set only when the group exists and holds at least one
                // parameter.
                if (myMenuGroup?.GetParameters() != null)
                {
                    if(myMenuGroup?.GetParameters()?.Count >0)
                        myMenuGroup.EndModification = true;
                 
                }

                // When synchronized, all four configuration services are disabled. Otherwise
                // EnableOrDisableConfigurationService decides which ones stay usable.
                if (synchronizationAtt?.AsString() == SynchronizedYes)
                {
                    dtmDeviceBrick?.FunctionManager?.DisableFunctions(new string[] { Config0Service, Config1Service, Config2Service, Config3Service });
                }
                else
                {
                    EnableOrDisableConfigurationService();
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed here, unlike in DoLoadConfiguration. If the failure
                // came before the flag was cleared, only consistency, the parameter refresh and
                // the protection status are restored. Community name cleanup and the later steps
                // are skipped.
                if (this.loadingIsInProgress)
                {
                    this.loadingIsInProgress = false;
                    EnableConsistency();
                    UpdateBrickParameters(false);
                    if (this.protectionManager != null)
                    {
                        protectionManager.UpdateDataSourceStatus();
                        protectionManager.UpdateLockingStatus();
                    }
                }

            }
        }

        #endregion



        #endregion
    }
    #endregion
}
