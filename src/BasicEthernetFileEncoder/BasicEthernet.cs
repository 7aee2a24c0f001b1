/*
 * Converts a fixed-size binary Ethernet configuration between the Base64 value stored in the first
 * content element's attribute and a set of device sections. Initialize builds an ordered list of
 * sections from the device parameter model, once, along with a constants object that all sections
 * share. EncodeContent lets every non-header section write into the decoded buffer. It then
 * computes a CRC32 over the bytes after the header and has the header section write it last.
 * WriteInFile goes the other way: sections decode from the raw bytes, and the Base64 text is
 * stored back. CanWriteData checks the size, and loosens that check under downgraded
 * communication.
 */
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;
using System;
using System.Collections.Generic;
using EtherNet;

namespace BasicEthernetFileEncoder
{
    public class BasicEthernet: FileEncoder
	{
		#region **************************** Field *****************************
		/// <summary>
		/// Compared with the value returned by DowngradedMode; any other value makes CanWriteData
		/// reject a file whose size differs.
		/// </summary>
		private const string _DRIVE_LESS_MODE = "DRIVE_LESS";
		private const string _DRIVE_SUP_MODE = "DRIVE_SUP";
		/// <summary>
		/// Relative path; it is prefixed with kernel.DomainId before lookup.
		/// </summary>
		private const string DeviceParametersModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
		private const string ExtraDataParametersModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
		/// <summary>
		/// Pipe-separated path through the Environment model down to the attribute's value.
		/// </summary>
		private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
		private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";

		/// <summary>
		/// Set in Initialize when the environment reports that the frame supports reconcile.
		/// </summary>
		private bool IsUnity;
		/// <summary>
		/// Set after the first Initialize call even if the bricks were missing, so a failed build
		/// is never retried.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// List order is the order in which sections encode and decode.
		/// </summary>
		private List<EtherNetSection> listOfEtherNetSection;
		/// <summary>
		/// Shared by every section; supplies FileHeader_DataSize, which bounds the CRC range.
		/// </summary>
		private EtherNetConfConstants etherNetConfConstants;
		#endregion

		#region *************************** Properties *************************
		/// <summary>
		/// Expected size of the configuration file
		/// </summary>
		protected virtual int SizeOfConfig
		{
			// Subclasses can override this; every buffer and size check in this class uses it.
			get { return 2440; }
		}
		#endregion

		#region *************************** methode *************************

		#region *************************** Public methode *************************

