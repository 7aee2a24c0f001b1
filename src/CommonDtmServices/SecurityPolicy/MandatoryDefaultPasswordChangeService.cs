using ArchitectureLayer.Services;
using ArchitectureLayer.SecureCommunication;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System.SecureCommunication;
using GUILibraryInterfaces.DialogBox;
using CommonDtmServices.Properties;
using KernelInterfaces.Architecture;
using Tools.CyberSecurity;

namespace CommonDtmServices.SecurityPolicy
{
	public class MandatoryDefaultPasswordChangeService
		: DefaultPasswordChangeService
	{

		private LoginCredentialInfoCollection _loginCredentialCollection;

		// ==============================================================================
		// CONSTRUCTORS
		// ==============================================================================
		public MandatoryDefaultPasswordChangeService(IServiceOwner serviceOwner)
			: base(serviceOwner)
		{

		}

		// ==============================================================================
		// PROTECTED METHODS
		// ==============================================================================
		/// <summary>
		/// This method runs when the service is invoked.
		/// </summary>
		/// <param name="arguments">None</param>
		/// <returns>
		/// Returns one element in the array.
		///     ret[0]: Returns a boolean indicating if the user wants to log in without changing the default password. 
		///             In that case returns false so the DTM will stay control panel  is not available.  
		///             Otherwise returns true.
		/// </returns>
		/// <remarks>
		/// This method overrides the default behaviour
		/// </remarks>
		protected override object[] DoExecute(params object[] arguments)
		{
			// Starts as true, so if no reset is requested the login stands as it is.
			var isLoginWithDefaultPassword = true;

			do
			{
				// Each pass re-reads the device policy, which may prompt the user again.
				if (PasswordResetRequested())    //Read the login credential rules for the PasswordResetRequested status to ascertain if the CAL has asked for password reset 
				{
					if (this.OwnerDeviceBrick?.SynchronousServiceExists(this.CALPasswordChangeService) == true)
					{
						var response = this.OwnerDeviceBrick.ExecuteSynchronousDeviceService(this.CALPasswordChangeService);

						if (response != null && response.Length > 0 && response[0] is bool isLoginSuccessful)
						{
							isLoginWithDefaultPassword = isLoginSuccessful;
						}
					}
				}
				else
				{
					isLoginWithDefaultPassword = true;
					break;
				}

			}
			while (!isLoginWithDefaultPassword && !LoginCredentialCollection.GetLoginCredentialInfo(new SlotId()).LoginCredentialRules.DefaultPasswordUsed);

			return new object[] { isLoginWithDefaultPassword };
		}
		/// <summary>
		/// Read the login credential rules for the PasswordResetRequested status to ascertain if the CAL has asked for password reset.
		/// </summary>
		/// <returns>
		/// if password reset is requested, returns TRUE else FALSE.
		/// Testing with BMX CPS: If the password policy is updated by the CAL, at next connection to the CPU from DTM, a message is displayed that invites the user to update the password
		/// </returns>
		private bool PasswordResetRequested()
		{
			var result = false;
			// True when the user declines the do-it-later safety dialog, which asks the policy
			// question again.
			bool isCancelAction = false; //set true when the use clicks the cancel from "Do it later safety dialog"
			//Read the login credential rules for the PasswordResetRequested
			var response = ((DeviceBrick)this.SystemDevice).ProtocolsManager.ExecuteCommunicationService("GetSecurityUserPolicy");
			if (response != null && response.Length > 0 && (response[0] is CredentialRules))
			{
				var loginCredential = LoginCredentialCollection?.GetLoginCredentialInfo(new SlotId());

				if ((loginCredential != null) && loginCredential.HasValidCredentials())
				{
					var credentialRules = response[0] as CredentialRules;

					if (credentialRules != null)
					{
						// The device's fresh rules replace the cached ones for this slot before
						// any check.
						loginCredential.LoginCredentialRules = credentialRules;

						if (loginCredential.LoginCredentialRules != null && loginCredential.LoginCredentialRules.DefaultPasswordUsed)
						{
							result = true;
						}
						// Asks again only for a non-default password with a reset requested; a
						// default password alone already returns true.
						do
						{
							if (loginCredential.LoginCredentialRules != null && !loginCredential.LoginCredentialRules.DefaultPasswordUsed && loginCredential.LoginCredentialRules.PasswordResetRequested)
							{
								// If true prompt the user: "Your device/drive requires a password change. Would you like to change it now?" else check for the external access and exit out of the function
								var messageBoxReturns = ((DeviceBrick)SystemDevice).functionManager.DisplayComplexDialogBoxNoBorder("CALPolicyUpdatePwdResetConfirmDialog", Resources.Message_Title_PwdPolicyUpdateMsg, Resources.Message_PwdPolicyUpdateMsg);
								if (messageBoxReturns != null && messageBoxReturns.Length > 0)
								{
									if (messageBoxReturns[0] is DialogBoxResult dialogueResult)
									{
										result = dialogueResult == DialogBoxResult.Yes;
										if (result)
										{
											break;
										}
										else if (!result)
										{
											var messageBox = ((DeviceBrick)SystemDevice).FunctionManager.DisplayComplexDialogBoxNoBorder("CALPasswordDoItLaterSafetyDialog"); //when user cancel CAL password change message box dialog
											if (messageBox != null && messageBox.Length > 0)
											{
												if (messageBox[0] is DialogBoxResult dialogResult)
												{
													DialogBoxResult isDoLaterSafetyActivated = dialogResult;
													// Any answer other than Yes on the safety dialog
													// repeats the prompt.
													isCancelAction = isDoLaterSafetyActivated != DialogBoxResult.Yes;
												}
											}
										}
									}
								}

							}
						}
						while (isCancelAction); // continue if safety is clicked again 

					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fetched lazily once and cached; it stays null if the kernel or element is missing, and
		/// is looked up again then.
		/// </summary>
		private LoginCredentialInfoCollection LoginCredentialCollection => _loginCredentialCollection ?? (_loginCredentialCollection = kernel?.ElementsProvider?.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials"));
	}
}
