using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System.SecureCommunication;

namespace CommonDtmServices.SecurityPolicy
{
	/// <remarks>
	/// The service overrides the UserCancelsChangePasswordOperation, indicating how this service must behave when the user cancels the request to change password.
	/// This service must be implemented from a specific function manager.
	/// </remarks>
	public class MandatoryCALPasswordChangeService
	: CALPasswordChangeService
	{

		// ==============================================================================
		// CONSTRUCTORS
		// ==============================================================================
		public MandatoryCALPasswordChangeService(IServiceOwner serviceOwner)
			: base(serviceOwner)
		{

		}

		// ==============================================================================
		// PROTECTED METHODS
		// ==============================================================================
		/// <summary>
		/// it returns fakse as cancel should not happen with the initial version of Altivar 320 due to mandatory change password
		/// </summary>
		/// <remarks>
		/// This method overrides the behavior of the standard method. Password change must not be cancelled in DTM
		/// </remarks>
		protected override bool UserCancelsChangePasswordOperation(bool currentPasswordRequired = false)
		{
			try
			{
				// The cancel dialog and timeout flag appear only with a default password and when
				// no current password is required.
				if (LoginCredentialInfo.LoginCredentialRules.DefaultPasswordUsed && !currentPasswordRequired) //  if its false that indicates - its changepassword invoked before login or in off line mode
				{
					((DeviceBrick)this.SystemDevice)?.functionManager?.DisplayComplexDialogBoxNoBorder("CALLoginCancelDialog");
					((DeviceBrick)SystemDevice)?.ProtocolsManager?.SetTimeoutFlag(true);
				}    

            }
			catch (Exception)
			{
				// DO nothing
			}
			// Always false, so a cancel never counts as a completed cancel operation.
			return false;
		}
	}
}
