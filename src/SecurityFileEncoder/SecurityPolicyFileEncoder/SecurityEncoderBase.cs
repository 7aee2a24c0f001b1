using System;
using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.SecureCommunication;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Parameters;

namespace SecurityFileEncoder.SecurityPolicyFileEncoder
{
	/// <summary>
	/// Base class for security policy file encoding.
	/// </summary>
	public abstract class SecurityEncoderBase : FileEncoder
	{
		/// <summary>
		/// Appended to the kernel DomainId to locate the parameter manager brick.
		/// </summary>
		private const string PmBrickPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
		/// <summary>
		/// Files shorter than this are rejected before any length byte is read.
		/// </summary>
		private const int MinimumFileLength = 34;

		#region protected abstract or virtual members

		/// <summary>
		/// A default parameter Path to get the custom parameter.
		/// </summary>
		protected virtual string SecurityPolicyParameterPath
		{
			// Empty means no parameter is looked up, so the file is built from the template alone.
			get { return string.Empty; }
		}

		/// <summary>
		/// User slot Id for which the policy is configured
		/// </summary>
		protected virtual SlotId SlotId
		{
			// Written to the model as the "SlotId" attribute when factory data is applied.
			get { return SlotId.User; }
		}

		#endregion

		#region public overriden members

		/// <summary>
		/// Encode the content to send in the file.
		/// </summary>
		/// <param name="fileToEncode">Content to encode</param>
		/// <param name="confName">The configuration to use for encoding</param>
		public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
		{
			// The content and configuration arguments are not used; the file comes only from the
			// policy parameter.
			return PrepareFileToDownLoad();
		}

		/// <summary>
		/// Check if the incoming file is compatible with current file content provider
		/// </summary>
		/// <param name="fileToWriteOn">File to to write to (current file content)</param>
		/// <param name="fileData">File to verify compatibility with</param>
		/// <returns>true if issue found, else false</returns>
		public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
		{
			// No compatibility check is made; every incoming file is accepted.
			return true;
		}

		#endregion

		/// <summary>
		/// Prepare Security policy fileData with default (unchanged) port data
		/// </summary>
		/// <returns>File fileData deserialized</returns>
		protected virtual byte[] PrepareFileToDownLoad()
		{
			// Each section is a length byte followed by its data; the parser below reads the same
			// layout.
			List<byte> downloadData = new List<byte>()
											{
												0x00, //Reserved
												0x01, //File Version Length
												0x01, //File version
												0x01, //ChannelSecurityPolicy
												0x01, //ChannelSecurityPolicy Length
												0x02, //Security Enabled
												0x06, //CETSecurityPolicy Length
												0x04, //CET  PolicyGroupEnabled
												0x01, //CET minimum password Length
												0x1E, // CET Password Reset Days
												0x05, //CET    PolicyModeEnabled
												0x01, //CET PolicyMode
												0x02, //CET PasswordHistory
												0x03, //CET SpecialCharacter
												0x12, //8 Numbers
												0x0C, //6 Numbers
												0x06, //UserSecurityPolicy Length
												0x0D, //      PolicyGroupEnabled
												0x08, // PasswordPolicyEnabled
												0x05, //          MaxLength
												0x41, 0x44, 0x4D, 0x49, 0x4E, //          Login Id ADMIN
												0xFF, //Reserved
												0x00 //Reserved
											};

			// Without a resolvable parameter the template bytes are sent as they stand.
			CALSecurityPolicyParameters parameter = GetSecurityPolicyCustomParameter();
			if (parameter != null)
			{
				//Channel Data
				downloadData.Insert(5, Convert.ToByte(parameter.SecurityEnabled));
				//CET Data
				downloadData.Insert(18, Convert.ToByte(parameter.PolicyMode));
				downloadData.Insert(19, parameter.PasswordHistory);
				downloadData.Insert(20, parameter.SpecialCharacter);
				downloadData.Insert(21, parameter.NumericCharacters);
				downloadData.Insert(22, parameter.AlphaCharacters);
				downloadData.Insert(23, parameter.MinimumLength);
			}
			// A fresh array is built on every call, so callers may keep or change it.
			return downloadData.ToArray();
		}

