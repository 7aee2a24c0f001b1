/*
 * Turns the CALChangePasswordService and Security functions of the owning device brick on or off
 * each time the service runs. It reads four attributes from the root device's extra-data
 * parameters: handshake done, continue-in-locked-mode, allow-modification and the synchronized
 * state. The functions are enabled only when the handshake is done, locked mode is off,
 * modification is allowed and the device reads as synchronized. A missing attribute counts as
 * false, so a missing handshake, modification or synchronization attribute disables the functions,
 * while a missing locked-mode attribute does not block enabling them.
 */
using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.SecurityPolicy
{
	/// <summary>
	/// Description of EnableDisableChangePasswordForCAL.
	/// </summary>
	public class EnableDisableChangePasswordForCAL
		: SynchronousService
	{
		#region Local Private Data
		private const string serviceId = nameof(EnableDisableChangePasswordForCAL);
		private const string IsHandshakeDoneAttribPath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsHandshakeDone";

		private const string AllowModificationAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AllowModification";

		private const string SynchronizationAttribPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

		private const string ContinueInLockedModeAttributePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ProtectionStates|PRM#ContinueInLockMode|ATB#value";

		private readonly DeviceBrick _deviceBrick;
		private readonly IDeviceBrick _systemDevice;

		IAttribute _isHandshakeDoneAttribute;

		IAttribute _continueInLockedModeAttribute;
		#endregion Local Private Data

		// ==============================================================================
		// CONSTRUCTORS
		// ==============================================================================
		public EnableDisableChangePasswordForCAL(IDeviceBrick serviceOwner)
			: base(serviceId, (IServiceOwner)serviceOwner)
		{
			// When the owner is not a DeviceBrick, _deviceBrick stays null and _systemDevice is
			// never set. Every attribute read then returns false, and the null-conditional calls
			// leave DoExecute with nothing to enable or disable.
			_deviceBrick = serviceOwner as DeviceBrick;

			if (_deviceBrick != null)
			{
				_systemDevice = this.GetRootDevice(serviceOwner);
			}
		}

		/// <summary>
		/// Climbs ParentDevice links until it reaches a device with no parent or one that is its
		/// own parent. A brick with no parent is returned as it is.
		/// </summary>
		private IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
		{
			IDeviceBrick systemDevice = deviceBrick;

			while (systemDevice.ParentDevice != null && systemDevice.ParentDevice != systemDevice)
			{
				systemDevice = systemDevice.ParentDevice;
			}

			return systemDevice;
		}

		private void EnableDisableCALChangePassword()
		{
			if (this.IsHandshakeDone() && !this.GetLockedModeStatus() && this.AllowModification() && IsOnline())
			{
				_deviceBrick?.FunctionManager?.EnableFunctions(new string[] { "CALChangePasswordService", "Security"});
			}
			else
			{
				_deviceBrick?.FunctionManager?.DisableFunctions(new string[] { "CALChangePasswordService", "Security" });
			}
		}
		private bool IsOnline()
		{
			var isOnline = false;
			// Online only when the synchronized value reads as the exact string "YES"; any other
			// text, or a missing attribute, gives false.
			IAttribute isOnlineAttribute = _systemDevice?.ExtraDataParametersManager?.GetAttribute(SynchronizationAttribPath);
			if (isOnlineAttribute != null)
			{
				isOnline = isOnlineAttribute.AsString() == "YES";
			}
			return isOnline;
		}
		private bool AllowModification()
		{
			var isAllowModification = false;
			IAttribute isAllowModificationAttribute = _systemDevice?.ExtraDataParametersManager?.GetAttribute(AllowModificationAttributePath);
			if (isAllowModificationAttribute != null)
			{
				isAllowModification = isAllowModificationAttribute.AsBoolean();
			}
			return isAllowModification;
		}

		private bool GetLockedModeStatus()
		{
			var result = false;
			// The attribute is fetched again on every call rather than cached once, so a change of
			// locked mode between runs takes effect on the next DoExecute.
			_continueInLockedModeAttribute = _systemDevice?.ExtraDataParametersManager?.GetAttribute(ContinueInLockedModeAttributePath);
			if (_continueInLockedModeAttribute != null)
			{
				result = _continueInLockedModeAttribute.AsBoolean();
			}
			return result;
		}

		private bool IsHandshakeDone()
		{
			bool handshakeResult = false;
			_isHandshakeDoneAttribute = _systemDevice?.ExtraDataParametersManager?.GetAttribute(IsHandshakeDoneAttribPath);
			if (_isHandshakeDoneAttribute != null)
			{
				handshakeResult = _isHandshakeDoneAttribute.AsBoolean();
			}
			return handshakeResult;
		}

		/// <summary>
		/// This method runs when the service is invoked.
		/// </summary>
		/// <param name="arguments">None</param>
		/// <returns>
		/// Returns one element in the array.
		///     ret[0]: Returns true incase of success and false incase of failure.
		/// </returns>
		protected override object[] DoExecute(params object[] arguments)
		{
			// The result is always true, whether the functions were enabled or disabled.
			this.EnableDisableCALChangePassword();
			return new object[] { true };
		}
	}
}
