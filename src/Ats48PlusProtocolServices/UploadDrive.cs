/*
 * Reads the drive's configuration into the device parameter model. BeforeExecute sets the progress
 * label and disables parameter consistency. DoExecute reads the signature, checks firmware
 * compatibility and calls LoadFromDevice. LoadFromDevice checks whether a refresh is needed,
 * transfers ConfPackage.cfg while a second thread reports progress, then unpacks it and sends each
 * file to the parameter model or the Ethernet service. EndExecute re-enables consistency, checks
 * the signature and updates the config counters. It relies on _uploadSucceed and
 * _isRefreshExecuted having been set by DoExecute, so it must run after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon;
using Ats48PlusSystemServices;
using DeviceStatusHandler = CommonDtmShared.DeviceStatusHandler;
using DeviceNameDataHandler = AtsBasicSystemServices.DeviceNameDataHandler;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Ats48PlusProtocolServices
{
	[DefaultService(true)]
	public class UploadDrive : ConfigurationTransferBaseService
	{
		#region Constructor
		/// <summary>
		/// Registers the service under the "UploadDevice" identifier.
		/// </summary>
		public UploadDrive(IDeviceBrick serviceOwner) : base(UploadDeviceServiceId, serviceOwner) { }
		#endregion

		#region Methods
		/// <summary>
		/// DoExecute overridden method: uploads the configuration from the drive
		/// </summary>
		/// <param name="arguments">Optional Paramters</param>
		/// <returns>An array holding the upload result</returns> 
		protected override object[] DoExecute(params object[] arguments)
		{
			try
			{
				// Both flags are reset on every run because EndExecute reads them;
				// _isRefreshExecuted stays true unless LoadFromDevice finds that no refresh took
				// place.
				_uploadSucceed = false;
				_isRefreshExecuted = true;
				this.ReadSignatureBeforeUpload();
				// When the firmware is not compatible, nothing is loaded and the result stays
				// false.
				if (this.UploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
				{
					_connectMode = CurrentUcAttribute.AsString();
					var deviceStatus = new DeviceStatusHandler(DeviceBrickInstance, SystemDeviceBrick).IsSecondSession();
#pragma warning disable 612, 618
					// In DTM4000 mode during a second session, the label is updated and, after a
					// successful load, the device name is pushed to the environment model;
					// otherwise only the load runs.
					if (kernel.DtmMode == DtmMode.DTM4000 && deviceStatus)
#pragma warning restore 612, 618
					{
						var devicenamehandler = new DeviceNameDataHandler(SystemDeviceBrick);
						this.UpdateCurrentOperationLabel(Ats48PlusProtocolServices.Properties.Resource.UploadParameters);
						_uploadSucceed = this.LoadFromDevice();
						if (_uploadSucceed)
						{
							this.UpdateDeviceNameToEnvModel();
						}
					}
					else
					{
						_uploadSucceed = this.LoadFromDevice();
					}
				}
			}
			catch (Exception)
			{

			}

			// The result is always a one-element array, holding false after incompatibility or any
			// exception.
			return new object[] { _uploadSucceed};
		}

		/// <summary>
		/// Begins the execute method (called by ServiceManager)
		/// </summary>
		/// <returns>True if execution succeeds, else False</returns>
		public override bool BeforeExecute()
		{
			bool result = false;
			try
			{
				// The base result is what is returned; if any step throws, the method returns
				// false.
				result = base.BeforeExecute();
				this.UpdateProgressDocument();
				this.UpdateCurrentOperationLabel(Ats48PlusProtocolServices.Properties.Resource.UploadingParameters);
				//DOC specific - COB_0_15673 - Start.
				if (Ats48PlusParameterManagerPort != null)
				{
					// Consistency stays off for the whole upload and is switched back on at the
					// start of EndExecute.
					Ats48PlusParameterManagerPort.DisableConsistency();
				}

				//DOC specific - COB_0_15673 - End
			}
			catch (Exception)
			{

			}

			return result;
		}


		/// <summary>
		/// Ends the execute method (called by ServiceManager)
		/// </summary>
		public override void EndExecute()
		{
			IAttribute attribute = null;
			try
			{
				// UploadInProgress is raised to true for the whole end phase and lowered again
				// further down, or in the catch when a step throws.
				attribute = SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, true, true);
                }
				
				//DOC specific - COB_0_15673 - Start.
				if (Ats48PlusParameterManagerPort != null)
				{
					Ats48PlusParameterManagerPort.EnableConsistency();
				}

				//DOC specific - COB_0_15673 - End
				bool firmwareSignatureChanged = false;
				// The signature is compared only after a successful upload, so a failed one never
				// counts as a change.
				if (this._uploadSucceed)
				{
					firmwareSignatureChanged = this.ValidateDriveSignatureAfterUpload();
				}

				// Counters are incremented only when a refresh actually ran, succeeded and changed
				// the signature; an equal-data refresh clears _isRefreshExecuted and skips this.
				if (this._isRefreshExecuted && this._uploadSucceed && DeviceBrickInstance != null)
				{
					if (firmwareSignatureChanged)
					{
						DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance, DeviceConfigStateCounterUtility.StateOperation.INCREMENT);
					}
				}

				// Push the current operation in complition state when Upload service is executed.
				this.UpdateCurrentOperationLabel(Ats48PlusProtocolServices.Properties.Resource.CheckingDriveStatus);

				// Clearing out the textual details of current operation label.
				this.UpdateCurrentOperationLabel(string.Empty);

                if (attribute != null)
                {
                    attribute.ChangeFrom(this, false, true);
                }
				this.EndExecuteSecurityService("UploadSecurityServices", null);
			}
			catch (Exception)
			{
				// Lowers the in-progress flag when a step throws, so it is not left raised.
				attribute?.ChangeFrom(this, false, true);
			}
			finally
			{
				// Base end handling runs whether or not any earlier step failed.
				base.EndExecute();
			}
		}

		/// <summary>
		/// Load data from drive
		/// </summary>
		private bool LoadFromDevice()
		{
			// LoadFromDevice sets the shared flag itself, since DoExecute assigns its return value
			// back to the same field.
			this._uploadSucceed = false;
			this.ProgressValue = 1;
			bool isPreRefreshDataSavingRequired;
			bool isRefreshRequired = this.ValidateUploadRefresh(out isPreRefreshDataSavingRequired);
			// With no refresh and no pre-save needed, the drive data equals the current data. The
			// method reports success without transferring anything and marks the refresh as not
			// executed.
			if (!isPreRefreshDataSavingRequired && isRefreshRequired == false)
			{
				// Refreshing same fdt, DTM & same drive data.
				if (SystemDeviceBrick.IsPS3FDT())
				{
					// On a PS3 FDT whose identification contains "Unity", a yes/no warning dialog
					// is shown; any other FDT gets an informative notification.
					if (GetFdtIdentification() != null && GetFdtIdentification().AsString().Contains("Unity"))
					{
						var cfgMessage = new MsgConf(MsgIco.ico_warning, MsgStyle.yesno, MsgBt.btn01 | MsgBt.btn02,
                                                     Ats48PlusProtocolServices.Properties.Resource.Message_Title_Upload_Status);
						var list = new List<string> { Ats48PlusProtocolServices.Properties.Resource.Message_Refresh_Warn_EqualData };
						SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(cfgMessage, list);
					}
					else
					{
						kernel.ServicesManager.NotifyError(ErrorLevel.INFORMATIVE, Ats48PlusProtocolServices.Properties.Resource.Message_Refresh_Warn_EqualData);
					}
				}
				this._isRefreshExecuted = false;
				return true;
			}
			// When data must be saved first, the upload stops and reports failure.
			if (isPreRefreshDataSavingRequired == true)
			{
				this._isRefreshExecuted = false;
				return false;
			}

			String stackTraceString = String.Empty;
			try
			{
				// The count is cached in a field because the progress thread reads it while the
				// transfer runs.
				this._dictionaryOfFileNamesAndTheirVersionCount = (uint)DictionaryOfFileNamesAndTheirVersion.Count;
				this.UpdateOperateTimeStampAttribute();
				Stopwatch watch = new Stopwatch();
				watch.Start();
				//Uploading the ConfPackage.cfg file 
				byte[] confPackageByte = this.UploadConfPackageFile("User:/Drive/Conf/ConfPackage.cfg");
				watch.Stop();
				watch.Reset();
				// A null or empty package leaves _uploadSucceed false, but any files already in
				// DictionaryOfFileNameAndData are still processed below.
				if (confPackageByte != null && confPackageByte.Length > 0)
				{
					watch.Start();
					// stackTraceString records the current stage, so the error dialog can name
					// where a failure happened.
					stackTraceString = "ConfPackage.cfg";
					UnZipTheConfPackageFile(confPackageByte);
					watch.Stop();
					watch.Start();
					stackTraceString = "DecodeThePckAndCompatibilityFiles";
					DecodeThePckAndCompatibilityFiles();
					stackTraceString = string.Empty;
					watch.Stop();
					_uploadSucceed = true;
				}

				if (DictionaryOfFileNameAndData != null)
				{
					foreach (KeyValuePair<string, byte[]> fileData in DictionaryOfFileNameAndData)
					{
						string strParameterList = null;
						string configurationType = null;
						string fileName = fileData.Key;
						stackTraceString = fileName;
						// Routing example: "Custom/Conf/Drive.cfg" splits into three parts, giving
						// type "Custom/Conf" and list "Drive". A Modules path with "ADV" at index
						// 3 and "Config.eth" at index 5 goes to the Ethernet service; its list
						// stays null, so it is not stored.
						if (fileName.Equals("PrdConfigPackCompat.cfg"))
						{
							configurationType = "PrdConfigPackCompat";
							strParameterList = "PrdConfigPackCompat";
						}
						else
						{
							string[] directoryNames = fileName.Split(new Char[] { '/' });
							if (directoryNames[0].Equals("Custom")
								|| directoryNames[0].Equals("OEM"))
							{
								if (directoryNames[1].Contains("Conf") && directoryNames.Length == 3)
								{
									configurationType = directoryNames[0] + "/" + directoryNames[1];
									strParameterList = directoryNames[2].Split(new char[] { '.' })[0];

								}
							}
							else if (directoryNames[0].Equals("Modules") && directoryNames.Length > 5 &&
									 directoryNames[3].Equals("ADV") && directoryNames[5].Equals("Config.eth"))
							{
								object[] arguments = { fileData.Value };
								ExecuteEtherNetService("UploadRefreshEthernetService", arguments);
							}
						}



						// Only files whose list name has a known version are written into the
						// model; other files are skipped.
						if ((strParameterList != null) && (DictionaryOfFileNamesAndTheirVersion.ContainsKey(strParameterList)))
						{
							DeviceParameterModel.SetFileContent(strParameterList,   DictionaryOfFileNamesAndTheirVersion[strParameterList],
								fileData.Value,  configurationType, CurrentUcAttribute.AsString());
						}
						stackTraceString = String.Empty;
					}
					// Security data is handled once, after all files. The progress call that
					// follows passes the count as both values to show completion.
					ExecuteSecurityService("UploadSecurityServices");
					this.NotifyProgress(Ats48PlusProtocolServices.Properties.Resource.UploadingConfigData,
						this._dictionaryOfFileNamesAndTheirVersionCount, this._dictionaryOfFileNamesAndTheirVersionCount);
				}
			}
			catch (Exception ex)
			{
				// Shows an error dialog with the file list, the failed area and the stack trace,
				// then marks the upload as failed.
				DeviceBrickInstance?.functionManager?.DisplayComplexDialogBoxNoBorder("ErrorMessageDialog", new object[] { "Error2001", " ", GetMoreInformationMessage(ex.StackTrace, stackTraceString) });
				this._uploadSucceed = false;
			}
			return this._uploadSucceed;
		}

		/// <summary>
		/// Creates a dynamic message to be shown to the user string.
		/// </summary>
		/// <param name="stackTrace">stack trace error message.</param>
		/// <param name="failedArea"></param>
		/// <returns> Message to be fed to the custom error message dialog. </returns>
		private string GetMoreInformationMessage(string stackTrace, string failedArea)
		{
			// The header depends on whether the file path could be read. Each received file name
			// follows on its own line, then the failed area if known, then the stack trace.
			string ErrorLocationMessageString = FailedReadingFilePath ? Properties.Resource.ErrorReadingFilePath : Properties.Resource.ErrorReadingFile;
			if (DictionaryOfFileNameAndData != null)
			{
				foreach (KeyValuePair<string, byte[]> fileData in DictionaryOfFileNameAndData)
				{
					ErrorLocationMessageString = ErrorLocationMessageString + fileData.Key + "\n";
				}
				if (failedArea != null && !failedArea.Equals(String.Empty))
				{
					ErrorLocationMessageString = ErrorLocationMessageString + "\n" + Properties.Resource.Failed_Area + failedArea + "\n";
				}
			}

			ErrorLocationMessageString = ErrorLocationMessageString + "\n" + Properties.Resource.Stack_Trace + "\n" + stackTrace;

			return ErrorLocationMessageString;
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Uploads the conf package file
		/// </summary>
		/// <param name="confPackageFilePath"></param>
		/// <returns></returns>
		private byte[] UploadConfPackageFile(string confPackageFilePath)
		{
			FileTransferArgs fileTransferArgs = new FileTransferArgs()
			{
				FileOpenMode = "r",
				FilePath = confPackageFilePath,
				OperationAborted = false
			};
			// The progress thread runs alongside the transfer and ends when
			// UploadFileExecutionCompleted becomes true.
			Thread notifyThread = new Thread(NotifyUploadProgressStatus);
			notifyThread.Start(fileTransferArgs);
			return base.UploadConfPackageFile(fileTransferArgs);
		}

		/// <summary>
		/// Notifies the upload prgress status.
		/// </summary>
		/// <param name="args"></param>
		private void NotifyUploadProgressStatus(object args)
		{
			FileTransferArgs fileTransferArgs = args as FileTransferArgs;
			string connectionType = String.Empty;
			if (fileTransferArgs != null)
			{
				// On each pass, the loop re-reads the O1CT connection type and reports progress
				// only while it is "ADV".
				while (!UploadFileExecutionCompleted)
				{
					IAttribute connTypeAttribute = DeviceParameterModel.GetConfiguration("RAM").GetParameter("O1CT").GetAttribute("Value");

					if (connTypeAttribute != null)
					{
						connectionType = connTypeAttribute.AsString();
					}

					if (!string.IsNullOrEmpty(connectionType) && connectionType == "ADV")
					{
						// Integer scaling example: a count of 10 and 1000 bytes transferred gives
						// 10000 / 2759 = 3.
						uint fileTransferSize = this._dictionaryOfFileNamesAndTheirVersionCount * fileTransferArgs.NumberOfByteTransferred / 2759u;
						this.NotifyProgress(Properties.Resource.UploadingConfigData, this._dictionaryOfFileNamesAndTheirVersionCount,
											fileTransferSize);
					}
				}
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Identifier passed to the base service in the constructor.
		/// </summary>
		private const string UploadDeviceServiceId = "UploadDevice";
		private bool _uploadSucceed;
		/// <summary>
		/// Shared between LoadFromDevice and the progress thread as the progress total.
		/// </summary>
		private uint _dictionaryOfFileNamesAndTheirVersionCount;
		private string _connectMode = null;
		/// <summary>
		/// Starts true and is cleared by LoadFromDevice when no refresh was performed.
		/// </summary>
		private bool _isRefreshExecuted = true;
		#endregion
	}
}
