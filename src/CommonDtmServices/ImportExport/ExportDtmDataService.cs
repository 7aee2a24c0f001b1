/*
 * Builds a configuration package for the device from its parameter model and returns it as bytes.
 * DoExecute runs four steps in order. BeforeRun loads the DeviceParameters model, its file-version
 * list and the communication-card flag. EncodeTheDataToDownload maps each model file to a package
 * path and fetches its content into dictionaryOfFileNameAndData. PrePareConfPackageFile writes
 * that map into a temporary folder, serialises it into Conf.pck and runs minizip.exe to build
 * ConfPackage.cfg, and AfterRun deletes the folder. The steps share state through protected
 * fields, so each relies on the earlier ones having run, and the file-version list is loaded once
 * and reused on later executions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using CommonDtmServices.Properties;
using CommonDtmShared;
using CommonDtmShared.Common;
using CommonDtmShared.FactorySettings;
using CommonParametersManager;
using Property = CommonDtmServices.Properties.Resources;


namespace CommonDtmServices.ImportExport
{
	/// <summary>
	/// Service used to export the Dtm Data to be loaded as Firmware core updates.
	/// </summary>
	public class ExportDtmDataService : SynchronousService
	{
		/// <summary>
		/// The service identifier.
		/// </summary>
		public const string serviceId = "ExportDtmDataService";

		/// <summary>
		/// The module path.
		/// </summary>
		protected const string functionManagerBrickPath = @"#FunctionModule#FunctionModule.DD.UserFunctions";

		#region Compatibility variables

		/// <summary>
		/// Compared with the string returned by DowngradedMode(); each value selects fixed Ethernet
		/// target paths in EncodeTheDataToDownload.
		/// </summary>
		protected const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
		protected const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";

		/// <summary>
		/// Path of variable indicating whether downgraded compatibility exists
		/// </summary>
		protected const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";

		/// <summary>
		/// Path of variable indicating whether Variant Generation Platform exists or not.
		/// </summary>
		protected const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";

		/// <summary>
		/// Path of variable indicating whether downgraded compatibility exists
		/// </summary>
		protected const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";

		/// <summary>
		/// Path of Firmware version variable.
		/// </summary>
		protected const string FirmwareVersionPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";

        

		#endregion

		#region Member Variables

		/// <summary>
		/// The device brick.
		/// </summary>
		protected readonly DeviceBrick deviceBrick;

		/// <summary>
		/// The dictionary between file name and it's file content.
		/// </summary>
		protected Dictionary<string, byte[]> dictionaryOfFileNameAndData;

		/// <summary>
		/// Dictionary of the parameter model file names and them respective versions
		/// </summary>
		protected Dictionary<string, string> dictionaryOfFileNamesAndTheirVersion;
		/// <summary>
		/// List of file names of the Common configuration files
		/// </summary>
		protected List<string> confCommonFiles;

		/// <summary>
		/// Checks the communication card exists or not.
		/// </summary>
		protected bool communicationCardExists;

		/// <summary>
		/// The device param model for PRM files
		/// </summary>
		protected IModel deviceParameterModel;

		/// <summary>
		/// Parameter Manager Port
		/// </summary>
		protected readonly IDtmParametersManagerPort _parametersManagerPort;

		/// <summary>
		/// Root device of deviceBrick; the downgraded-communication reads and the VGP check use its
		/// parameter managers, and when it is null both downgraded reads return their defaults.
		/// </summary>
		protected IDeviceBrick systemDeviceBrick;

		/// <summary>
		/// Path to conf package's parent folder
		/// </summary>
		protected string confPackageParentPath;

		/// <summary>
		/// Represent the factory setting mode of a drive
		/// </summary>
		protected FactorySettingsOptions.FactorySettingsMode mode;

		/// <summary>
		/// flag to copy custom_1 config files from taskfiles folder while exporting
		/// </summary>
		protected bool IsCustomConf1Exists;

		/// <summary>
		/// flag to copy custom_2 config files from taskfiles folder while exporting
		/// </summary>
		protected bool IsCustomConf2Exists;

		/// <summary>
		/// flag to copy custom_3 config files from taskfiles folder while exporting
		/// </summary>
		protected bool IsCustomConf3Exists;

		/// <summary>
		/// flag to copy OEM config files from taskfiles folder while exporting
		/// </summary>
		protected bool IsOemMode;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs the service.
		/// </summary>
		/// <param name="serviceOwner"></param>
		public ExportDtmDataService(IArchitectureElement serviceOwner)
            : base(serviceId, (IServiceOwner)serviceOwner)
          
		{
			// The direct cast throws if the owner is not a DeviceBrick; a parameters manager that
			// is not an IDtmParametersManagerPort leaves the port null, and BeforeRun then loads
			// no model.
			deviceBrick = (DeviceBrick)serviceOwner;
			systemDeviceBrick = deviceBrick.GetRootDevice();
			_parametersManagerPort = deviceBrick.ParametersManager as IDtmParametersManagerPort;

		}


		#endregion //Constructors

		#region Services

		/// <summary>
		/// Prepares the shared state for EncodeTheDataToDownload. The model and file-version list
		/// are fetched only while the list is still null, so later executions reuse them. The
		/// communication-card flag is written only when the RAM configuration, parameter O1CT and
		/// its Value attribute all exist; otherwise it keeps its previous value, false at first.
		/// Always returns true.
		/// </summary>
		private bool BeforeRun()
		{
			//Gets the model to get the prm file paths.
			if (_parametersManagerPort != null && dictionaryOfFileNamesAndTheirVersion == null)
			{
				deviceParameterModel = _parametersManagerPort.GetModel("DeviceParameters");
				if (deviceParameterModel != null)
				{
					dictionaryOfFileNamesAndTheirVersion = deviceParameterModel.GetSupportedFileDetails();
				}
			}
			//Checks the communication card.
			if (deviceParameterModel != null)
			{
				IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
				if (ramConfiguration != null)
				{
					IParameter sysCfgType = ramConfiguration.GetParameter("O1CT");
					if (sysCfgType != null)
					{
						IExtendedAttribute valAttribute = sysCfgType.GetAttribute("Value");
						if (valAttribute != null)
						{
							// Only the exact value "ADV" sets the flag; any other value clears it,
							// and ComOption.cfg is then left out of the package.
							if (valAttribute.AsString() == "ADV")
							{
								communicationCardExists = true;
							}
							else
							{
								communicationCardExists = false;
							}
						}
					}
				}
			}

			// Rebuilt on every call; these names are routed to the shared ConfCmn folders instead
			// of the per-configuration folders.
			confCommonFiles = new List<string>();
			confCommonFiles.Add("CfgCommonNotFactVar.cfg");
			confCommonFiles.Add("CfgCommonPrm.cfg");
			confCommonFiles.Add("CfgParametersProtectionVar.cfg");
			confCommonFiles.Add("CfgHmiConfigurationsNameVar.cfg");
			confCommonFiles.Add("CfgBaseNotFactVar.cfg");
			return true;
		}


		/// <summary>
		/// Performs the main process of the service.
		/// </summary>
		/// <param name="arguments">The service arguments.</param>
		/// <returns></returns>
		protected override object[] DoExecute(params object[] arguments)
		{
			// Encoding needs the model and lists from BeforeRun, and packaging needs the filled
			// dictionary, so this order must be kept.
			BeforeRun();

			EncodeTheDataToDownload();

			//prepare conf package file
			byte[] dataToSend = PrePareConfPackageFile();

			AfterRun();

			// The single element is null when folder setup or process start fails, or minizip.exe
			// exits with a nonzero code.
			return new object[1] { dataToSend };

		}

		private void AfterRun()
		{
			RemoveConfPackageFolder(confPackageParentPath);
		}

		protected bool DowngradedCom()
		{
			bool result = false;
			if (systemDeviceBrick != null)
			{
				IExtendedAttribute _attribute = (IExtendedAttribute)systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH);
				result = _attribute.AsBoolean();
			}
			return result;
		}

		/// <summary>
		/// Returns an empty string without a root device; an empty or unknown value matches neither
		/// mode constant.
		/// </summary>
		protected string DowngradedMode()
		{
			string result = string.Empty;
			if (systemDeviceBrick != null)
			{
				IExtendedAttribute _attribute = (IExtendedAttribute)systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDMODEPATH);
				result = _attribute.AsString();
			}
			return result;
		}



		/// <summary>
		/// Encodes and gets all the data to be downloaded to the device.
		/// </summary>
		protected virtual void EncodeTheDataToDownload()
		{
			//Creates the dictionary to hold the file path and its contents.
			byte endCharhex = (byte)0x0f;

			// The dictionary is reused across executions and emptied here, so no entries carry
			// over from an earlier run.
			if (dictionaryOfFileNameAndData == null)
			{
				dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
			}
			else
			{
				dictionaryOfFileNameAndData.Clear();
			}
			DriveFunctionsUtility _instance = new DriveFunctionsUtility();
			// The factory-settings mode and the three custom-configuration flags are re-read each
			// run and decide which extra folders are built after the main loop.
			mode = _instance.GetFactorySettingsModeFromCgty(deviceBrick);
			IsCustomConf1Exists = _instance.ReadDeviceStateParamOffline(deviceBrick, "CusConf1Value");
			IsCustomConf2Exists = _instance.ReadDeviceStateParamOffline(deviceBrick, "CusConf2Value");
			IsCustomConf3Exists = _instance.ReadDeviceStateParamOffline(deviceBrick, "CusConf3Value");
			IsOemMode = mode == FactorySettingsOptions.FactorySettingsMode.GenerateOemMode;
			//Adds the file path and its contents into the dictionary.
			if (dictionaryOfFileNamesAndTheirVersion != null)
			{
				// Each model file becomes one entry keyed by its target path. Example: a file
				// "Motor" not in the common list becomes "/Custom/Conf0/Motor.cfg", "CfgCommonPrm"
				// becomes "/Custom/ConfCmn/CfgCommonPrm.cfg", and "PrdConfigPackCompat" keeps its
				// bare name so PrePareConfPackageFile also writes it to disk.
				foreach (KeyValuePair<string, string> pair1 in dictionaryOfFileNamesAndTheirVersion)
				{
					string fileName = pair1.Key + ".cfg";
					string fileVersion = pair1.Value;
					string prmFileName = pair1.Key;
					if (confCommonFiles.Contains(fileName))
					{
						fileName = "/Custom/ConfCmn/" + fileName;
					}
					else
					{
						if (fileName.Equals("EthernetEmb.cfg") || fileName.Equals("EthernetEmbV2.cfg"))
						{

							string filePath = _instance.GetFilePathForEthernet(deviceBrick, "Ethernet_Embedded_File_Path");
							fileName = "/Modules" + filePath;
							// Without downgraded communication, the VGP attribute picks one
							// Ethernet file: "0" keeps EthernetEmb and skips EthernetEmbV2, any
							// other value does the reverse. If the attribute is missing, both
							// entries go on to the same target path and the ContainsKey check
							// keeps the first one with content.
							if (!DowngradedCom())
							{
								IAttribute vgpPathAttribut = systemDeviceBrick.ParametersManager.GetAttribute(VGPPath);
								if (vgpPathAttribut != null)
								{
									if (vgpPathAttribut.AsString().Equals("0"))
									{
										if (prmFileName.Equals("EthernetEmbV2"))
											continue;
									}
									else
									{
										if (prmFileName.Equals("EthernetEmb"))
											continue;
									}
								}
							}
							else
							{
								// Each downgraded mode fixes the target path and source file, so
								// both Ethernet entries resolve to one key. Example: in DRIVE_LESS
								// mode both become "/Modules//EthernetEmb.cfg", with content read
								// from EthernetEmb.
								switch (DowngradedMode())
								{
									case _DRIVE_LESS_CMPT_MODE:
										filePath = @"/EthernetEmb.cfg";
										fileName = "/Modules/" + filePath;
										prmFileName = @"EthernetEmb";
										break;
									case _DRIVE_SUPR_CMPT_MODE:
										filePath = @"/Conf/1/BAS/IPCL/Config.eth";
										fileName = "/Modules/" + filePath;
										prmFileName = @"EthernetEmbV2";
										break;
									default:
										break;
								}
							}
						}
					    else if (fileName.Equals("ComOption.cfg"))
					    {
					        if (fileName.Equals("ComOption.cfg") && !communicationCardExists)
						    {
						        continue;
						    }

						    string filePath = _instance.GetFilePathForEthernet(deviceBrick, "Ethernet_Option_File_Path");
						    fileName = "/Modules/" + filePath;
						    // Downgraded modes replace the target path but content is still read
						    // from ComOption; an unknown mode keeps the path from the drive
						    // utility.
						    if (DowngradedCom())
						    {
						        switch (DowngradedMode())
						        {
						            case _DRIVE_LESS_CMPT_MODE:
						                filePath = @"/ComOption.cfg";
						                fileName = "/Modules/" + filePath;
						                break;
						            case _DRIVE_SUPR_CMPT_MODE:
						                filePath = @"/Conf/A/ADV/IPCL/Config.eth";
						                fileName = "/Modules/" + filePath;
						                break;
						            default:
						                break;
						        }
						    }
						}
						else if (!fileName.Equals("PrdConfigPackCompat.cfg"))
						{
							fileName = "/Custom/Conf0/" + fileName;
						}
					}
					// The first entry stored for a target path wins, and a null content leaves the
					// path out; this pass gives GetFileContent an empty third argument, unlike
					// BuildConfigDependantFiles.
					if (!dictionaryOfFileNameAndData.ContainsKey(fileName))
					{
						byte[] prmFileContent = deviceParameterModel.GetFileContent(prmFileName, fileVersion, "");
						if (prmFileContent != null)
						{
							dictionaryOfFileNameAndData.Add(fileName, prmFileContent);
						}
					}
				}
				// One two-byte buffer is shared by every Consistent.log entry: one is always added
				// for Conf0 and one for each extra configuration folder built below.
				byte[] consistentBuffer = new byte[2] { (byte)0x0, endCharhex };
				dictionaryOfFileNameAndData.Add("/Custom/Conf0/Consistent.log", consistentBuffer);

				if (IsCustomConf1Exists)
				{
					BuildConfigDependantFiles("/Custom/Conf1/");
					dictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log", consistentBuffer);
				}
				if (IsCustomConf2Exists)
				{
					BuildConfigDependantFiles("/Custom/Conf2/");
					dictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log", consistentBuffer);
				}
				if (IsCustomConf3Exists)
				{
					BuildConfigDependantFiles("/Custom/Conf3/");
					dictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log", consistentBuffer);
				}
				// OEM mode also builds /OEM/Conf0/ and the OEM common files; the two branches
				// store different fixed content as /Common/CfgBaseNotFactVar.cfg.
				if (IsOemMode)
				{
					BuildConfigDependantFiles("/OEM/Conf0/");
					dictionaryOfFileNameAndData.Add("/OEM/Conf0/Consistent.log", consistentBuffer);
					dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0, 1, 7, 16, 0, 3, 0, 1, 10, 18, 182, 217, 193 });
				}
				else
				{
					dictionaryOfFileNameAndData.Add("/Common/CfgBaseNotFactVar.cfg", new byte[] { 0, 1, 7, 16, 0, 3, 0, 1, 0, 61, 60, 15, 23 });
				}
				// Stored under a bare key, so PrePareConfPackageFile writes it to disk for the
				// archive as well as into Conf.pck.
				byte[] manifestContent = Properties.Resources.MANIFEST;
				dictionaryOfFileNameAndData.Add("MANIFEST.MF", manifestContent);

			}
		}

		/// <summary>
		/// Adds one configuration's copy of the model files under confName, e.g. "Motor" with
		/// "/Custom/Conf2/" becomes "/Custom/Conf2/Motor.cfg". Ethernet, ComOption and
		/// PrdConfigPackCompat files are skipped. Common files are skipped too unless confName
		/// contains "OEM", in which case all but CfgBaseNotFactVar go to /OEM/ConfCmn/. Runs only
		/// after the file-version list is loaded, and passes the target path to GetFileContent.
		/// </summary>
		protected virtual void BuildConfigDependantFiles(string confName)
		{
			foreach (KeyValuePair<string, string> pair1 in dictionaryOfFileNamesAndTheirVersion)
			{
				string fileName = pair1.Key + ".cfg";
				string fileVersion = pair1.Value;
				
				if (!fileName.Equals("PrdConfigPackCompat.cfg") && !fileName.Equals("ComOption.cfg") && !fileName.Equals("EthernetEmbV2.cfg") && !fileName.Equals("EthernetEmb.cfg") && !confCommonFiles.Contains(fileName))
				{
					fileName = confName + fileName;
				}
				else
				{
					if (confCommonFiles.Contains(fileName) && !fileName.Equals("CfgBaseNotFactVar.cfg") && confName.Contains("OEM"))
					{
						fileName = "/OEM/ConfCmn/" + fileName;
					}
					else
					{
						continue;
					}
				}
				if (!dictionaryOfFileNameAndData.ContainsKey(fileName))
				{
					byte[] prmFileContent = deviceParameterModel.GetFileContent(pair1.Key, fileVersion, fileName);
					if (prmFileContent != null)
					{
						dictionaryOfFileNameAndData.Add(fileName, prmFileContent);
					}
				}
			}
		}

		/// <summary>
		/// Creates user defined zip file
		/// </summary>
		/// <returns></returns>
		protected virtual byte[] PrePareConfPackageFile()
		{
			byte[] packagefilebytes = null;
			bool contentCreationSuccess = false;
			string minizipPath = null;
			bool con = false;
			if (kernel != null)
			{
				string presetFolderPath = kernel.GetFullAbsoluteBinPath("");
				try
				{
					// A new GUID-named folder per call keeps runs apart; its path is stored so
					// AfterRun can delete it.
					string confPackageTempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

					if (Directory.Exists(confPackageTempPath))
						Directory.Delete(confPackageTempPath, true);

					Directory.CreateDirectory(confPackageTempPath);
					confPackageParentPath = confPackageTempPath;
					minizipPath = Path.Combine(presetFolderPath, "minizip.exe");
				}
				catch (System.Exception ex)
				{
					// Setting the flag marks the setup failure; the check below then skips
					// packaging and the method returns null.
					contentCreationSuccess = true;

					kernel.ServicesManager.NotifyError(ErrorLevel.Fatal, Resources.Error_Opening_the_file + ex.Message.Substring(4, 63) + Resources.Retry_to_try_again_or_Cancel);
				}
			}

			if (!contentCreationSuccess)
			{

				//Prepare file string 
				string conffilePath = Path.Combine(confPackageParentPath, "ConfPackage.cfg");

				StringBuilder Params = new StringBuilder();

				// The argument string is -1 -9 -j followed by quoted paths in the temporary
				// folder: the archive ConfPackage.cfg first, then PrdConfigPackCompat.cfg,
				// ConfPreset.ini when present, MANIFEST.MF and Conf.pck.
				Params.AppendFormat("-1 ");

				Params.AppendFormat("-9 ");

				Params.AppendFormat("-j ");
				Params.AppendFormat("\"", new object[0]);

				Params.Append(conffilePath);

				Params.AppendFormat("\" ", new object[0]);


				string confPCompatibilityfilePath = Path.Combine(confPackageParentPath, "PrdConfigPackCompat.cfg");
				Params.AppendFormat("\"", new object[0]);

				Params.Append(confPCompatibilityfilePath);

				Params.AppendFormat("\" ", new object[0]);

				// ConfPreset.ini is listed only when the model has a PresetParameterGroup and the
				// dictionary holds that bare key.
				if (deviceParameterModel?.GetGroup("PresetParameterGroup") != null && dictionaryOfFileNameAndData.ContainsKey("ConfPreset.ini"))
				{
					string presetFilePath = Path.Combine(confPackageParentPath, "ConfPreset.ini");

					Params.AppendFormat("\"", new object[0]);
					Params.Append(presetFilePath);
					Params.AppendFormat("\" ", new object[0]);
				}

				string mainfestFilePath = Path.Combine(confPackageParentPath, "MANIFEST.MF");

				Params.AppendFormat("\"", new object[0]);
				Params.Append(mainfestFilePath);
				Params.AppendFormat("\" ", new object[0]);

				string confPackpcFilePath = Path.Combine(confPackageParentPath, "Conf.pck");

				Params.AppendFormat("\"", new object[0]);
				Params.Append(confPackpcFilePath);
				Params.AppendFormat("\" ", new object[0]);

				List<byte> confPackpcFileData = new List<byte>();

				// Each included entry is appended as one byte of path length, the ASCII path
				// ending in NUL, a four-byte content length, then the content. Example:
				// MANIFEST.MF with 300 bytes gives "/MANIFEST.MF\0" (13 bytes), so the record
				// starts 13, the path bytes, then 00 00 01 2C.
				foreach (KeyValuePair<string, byte[]> entry in dictionaryOfFileNameAndData)
				{
					if (!entry.Key.Contains("ComOption.cfg") || communicationCardExists)
					{
						string filepath = entry.Key;
						// Bare-name entries are also written as separate files for the archive and
						// get a leading slash inside Conf.pck; path keys already start with one.
						if (entry.Key == "PrdConfigPackCompat.cfg")
						{
							using (FileStream fs = File.Create(Path.Combine(confPackageParentPath, entry.Key), entry.Value.Length))
							{
								fs.Write(entry.Value, 0, entry.Value.Length);
							}
							filepath = "/" + filepath;
						}

						if (entry.Key == "ConfPreset.ini")
						{
							using (FileStream fs = File.Create(Path.Combine(confPackageParentPath, entry.Key), entry.Value.Length))
							{
								fs.Write(entry.Value, 0, entry.Value.Length);
							}
							filepath = "/" + filepath;
						}

						if (entry.Key == "MANIFEST.MF")
						{
							using (FileStream fs = File.Create(Path.Combine(confPackageParentPath, entry.Key), entry.Value.Length))
							{
								fs.Write(entry.Value, 0, entry.Value.Length);
							}
							filepath = "/" + filepath;
						}


						filepath = filepath + "\0";
						byte[] prmFileData = Encoding.ASCII.GetBytes(filepath);
						byte[] prmFileLength = BitConverter.GetBytes(entry.Value.Length);
						// Reversing the BitConverter bytes gives big-endian order on a
						// little-endian machine.
						Array.Reverse(prmFileLength);
						confPackpcFileData.Add((byte)prmFileData.Length);
						confPackpcFileData.AddRange(prmFileData);
						confPackpcFileData.AddRange(prmFileLength);
						confPackpcFileData.AddRange(entry.Value);
					}
				}


				using (FileStream fs = File.Create(Path.Combine(confPackageParentPath, "Conf.pck"), confPackpcFileData.Count))
				{
					fs.Write(confPackpcFileData.ToArray(), 0, confPackpcFileData.Count);
				}

				string arguments = Params.ToString().Trim();
				ProcessStartInfo startInfo = new ProcessStartInfo(minizipPath, arguments)
				{
					CreateNoWindow = true,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					RedirectStandardInput = true,
					UseShellExecute = false,
					WorkingDirectory = confPackageParentPath
				};
				Process process = new Process { StartInfo = startInfo };
				process.ErrorDataReceived += process_ErrorDataReceived;
				process.OutputDataReceived += process_OutputDataReceived;
				// Removing any existing archive ensures the file read after the run was produced
				// by this run.
				if (File.Exists(conffilePath))
					File.Delete(conffilePath);
				try
				{
					process.Start();
					process.BeginErrorReadLine();
					process.BeginOutputReadLine();

				}
				catch (System.Exception)
				{
					return packagefilebytes;
				}
				// If Start threw, the method has already returned null, so the process has
				// started here.
				while (!process.HasExited)
				{
					// Polls in 5 ms waits; the result is checked only once the process has exited.
					process.WaitForExit(5);
				}
				Trace.WriteLine("FMP : minizip.exe process has exited ? = {0}", process.HasExited.ToString());

				if (process.HasExited)
				{
					// Only exit code 0 yields the archive; -1 and every other code leave con false
					// and the result null.
					if (process.ExitCode == 0)//no error
					{
						con = true;
					}
					else if (process.ExitCode == -1)//severe error
					{
						con = false;
					}
				}

				if (con)
				{
					packagefilebytes = File.ReadAllBytes(conffilePath);
				}
			}

			return packagefilebytes;
		}

		/// <summary>
		/// Deletes the folder with all its contents and ignores any failure; a null path does
		/// nothing.
		/// </summary>
		protected void RemoveConfPackageFolder(string confPackageParentPath)
		{
			if (confPackageParentPath != null)
			{
				try
				{
					if (Directory.Exists(confPackageParentPath))
						Directory.Delete(confPackageParentPath, true);
				}
				catch (System.Exception)
				{
				}
			}
		}
		#region Private methods

		/// <summary>
		/// Both handlers discard every line; attaching them lets the asynchronous reads drain the
		/// redirected output and error streams while minizip.exe runs.
		/// </summary>
		private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
		{
		}

		private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
		}
		#endregion

		#endregion //Services
	}

}
