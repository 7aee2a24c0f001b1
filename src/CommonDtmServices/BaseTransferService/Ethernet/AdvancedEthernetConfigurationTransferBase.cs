/*
 * An abstract Ethernet transfer service that adds two steps around an upload. The first is a
 * pre-check, through ValidateEthernetUploadRefresh and ValidateModification, that runs on devices
 * whose kernel reports IsControlInterfacePlus and may report a user cancellation. The second,
 * after the upload, reads the device's IP settings and writes them into the model's RAM
 * configuration. IP address, subnet mask and gateway are each stored as four byte-sized parameters
 * (IC11–IC14, IM11–IM14, IG11–IG14), and IM10 holds the IP mode. GetEthernetInfoFromProject joins
 * those bytes into dotted strings, while UpdateOptionIpInModel splits parsed addresses back into
 * them.
 */
using System;
using System.Linq;
using KernelInterfaces.Techno;
using System.Windows.Forms;
using CommonDtmServices.BaseTransferService.Dialogs;
using CommonDtmServices.BaseTransferService.Utilities;
using CommonDtmShared.Ethernet;
using ParametersManager.Valorizations.Attributes;
using System.Net;

namespace CommonDtmServices.BaseTransferService.Ethernet
{
    /// <summary>
    /// Base class to manage all Transfer for an advanced ACPR5 protocol
    /// </summary>
    public abstract class AdvancedEthernetConfigurationTransferBase : EthernetConfigurationTransferBase
    {
        /// <summary>
        /// Name of the encoder parameter
        /// </summary>
        protected abstract string EncoderFileNameParameter { get; }

        /// <summary>
        /// File name of the encoder parameter
        /// </summary>
        protected abstract string EncoderFilePathParameter { get; }

        /// <summary>
        /// Name of the encoder signature parameter
        /// </summary>
        protected abstract string EncoderFileSignatureParameter { get; }

        /// <summary>
        /// Attribute id of the IP information in the project
        /// </summary>
        protected virtual string ProjectIpAttributeId => "ProjectOptionIpInfo";

        /// <summary>
        /// Attribute id of the IP information in the device
        /// </summary>
        protected virtual string DeviceIpAttributeId => "DeviceOptionIpInfo";

        /// <summary>
        /// IP information received from device constructed from ethernet configuration parameters
        /// </summary>
        private EthernetInfo _deviceOptionEthernetInfo;

        /// <summary>
        /// Instantiate a new advanced ethernet transfer service with provided
        /// service identifier and service owner.
        /// </summary>
        /// <param name="serviceId">The identifier of service</param>
        /// <param name="serviceOwner">The service owner</param>
        protected AdvancedEthernetConfigurationTransferBase(string serviceId, RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
        }

        /// <summary>
        /// Check Refresh upload if there are hardware / software mismatch
        /// </summary>
        /// <param name="userCancelled">(out) true if user cancelled</param>
        /// <returns>true if able to continue / false if upload has to stop</returns>
        protected override bool ValidateUploadRefresh(out bool userCancelled)
        {
            // Result starts as false. If anything below throws, the method returns false with
            // userCancelled false, which stops the upload without reporting a cancellation.
            userCancelled = false;
            bool Result = false;
            try
            {
                // Only devices whose kernel reports IsControlInterfacePlus are checked. A missing
                // brick or kernel, or any other device, lets the upload continue with true.
                if (DeviceBrickInstance?.Kernel != null && DeviceBrickInstance.Kernel.IsControlInterfacePlus)
                {
                    // The subclass's encoder name, path and signature parameters determine the
                    // kind of dataset loss the upload would cause. ValidateModification returns
                    // false when that change is refused, and the refusal is recorded as a user
                    // cancellation.
                    TypeOfDatasetChange typeOfDatasetLossOnUpload = ValidateEthernetUploadRefresh(this.EncoderFileNameParameter, this.EncoderFilePathParameter, this.EncoderFileSignatureParameter);
                    userCancelled = (false == ValidateModification(typeOfDatasetLossOnUpload));


                    // On this path Result is simply the inverse of userCancelled.
                    Result = !userCancelled;
                }
                else
                {
                    Result = true;
                }
            }
            catch (System.Exception)
            {

            }
            return Result;
        }