		/// <summary>
		/// Check that the file is compatible with the configuration
		/// </summary>
		/// <param name="fileToWriteOn">Interface from wich the transformation is made.</param>
		/// <param name="fileData">Data of the file</param>
		/// <returns>True is compatible</returns>
		public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
		{
			Initialize();
			bool returnValue = false;
			try
			{
				// An exact size is accepted without reading the environment model.
				if (fileData.Length == SizeOfConfig)
				{
					returnValue = true;
				}
				else
				{
					// Fetched on each call, so a change in communication mode takes effect right
					// away.
					ParametersManagerBrick extraDataBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ExtraDataParametersModelPath);
					if (DowngradedCom(extraDataBrick))
					{
						switch (DowngradedMode(extraDataBrick))
						{
							// Example with size 2440: a file of 2500 bytes is accepted in this
							// mode, while one of 2400 bytes is not.
							case _DRIVE_SUP_MODE:
								if (fileData.Length >= SizeOfConfig)
								{
									returnValue = true;
								}
								break;
							// Shorter files are accepted here; an empty mode string matches
							// neither case and leaves the result false.
							case _DRIVE_LESS_MODE:
								if (fileData.Length <= SizeOfConfig)
								{
									returnValue = true;
								}
								break;
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return returnValue;
		}
		
		/// <summary>
		/// Returns a zero-filled buffer of SizeOfConfig bytes when there is no content, no
		/// attribute, invalid Base64 or a decoded length other than SizeOfConfig; otherwise it
		/// returns the decoded bytes with the sections' values and the header CRC written in.
		/// </summary>
		public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
		{
			Initialize();
			byte[] returnValue = new byte[SizeOfConfig];

			try
			{
				IList<FileContentElement> nodes = fileToEncode.GetContent();
                if (nodes != null && nodes.Count > 0)
                {
					string inputValue = nodes[0].GetAttribute()?.AsString();
					if(inputValue != null)
                    {
						// Invalid Base64 throws here, and the outer catch then returns the zero
						// buffer.
						byte[] data = Convert.FromBase64String(inputValue);
						if(data.Length == SizeOfConfig)
                        {
							// The sections write into this array in place, through ref.
							returnValue = data;
							EtherNet.BasicEtherNet.FileHeader fileHeader = null;
                            foreach (EtherNetSection basicEtherNetSection in listOfEtherNetSection)
                            {
                                try
                                {
                                    // The header is held back so that it is written only after the
                                    // CRC over the finished payload is known.
                                    if (basicEtherNetSection is EtherNet.BasicEtherNet.FileHeader)
                                    {
                                        fileHeader = basicEtherNetSection as EtherNet.BasicEtherNet.FileHeader;
                                        continue;
                                    }
                                    basicEtherNetSection.GetSelectedProtocol("Modbus");
                                    // A failure in one section is swallowed, so the other sections
                                    // still write their data.
                                    basicEtherNetSection.EncodeData(ref returnValue);
                                }
                                catch (Exception)
                                {
                                }
                                
                            }

                            // Example: with a header of H bytes, the CRC covers bytes H through
                            // 2439, so the header's own CRC field is excluded.
                            byte[] crcData = new byte[returnValue.Length - etherNetConfConstants.FileHeader_DataSize];
                            Array.Copy(returnValue, etherNetConfConstants.FileHeader_DataSize, crcData, 0, crcData.Length);
                            uint crc = CRC32.CalculateCRC(crcData);
                            // Without a header section, the computed CRC is never written into the
                            // buffer.
                            if (fileHeader != null)
                            {
                                fileHeader.SetCRC(crc);
                                ((EtherNetSection)fileHeader).EncodeData(ref returnValue);
                            }
                        }
					}
				}
			}
			catch (Exception)
			{
			}

			return returnValue;
		}

		/// <summary>
		/// Write data in the XML
		/// </summary>
		/// <param name="fileToEncode">Interface from wich the transformation is made.</param>
		/// <param name="fileData">Data of the file</param>
		/// <param name="confName">Name of the file</param>
		/// <param name="currentUsecase">Name of the use case that launched the method</param>
		public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
		{
			// Does not call Initialize, so it depends on an earlier CanWriteData or EncodeContent
			// call; otherwise the null section list throws, the catch swallows it and nothing is
			// written.
			try
			{
				IList<FileContentElement> nodes = fileToEncode.GetContent();
				if (nodes != null && nodes.Count > 0)
				{
					IAttribute attributeToWrite = nodes[0].GetAttribute();
					if(attributeToWrite != null)
                    {
						// Taken before the sections run, because they receive fileData by ref.
						string inputValue = System.Convert.ToBase64String(fileData);
						int crcDataLength = fileData.Length - etherNetConfConstants.FileHeader_DataSize;
						byte[] crcData = new byte[crcDataLength];
						Array.Copy(fileData, etherNetConfConstants.FileHeader_DataSize, crcData, 0, crcDataLength);
						uint crc = CRC32.CalculateCRC(crcData);
						foreach (EtherNetSection basicEtherNetSection in listOfEtherNetSection)
						{
							if (basicEtherNetSection is EtherNet.BasicEtherNet.FileHeader)
							{
								EtherNet.BasicEtherNet.FileHeader fileHeader = basicEtherNetSection as EtherNet.BasicEtherNet.FileHeader;
								((EtherNetSection)fileHeader).DecodeData(ref fileData, currentUsecase);
							}
							// Since && binds tighter than ||, the three network-identity sections
							// are skipped only on ControlInterfacePlus; every other section
							// decodes in either case.
							if (!kernel.IsControlInterfacePlus
								|| !(basicEtherNetSection is EtherNet.BasicEtherNet.DeviceName)
								&& !(basicEtherNetSection is EtherNet.BasicEtherNet.IPAM)
								&& !(basicEtherNetSection is EtherNet.BasicEtherNet.InternetProtocol))
							{
								basicEtherNetSection.DecodeData(ref fileData, currentUsecase);
							}
						}
						// During an online compare the sections still decode, but the stored
						// attribute is left unchanged.
						if (!"OnlineCompare".Equals(currentUsecase))
						{
							attributeToWrite.ChangeFrom(this, inputValue, true);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Validates file is compatible with data contained in device.
		/// </summary>
		/// <param name="fileToEncode">Interface from wich the transformation is made.</param>
		/// <param name="fileData">Data of the file</param>
		/// <param name="configName">Name of the config File</param>
		/// <returns>The combined changes found in the sections</returns>
		public override KernelInterfaces.Techno.TypeOfDatasetChange ValidateFileContent(IFileContent fileToEncode,
			byte[] fileData, string configName)
		{
			// Starts at None and collects each section's change flags.
			KernelInterfaces.Techno.TypeOfDatasetChange returnValue = KernelInterfaces.Techno.TypeOfDatasetChange.None;
			try
			{
				IList<FileContentElement> nodes = fileToEncode.GetContent();

                if (nodes != null && nodes.Count > 0)
                {                  
                    foreach (EtherNetSection basicEtherNetSection in listOfEtherNetSection)
                    {
                        // Combined with bitwise OR, so the result is the union of the changes
                        // reported by all sections; this method also relies on the list already
                        // being built.
                        returnValue |= basicEtherNetSection.ValidateDecodeData(ref fileData);
                    }
                }

			}
			catch (Exception)
			{
			}

			return returnValue;
		}
		#endregion

		#region *************************** Private methode *************************
		/// <summary>
		/// Builds the list of sections from the device parameter model, once.
		/// </summary>
		private void Initialize()
		{
			// Both public entry points that call this can run it repeatedly; only the first call
			// does any work.
			if (!initialized)
			{
				ParametersManagerBrick deviceBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParametersModelPath);
				ParametersManagerBrick extraDataBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ExtraDataParametersModelPath);
				// If either brick is missing, the section list stays null and the public methods
				// end in their catch blocks.
				if (deviceBrick != null && extraDataBrick != null)
				{
					IModel deviceModel = deviceBrick.GetModel("DeviceParameters");
					if (deviceModel != null)
					{
						etherNetConfConstants = new EtherNetConfConstants();
						// FileHeader comes first, but EncodeContent skips it in its loop and
						// encodes it after the CRC is set.
						listOfEtherNetSection = new List<EtherNetSection>()
						{
							new EtherNet.BasicEtherNet.FileHeader(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.SwitchControl(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.MasterIP(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.StormProtection(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.DNS(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.SNTP(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.InternetProtocol(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.DeviceControl(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.DeviceName(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.IPAM(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.FDR(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.SNMP(deviceModel, etherNetConfConstants),
							new EtherNet.BasicEtherNet.IoScanning(deviceModel, etherNetConfConstants)
						};
					}

					IModel environmentModel = extraDataBrick.GetModel("Environment");
					if (environmentModel != null)
					{
						// Reading the attribute as a Boolean, a true value marks this
						// configuration with IsUnity.
						IAttribute reconcileAttribute = ((IElement)environmentModel).GetChild("CFG#States|CFG#ApplicativeStates|ATB#IsFrameSupportsReconcile") as IAttribute;
						if (reconcileAttribute != null && reconcileAttribute.AsBoolean())
						{
							IsUnity = true;
						}
					}
				}
				initialized = true;
			}
		}

		/// <summary>
		/// Reads whether the downgraded communication is active
		/// </summary>
		private bool DowngradedCom(ParametersManagerBrick envPm)
		{
			// A missing attribute counts as not downgraded, so only an exact size passes
			// CanWriteData.
			bool returnValue = false;
			IAttribute attribute = envPm.GetElement(DOWNGRADEDCOMPATH) as IAttribute;
			if (attribute != null)
			{
				returnValue = attribute.AsBoolean();
			}
			return returnValue;
		}

		/// <summary>
		/// Reads the downgraded communication mode
		/// </summary>
		private string DowngradedMode(ParametersManagerBrick envPm)
		{
			// A missing attribute yields an empty string, which matches no mode in CanWriteData.
			string returnValue = string.Empty;
			IAttribute attribute = envPm.GetElement(DOWNGRADEDMODEPATH) as IAttribute;
			if (attribute != null)
			{
				returnValue = attribute.AsString();
			}
			return returnValue;
		}
		#endregion
		#endregion
	}
}