		/// <summary>
		/// Write the file content to the model
		/// </summary>
		/// <param name="fileToEncode">File content to write</param>
		/// <param name="fileData">The file fileData to use for raw data</param>
		/// <param name="configName">Encoder configuration</param>
		/// <param name="currentUsecase">Use case for which writing apply</param>
		public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string configName, string currentUsecase)
		{
			SecurityPolicyData factorySecurityData = GetRequiredDataFromFile(fileData);
			// The file is still parsed during an online comparison, but the model is left
			// untouched.
			if (!"OnlineCompare".Equals(currentUsecase))
			{
				UpdateDataToParameterModel(factorySecurityData);
			}
		}

		private SecurityPolicyData GetRequiredDataFromFile(byte[] fileData)
		{
			// Shorter or null input yields null, which UpdateDataToParameterModel treats as
			// nothing to apply.
			if (fileData != null && fileData.Length >= MinimumFileLength)
			{
				SecurityPolicyData securityPolicyData = new SecurityPolicyData();
				// Index 0 is a reserved byte, so the first length byte sits at index 1.
				int startIndex = 1;
				byte dataLength = fileData[startIndex];
				securityPolicyData.FileVersion = new byte[dataLength];
				Array.Copy(fileData, startIndex + 1, securityPolicyData.FileVersion, 0, dataLength);
				// Advance past the length byte, the data and one byte after it; with a one-byte
				// version the next length is read at 1 + 1 + 2 = 4.
				startIndex = startIndex + dataLength + 2;

				dataLength = fileData[startIndex];
				securityPolicyData.ChannelSecurityPolicy = new byte[dataLength];
				Array.Copy(fileData, startIndex + 1, securityPolicyData.ChannelSecurityPolicy, 0, dataLength);
				startIndex = startIndex + dataLength + 2;

				dataLength = fileData[startIndex];
				securityPolicyData.CETSecurityPolicy = new byte[dataLength];
				Array.Copy(fileData, startIndex + 1, securityPolicyData.CETSecurityPolicy, 0, dataLength);
				startIndex = startIndex + dataLength + 2;

				dataLength = fileData[startIndex];
				securityPolicyData.UserSecurityPolicy = new byte[dataLength];
				Array.Copy(fileData, startIndex + 1, securityPolicyData.UserSecurityPolicy, 0, dataLength);

				// Null-conditional keeps an absent block from throwing; a zero-length block leaves
				// PasswordPolicy and UserLoginId null.
				if (securityPolicyData.UserSecurityPolicy?.Length > 0)
				{
					// Index 0 of the user block is skipped, so its first length byte is at index
					// 1.
					startIndex = 1;// This 1 represent the CmdCode(2:User Level) in the Data
					dataLength = securityPolicyData.UserSecurityPolicy[startIndex];
					securityPolicyData.PasswordPolicy = new byte[dataLength];
					Array.Copy(securityPolicyData.UserSecurityPolicy, startIndex + 1, securityPolicyData.PasswordPolicy, 0, dataLength);
					// Worked example: a password block of length 6 read at index 1 puts the login
					// length at 1 + 6 + 3 = 10.
					startIndex = startIndex + dataLength + 3;// This 3 represent 1byte for dataLength,CmdCode length(1Byte) and also Fault Id length(1Byte)

					dataLength = securityPolicyData.UserSecurityPolicy[startIndex];
					securityPolicyData.UserLoginId = new byte[dataLength];
					Array.Copy(securityPolicyData.UserSecurityPolicy, startIndex + 1, securityPolicyData.UserLoginId, 0, dataLength);
				}
				return securityPolicyData;
			}
			return null;
		}

