/*
 * Checks, encodes and writes a fixed-size binary configuration that is stored as Base64 text in
 * the first content element's attribute. CanWriteData accepts data of exactly SizeOfConfig bytes,
 * or a larger or smaller size when a downgraded communication flag and mode allow it.
 * EncodeContent decodes the stored text into bytes, and WriteInFile encodes bytes back into that
 * attribute. Each public method swallows every exception and falls back to a default result.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;

namespace ComOptionFileEncoder
{
	public class ComOptionEncoder : FileEncoder
	{
		#region Attributes

	    private const string DriveLessMode = "DRIVE_LESS";
	    private const string DriveSupMode = "DRIVE_SUP";

        /// <summary>
        /// Every size check reads this property, so a subclass that overrides it changes the
        /// expected length everywhere.
        /// </summary>
        protected virtual int SizeOfConfig { get { return 3046; } }

	    private const string DeviceParametersModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
	    private const string ExtraDataParametersModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
	    
		/// <summary>
		/// Attribute paths looked up inside the extra-data parameter manager by DowngradedCom and
		/// DowngradedMode.
		/// </summary>
		private const string Downgradedcompath="MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string Downgradedmodepath="MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";

        private bool _isUnity;
		private bool initialized;

		#endregion Attributes

		#region Methods

		#region Specific Methods

		public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
		{
			bool returnValue = false;
			try
			{
				Initialize();
				// The exact size is always accepted, whatever the downgraded settings are.
				if (fileData?.Length == SizeOfConfig)
				{
					returnValue = true;
				}
                else
                {
                    var envPm =
                        kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId +
                            ExtraDataParametersModelPath);
                    // The size may differ only when the downgraded flag is true. DRIVE_SUP accepts
                    // 3050 bytes but not 3000, and DRIVE_LESS accepts 3000 but not 3050. Any other
                    // mode, including the empty string returned for a missing attribute, leaves
                    // the result false.
                    if (fileData != null && DowngradedCom(envPm))
                    {
                        switch (DowngradedMode(envPm))
                        {
                            case DriveSupMode:
                                if (fileData.Length >= SizeOfConfig)
                                {
                                    returnValue = true;
                                }
                                break;

                            case DriveLessMode:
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

		public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
		{
			// The default result is a zero-filled buffer of SizeOfConfig bytes. It is returned
			// when the content is missing, when the text is not valid Base64 or when the decoded
			// length differs.
			byte[] returnValue = new byte[SizeOfConfig];

			try
			{
				Initialize();
				IList<FileContentElement> contents = fileToEncode?.GetContent();
				var fileContent = contents?.Count > 0 ? contents[0] : null;
				var modelTransformation = fileContent?.GetAttribute()?.AsString();
				if (!string.IsNullOrEmpty(modelTransformation))
				{
					byte[] fileContentBytesArray = Convert.FromBase64String(modelTransformation);

					switch (fileContentBytesArray?.Length)
					{
                        case null:
                            break;

						default:
							// Only an exact length match replaces the buffer. A decoded length of
							// 3045 or 3047 bytes still yields the zero buffer.
							if(SizeOfConfig==fileContentBytesArray.Length)
							{
                                returnValue = fileContentBytesArray;
							}
							break;
					}
				}
			}
			catch (Exception)
			{
			}

			return returnValue;
		}

		public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
		{
			try
			{
				IList<FileContentElement> contents = fileToEncode.GetContent();
				var fileContent = contents?.Count > 0 ? contents[0] : null;

				IAttribute attribute = fileContent?.GetAttribute();
				if (attribute != null)
				{
					// A null fileData throws here, and the catch below drops it, so nothing is
					// written.
					var value = Convert.ToBase64String(fileData);
					if (!"OnlineCompare".Equals(currentUsecase)) // In this usecase the comparison is ORIGINAL vs ORIGINAL. No need to save data in ORIGINAL parameter manager.
					{
                        // ChangeFrom is passed this encoder as the first argument.
                        attribute.ChangeFrom(this, value, true);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion Specific Methods

		#region Additional Methods

		private void Initialize()
		{
			// The lookups run only once, because initialized is set even when the managers or the
			// attribute are missing, so a later call never retries them.
			if (!initialized)
			{
				var device =
					kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId +
					                                                             DeviceParametersModelPath);
				var environmentParameterManager =
					kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId +
					                                                             ExtraDataParametersModelPath);

				if (device != null && environmentParameterManager != null)
				{
                    IModel deviceParameters = device.GetModel("DeviceParameters");

                    {
                        IModel environment = environmentParameterManager.GetModel("Environment");
                        if (environment != null)
                        {
                            var forcedComparisonAttribute =
                                environment.GetChild("CFG#States|CFG#ApplicativeStates|ATB#IsFrameSupportsReconcile") as
                                    IAttribute;
                            // _isUnity becomes true only when the IsFrameSupportsReconcile
                            // attribute exists and reads true. Otherwise it keeps its default of
                            // false.
                            if (forcedComparisonAttribute != null && forcedComparisonAttribute.AsBoolean())
                            {
                                _isUnity = true;
                            }
                        }
                    }

				}
				initialized = true;
			}
		}

        bool DowngradedCom(ParametersManagerBrick envPm)
        {
            // Returns false when the manager or the attribute is missing, so CanWriteData then
            // requires the exact size.
            var returnValue = false;
            var downgradedAtribute = envPm?.GetElement(Downgradedcompath) as IAttribute;
            if (downgradedAtribute != null)
            {
                returnValue = downgradedAtribute.AsBoolean();
            }
            return returnValue;
        }

        /// <summary>
        /// Returns an empty string when the manager or the attribute is missing, and that value
        /// matches neither mode in CanWriteData.
        /// </summary>
        string DowngradedMode(ParametersManagerBrick envPm)
        {
            var downgradedAtribute = envPm?.GetElement(Downgradedmodepath) as IAttribute;
            if (downgradedAtribute != null)
            {
                return downgradedAtribute.AsString();
            }
            return string.Empty;
        }

        #endregion Additional Methods

        #endregion Methods
    }
}