        /// <summary>
        /// This function updates IP of the model if advanced features are available.
        /// </summary>
        /// <returns>true if an action has been taken</returns>
        protected override bool CheckIpRelatedInfoAfterUpload()
        {
            // Reports whether any IP handling ran. It stays false when there is no communication
            // card, or when a step throws before any action is recorded.
            bool isAction = false;
            try
            {
                ((RENLAVO.SysDev.Architecture.DeviceBrick)this.SystemDeviceBrick).ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#RefreshIpInfo");

                // The card check gates every step below. The device's Ethernet info is read from
                // the RAM configuration only when a card is present, and it is kept in
                // _deviceOptionEthernetInfo for the two steps that use it.
                bool isThereCommunicationCard = IsCommunicationCardExists();
                var ramConfiguration = this.DeviceParameterModel.GetConfiguration("RAM");
                if (isThereCommunicationCard)
                {
                    this._deviceOptionEthernetInfo = GetEthernetInfoFromDevice(DeviceBrickInstance, ramConfiguration);
                }

                // On IsControlInterfacePlus devices, the device info is first checked against the
                // attributes named by ProjectIpAttributeId and DeviceIpAttributeId, before the
                // model is updated below.
                if (DeviceBrickInstance.Kernel.IsControlInterfacePlus)
                {
                    if (isThereCommunicationCard)
                    {
                        this.IpValidationPostUpload(this._deviceOptionEthernetInfo, ProjectIpAttributeId, DeviceIpAttributeId);
                        isAction = true;
                    }
                }

                if (isThereCommunicationCard)
                {
                    // Runs for every device with a card, after the optional validation. The
                    // model's IC, IM and IG parameters then hold what was read from the device,
                    // unless IP mode is manual.
                    this.UpdateOptionIpInModel(this._deviceOptionEthernetInfo);
                    isAction = true;
                }
            }
            catch (System.Exception)
            {

            }
            return isAction;
        }

