using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System.SecureCommunication;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;
using Tools.CyberSecurity;

namespace CommonDtmServices.SecurityPolicy
{
	/// <summary>
	/// Inheriting from Login manager service for custom DTM implementation
	/// </summary>
	public class MandatoryLoginManagerService
		: LoginManagerService
	{

		 IAttribute _allowModificationAttribute;
		/// <summary>
		/// Constructor of the login manager service.
		/// </summary>
		/// <param name="serviceOwner">Device brick that owns this service.</param>
		public MandatoryLoginManagerService(IServiceOwner serviceOwner)
			: base(serviceOwner)
		{

		}

		/// <summary>
		/// Responsible for login in to the device.
		/// </summary>
		/// <returns>
		/// Whether the login is successful.
		/// </returns>
		/// <remarks>
		/// Overrides the default behavior of the login manager service. When login happens:
		/// After a successful login, it invokes the default password change service.
		/// And it indicates the result of that as the final login result.
		/// Unsuccessful login -> failure. Login success and password change successful by the user -> success.
		/// Login success and no password change -> failure due to password change mandatory login policy.
		/// </remarks>
		public override bool TryLoginToDevice()
		{
			var isLoginSuccess = false;
			try
			{
				if ((LoginCredential != null) && LoginCredential.HasValidCredentials())
				{
					// Reset the DTM login failure status before the checks
					LoginCredential.ErrorDescription = string.Empty;

					var messageBoxResult = OwnerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("PasswordLogin", LoginCredential.LoginId, LoginCredential.Password);


					if (messageBoxResult != null && messageBoxResult.Length > 0)
					{
						if (messageBoxResult[0] is bool isLogin)
						{
							if (isLogin)
							{
								// checking the kernel.AllowModification is false only if the UserLevel is Operator for other user level its true, but device is offline, and incase of online it requires password change
								var isReadOnlyMode = kernel.UserLevel == UserLevel.Operator && !kernel.AllowModification || this.GetObserverModeInfo();
								if (!isReadOnlyMode && OwnerDeviceBrick.SynchronousServiceExists(DefaultPasswordChangeService))
								{
									var response = OwnerDeviceBrick.ExecuteSynchronousDeviceService(DefaultPasswordChangeService);

									if (response != null && response.Length > 0)
									{
										if (response[0] is bool passwordChangeResult) // User login successful but password change failed
										{
											// The password change result becomes the login result,
											// so a declined change fails the login.
											isLoginSuccess = passwordChangeResult; 
											return isLoginSuccess;
										}
									}
								}


								// In read-only mode the login still succeeds once the rules are
								// read; a default password defers the change until modification is
								// allowed.
								if (isReadOnlyMode && GetCredentialRules())
								{
									if (LoginCredential.LoginCredentialRules.DefaultPasswordUsed)
									{
    								   var parametersMgr = kernel.ElementsProvider.GetElement(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")as ParametersManager.Architecture.ParametersManagerBrick;

									   if (parametersMgr != null)
										{
											var allowModificationAttribute = parametersMgr.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AllowModification") as IAttribute;
											if (allowModificationAttribute != null)
											{
												_allowModificationAttribute = allowModificationAttribute;
												_allowModificationAttribute.ValueChanged += _allowModificationAttribute_ValueChanged;
											}
										}
									}
									isLoginSuccess = true;
								}

							}
							else
							{
								// On failure a second element with the security code is expected;
								// a missing one throws and the catch leaves the login failed.
								var tmp = (QuaveFen.ModbusSecurityManager.E_SECURITY_CODE)messageBoxResult[1];
								switch (tmp)
								{
									case QuaveFen.ModbusSecurityManager.E_SECURITY_CODE.E_SECURITY_CODE_FAILED_PASSWORD_VERIFICATION:
										LoginCredential.ErrorDescription = "MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED";
										break;
									case QuaveFen.ModbusSecurityManager.E_SECURITY_CODE.E_SECURITY_CODE_DRIVE_CONNECTION_ERROR:
										LoginCredential.ErrorDescription = "MODBUS_CODE_DRIVE_CONNECTION_ERROR";
										break;
									case QuaveFen.ModbusSecurityManager.E_SECURITY_CODE.E_SECURITY_CODE_PASSWORD_ERROR:
										LoginCredential.ErrorDescription = "MODBUS_CODE_SECURITY_PASSWORD_ERROR";
										break;
									default:
										LoginCredential.ErrorDescription = "securityCode";
										break;
								}
								// The DTM login failed with an issue. Reset the password field
								LoginCredential.ResetPassword();
							}
						}
					}
				}
			}
			catch (System.Exception) //given only synchronous service is used
			{
			}
			return isLoginSuccess;
		}

		public override void EndExecute()
		{
			if(_allowModificationAttribute != null)
			_allowModificationAttribute.ValueChanged -= _allowModificationAttribute_ValueChanged;

			base.EndExecute();
		}
		private bool GetCredentialRules()
		{
			var result = false;
			var response = ((DeviceBrick)this.SystemDevice).ProtocolsManager.ExecuteCommunicationService("GetSecurityUserPolicy");
			if (response != null && response.Length > 0 && LoginCredential != null && LoginCredential.HasValidCredentials())
			{
				if (response[0] is CredentialRules credentialRules)
				{
					LoginCredential.LoginCredentialRules = credentialRules;
					result = LoginCredential.LoginCredentialRules != null;
				}
			}
			return result;
		}

		private void _allowModificationAttribute_ValueChanged(object sender, IAttribute attribute)
		{
			// Runs the password change the first time modification becomes allowed, then
			// unsubscribes so it runs only once.
			if(attribute != null && attribute.AsBoolean() && OwnerDeviceBrick.SynchronousServiceExists(DefaultPasswordChangeService) && _allowModificationAttribute != null)
			{
				OwnerDeviceBrick.ExecuteSynchronousDeviceService(DefaultPasswordChangeService);
				_allowModificationAttribute.ValueChanged -= _allowModificationAttribute_ValueChanged;
			}
		}
	}
}