		/// <summary>
		/// Update the parameter with the valid factory values.
		/// </summary>
		/// <param name="securityData">Factory security policy data</param>
		protected virtual void UpdateDataToParameterModel(SecurityPolicyData securityData)
		{
			CALSecurityPolicyParameters securityPolicyParameter = GetSecurityPolicyCustomParameter();
			if (securityPolicyParameter != null && securityData != null)
			{
				// SlotId is written on every update, even when no policy block in the file is
				// usable.
				securityPolicyParameter.SetAttributeValue("SlotId", SlotId.ToString());
				// A missing or empty channel block leaves SecurityEnabled as it was.
				if (securityData.ChannelSecurityPolicy?.Length >= 1)
				{
					// Only the first byte counts; any non-zero value reads as true.
					securityPolicyParameter.SetAttributeValue("SecurityEnabled",
																BitConverter.ToBoolean(securityData.ChannelSecurityPolicy, 0).ToString());
				}

				// All six password bytes are read by position, so a shorter block skips the
				// password fields and the login id together.
				if (securityData.PasswordPolicy?.Length >= 6)
				{
					securityPolicyParameter.SetAttributeValue("PolicyMode", securityData.PasswordPolicy[0].ToString());
					securityPolicyParameter.SetAttributeValue("PasswordHistory", securityData.PasswordPolicy[1].ToString());
					securityPolicyParameter.SetAttributeValue("SpecialCharacter", securityData.PasswordPolicy[2].ToString());
					securityPolicyParameter.SetAttributeValue("NumericCharacters", securityData.PasswordPolicy[3].ToString());
					securityPolicyParameter.SetAttributeValue("AlphaCharacters", securityData.PasswordPolicy[4].ToString());
					securityPolicyParameter.SetAttributeValue("MinimumLength", securityData.PasswordPolicy[5].ToString());

					// LoginId is only set inside the password branch, so a file with a login but a
					// short password block leaves LoginId unchanged.
					string loginId = Encoding.Default.GetString(securityData.UserLoginId);
					if (!string.IsNullOrEmpty(loginId))
					{
						securityPolicyParameter.SetAttributeValue("LoginId", loginId);
					}
				}
				// Attribute changes take effect only here, so every SetAttributeValue above must
				// come before this call.
				securityPolicyParameter.ApplyAttributeChanges();
			}
		}

		/// <summary>
		/// Returns null when there is no kernel, no elements provider, no brick, no path, or the
		/// element has another type.
		/// </summary>
		protected virtual CALSecurityPolicyParameters GetSecurityPolicyCustomParameter()
		{
			CALSecurityPolicyParameters parameter = null;
			if (kernel?.ElementsProvider != null && !string.IsNullOrEmpty(SecurityPolicyParameterPath))
			{
				// The brick path is the domain id with PmBrickPath appended directly, so
				// PmBrickPath must keep its leading separator.
				ParametersManagerBrick parameterBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + PmBrickPath);
				parameter = parameterBrick?.GetElement(SecurityPolicyParameterPath) as CALSecurityPolicyParameters;
			}
			return parameter;
		}
	}

	/// <summary>
	/// Helper class for Security policy Data read from factory file.
	/// </summary>
	public class SecurityPolicyData
	{
		/// <summary>
		/// File Version
		/// </summary>
		public byte[] FileVersion { get; set; }
		/// <summary>
		/// Channel Security Policy Enabled.
		/// </summary>
		public byte[] ChannelSecurityPolicy { get; set; }
		/// <summary>
		/// Current environ Threat Security parameter.
		/// </summary>
		public byte[] CETSecurityPolicy { get; set; }
		/// <summary>
		/// User Security policy details.
		/// </summary>
		public byte[] UserSecurityPolicy { get; set; }
		/// <summary>
		/// Password Policy Details.
		/// </summary>
		public byte[] PasswordPolicy { get; set; }
		/// <summary>
		/// Login ID(User name) - Factory Password is empty.
		/// </summary>
		public byte[] UserLoginId { get; set; }
	}
}