        /// <summary>
        /// Update IP Address / Gateway / Mask of the model from ethernetInfo
        /// </summary>
        /// <param name="ethernetInfo">A nullable ethernet information</param>
        private void UpdateOptionIpInModel(EthernetInfo ethernetInfo)
        {
            //Check ip mode
            if (this.DeviceParameterModel != null)
            {
                var ramConfiguration = this.DeviceParameterModel.GetConfiguration("RAM");
                object ipMode = ramConfiguration?.GetParameter("IM10")?.GetAttribute("Value")?.AsObject();
                // Only an IM10 value of 0 returns before any write; a null IM10 value does not
                // stop the update.
                if (ipMode != null && ((short)ipMode) == 0x0)
                {
                    return; // Ip mode is set to "Manual", no need to set it
                }

                // All three strings must be present, but each is parsed on its own. A valid
                // address with an unparsable mask still updates IC11–IC14 and skips IM11–IM14.
                if (ethernetInfo?.IPAddess != null && ethernetInfo?.SubnetMask != null && ethernetInfo?.Gateway != null)
                {
                    if (IPAddress.TryParse(ethernetInfo.IPAddess, out IPAddress newIP))
                    {
                        byte[] ipBytes = newIP.GetAddressBytes();
                        IExtendedAttribute ipMember0 = ramConfiguration.GetParameter("IC11").GetAttribute("Value");
                        IExtendedAttribute ipMember1 = ramConfiguration.GetParameter("IC12").GetAttribute("Value");
                        IExtendedAttribute ipMember2 = ramConfiguration.GetParameter("IC13").GetAttribute("Value");
                        IExtendedAttribute ipMember3 = ramConfiguration.GetParameter("IC14").GetAttribute("Value");
                        ipMember0.ChangeFrom(this, ipBytes[0]);
                        ipMember1.ChangeFrom(this, ipBytes[1]);
                        ipMember2.ChangeFrom(this, ipBytes[2]);
                        ipMember3.ChangeFrom(this, ipBytes[3]);
                    }

                    if (IPAddress.TryParse(ethernetInfo.SubnetMask, out IPAddress newSM))
                    {
                        byte[] ipBytes = newSM.GetAddressBytes();
                        IExtendedAttribute smMember0 = ramConfiguration.GetParameter("IM11").GetAttribute("Value");
                        IExtendedAttribute smMember1 = ramConfiguration.GetParameter("IM12").GetAttribute("Value");
                        IExtendedAttribute smMember2 = ramConfiguration.GetParameter("IM13").GetAttribute("Value");
                        IExtendedAttribute smMember3 = ramConfiguration.GetParameter("IM14").GetAttribute("Value");
                        smMember0.ChangeFrom(this, ipBytes[0]);
                        smMember1.ChangeFrom(this, ipBytes[1]);
                        smMember2.ChangeFrom(this, ipBytes[2]);
                        smMember3.ChangeFrom(this, ipBytes[3]);
                    }

                    if (IPAddress.TryParse(ethernetInfo.Gateway, out IPAddress newGW))
                    {
                        // Gateway bytes go to IG11–IG14 in the same order.
                        byte[] ipBytes = newGW.GetAddressBytes();
                        IExtendedAttribute gwMember0 = ramConfiguration.GetParameter("IG11").GetAttribute("Value");
                        IExtendedAttribute gwMember1 = ramConfiguration.GetParameter("IG12").GetAttribute("Value");
                        IExtendedAttribute gwMember2 = ramConfiguration.GetParameter("IG13").GetAttribute("Value");
                        IExtendedAttribute gwMember3 = ramConfiguration.GetParameter("IG14").GetAttribute("Value");
                        gwMember0.ChangeFrom(this, ipBytes[0]);
                        gwMember1.ChangeFrom(this, ipBytes[1]);
                        gwMember2.ChangeFrom(this, ipBytes[2]);
                        gwMember3.ChangeFrom(this, ipBytes[3]);
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves ethernet information from current project
        /// </summary>
        /// <param name="ramConfiguration">Configuration tree of IM/IC IP addresses</param>
        /// <returns>Ethernet configuration information</returns>
        protected override EthernetInfo GetEthernetInfoFromProject(ParametersManager.Valorizations.Configurations.IConfiguration ramConfiguration)
        {
            // Created before the try, so the method always returns an object. Fields filled before
            // a failure stay set, and the later ones keep their defaults.
            EthernetInfo ethernetInfo = new EthernetInfo();

            try
            {
                // The device name is taken from the model, not from the RAM configuration.
                ethernetInfo.DeviceName = DeviceNameDataHandler.GetDeviceNameFromModel();
                IExtendedAttribute ipParameter = ramConfiguration.GetParameter("IM10").GetAttribute("Value");
                // IM10's value is boxed as a short, so it is unboxed to short before being widened
                // to int. IPModeLabel keeps the displayed text of the same value.
                ethernetInfo.IPMode = (int)(short)(object)ipParameter.AsObject();
                ethernetInfo.IPModeLabel = ipParameter.AsDisplayedValue();

                string ipv40 = ramConfiguration.GetParameter("IC11").GetAttribute("Value").AsString();
                string ipv41 = ramConfiguration.GetParameter("IC12").GetAttribute("Value").AsString();
                string ipv42 = ramConfiguration.GetParameter("IC13").GetAttribute("Value").AsString();
                string ipv43 = ramConfiguration.GetParameter("IC14").GetAttribute("Value").AsString();

                // Each part is the parameter's string form, and the parts are joined with dots, so
                // 192, 0, 2 and 10 give 192.0.2.10. No validation is done here.
                ethernetInfo.IPAddess = ipv40 + "." + ipv41 + "." + ipv42 + "." + ipv43;

                string subnet0 = ramConfiguration.GetParameter("IM11").GetAttribute("Value").AsString();
                string subnet1 = ramConfiguration.GetParameter("IM12").GetAttribute("Value").AsString();
                string subnet2 = ramConfiguration.GetParameter("IM13").GetAttribute("Value").AsString();
                string subnet3 = ramConfiguration.GetParameter("IM14").GetAttribute("Value").AsString();

                ethernetInfo.SubnetMask = subnet0 + "." + subnet1 + "." + subnet2 + "." + subnet3;

                string gateway0 = ramConfiguration.GetParameter("IG11").GetAttribute("Value").AsString();
                string gateway1 = ramConfiguration.GetParameter("IG12").GetAttribute("Value").AsString();
                string gateway2 = ramConfiguration.GetParameter("IG13").GetAttribute("Value").AsString();
                string gateway3 = ramConfiguration.GetParameter("IG14").GetAttribute("Value").AsString();

                ethernetInfo.Gateway = gateway0 + "." + gateway1 + "." + gateway2 + "." + gateway3;
            }
            catch (Exception)
            {
            }

            return ethernetInfo;
        }

        /// <summary>
        /// Ethernet Identification information 
        /// </summary>
        protected override EthernetIdentificationInfo EthernetIdentificationInfo
        {
            get
            {
                // Builds a new instance on each read, pairing optionIpv4Identification with the
                // name of the IP mode parameter, IM10.
                return new EthernetIdentificationInfo() { IdentificationObject = optionIpv4Identification, IpMode = "IM10" };
            }
        }

        /// <summary>
        /// Passed as IdentificationObject by EthernetIdentificationInfo; nothing in this class
        /// changes it.
        /// </summary>
        private ushort optionIpv4Identification = 0x0302;
    }
}
