/*
 * Keeps a device's embedded Ethernet settings and the project's "RAM" parameter configuration in
 * step during upload. After an upload, CheckIpRelatedInfoAfterUpload reads the device's Ethernet
 * info. When the kernel reports IsControlInterfacePlus and no communication card is present, it
 * first validates that info against the project. It then writes the address, mask and gateway into
 * twelve per-octet RAM parameters through UpdateEthernetIpInModel. GetEthernetInfoFromProject
 * works the other way, joining those parameters into dotted strings. Derived classes supply the
 * encoder file parameter names that ValidateUploadRefresh passes on.
 */
using System;
using System.Net;
using CommonDtmShared;
using CommonDtmShared.Ethernet;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace CommonDtmServices.BaseTransferService.Ethernet
{
    public abstract class EmbeddedEthernetConfigurationTransferBase : EthernetConfigurationTransferBase
    {
        /// <summary>
        /// Holds the Ethernet info read from the device by the latest CheckIpRelatedInfoAfterUpload
        /// call; it is replaced on every call.
        /// </summary>
        private EthernetInfo _deviceEmbeddedEthernetInfo;
        /// <summary>
        /// The owner kept as IDeviceBrick so it can be passed to GetEthernetInfoFromDevice.
        /// </summary>
        private readonly IDeviceBrick deviceBrick;
        /// <summary>
        /// Returned as the IdentificationObject of every EthernetIdentificationInfo this class
        /// builds.
        /// </summary>
        private ushort basicIpv4Identification = 0x0301;
        /// <summary>
        /// These three parameter names are passed together, in this order, to
        /// ValidateEthernetUploadRefresh.
        /// </summary>
        protected abstract string EncoderFileNameParameter { get; }
        protected abstract string EncoderFilePathParameter { get; }
        protected abstract string EncoderFileSignatureParameter { get; }
        /// <summary>
        /// Path to the attribute containing the IP information in the project file.
        /// </summary>
        protected virtual string ProjectIpAttributeId
        {
            get { return "ProjectIpInfo"; }
        }
        /// <summary>
        /// Path to the attribute containing the IP information of the device.
        /// </summary>
        protected virtual string DeviceIpAttributeId
        {
            get { return "DeviceIpInfo"; }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceId">The id of the service.</param>
        /// <param name="serviceOwner">The service owner.</param>
        protected EmbeddedEthernetConfigurationTransferBase(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Returns true only when the read, the optional validation and the model update all finish
        /// without an exception; any exception leaves the result false.
        /// </summary>
        protected override bool CheckIpRelatedInfoAfterUpload()
        {
            var continueUpload = false;
            try
            {
                // The communication card check runs before the device read, so its result decides
                // whether the post-upload IP validation applies.
                var isCommCardExists = IsCommunicationCardExists();

                IConfiguration ramConfiguration = DeviceParameterModel.GetConfiguration("RAM");
                _deviceEmbeddedEthernetInfo = GetEthernetInfoFromDevice(deviceBrick, ramConfiguration);

                //validate the current ip of device vs config ip when controller mode is plus
                if (DeviceBrickInstance.Kernel.IsControlInterfacePlus && (!isCommCardExists))
                {
                    IpValidationPostUpload(_deviceEmbeddedEthernetInfo, ProjectIpAttributeId, DeviceIpAttributeId);
                }

                // Runs whether or not validation took place, so the project's RAM parameters
                // receive the device's values unless UpdateEthernetIpInModel skips them.
                UpdateEthernetIpInModel(_deviceEmbeddedEthernetInfo);
                continueUpload = true;
            }
            catch (Exception ex)
            {
                
            }
            return continueUpload;
        }

        /// <summary>
        /// When the kernel is missing or not IsControlInterfacePlus, upload is allowed with no
        /// checks; otherwise the user's answer to the detected file changes decides it; if an
        /// exception occurs, the method returns false.
        /// </summary>
        protected override bool ValidateUploadRefresh(out bool userCancelled)
        {
            userCancelled = false;
            var upload = false;
            try
            {
                if(DeviceBrickInstance?.Kernel != null && DeviceBrickInstance.Kernel.IsControlInterfacePlus)
                {
                    var fileChanges = ValidateEthernetUploadRefresh(EncoderFileNameParameter, EncoderFilePathParameter, EncoderFileSignatureParameter);
                    // A false result from ValidateModification counts as a user cancellation, and
                    // upload is the inverse of that flag.
                    userCancelled = !ValidateModification(fileChanges);
                    upload = !userCancelled;
                }
                else
                {
                    upload = true; //no action
                }
            }
            catch (Exception ex)
            {
                
            }
            return upload;
        }

        /// <summary>
        /// Updates the ip settings in the project file from the ethernet configuration.
        /// </summary>
        /// <param name="ethernetInfo">The ethernet configuration information.</param>
        protected void UpdateEthernetIpInModel(EthernetInfo ethernetInfo)
        {
            // Any exception, including a failed parameter lookup, ends the update silently, so
            // parameter groups already written stay changed.
            try
            {
                if (DeviceParameterModel != null)
                {
                    var ramConfiguration = DeviceParameterModel.GetConfiguration("RAM");

                    // The null-conditional chain yields null when the parameter or attribute is
                    // missing, which skips the whole update; in the next check, a non-null value
                    // must be a boxed short, or the cast throws and ends the method.
                    var ipMode = ramConfiguration?.GetParameter("IM00")?.GetAttribute("Value")?.AsObject();

                    //No action when IP mode is DHCP or when the ip params are null 
                    if ((ipMode != null) && ((short)ipMode != 0)
                        && (ethernetInfo?.IPAddess != null) && (ethernetInfo.SubnetMask != null)
                        && (ethernetInfo.Gateway != null))
                    {
                        //Ip addr
                        IPAddress ipAddress;
                        // Each of the three addresses is parsed on its own, so an unparsable
                        // string skips only its own four parameters.
                        if (IPAddress.TryParse(ethernetInfo.IPAddess, out ipAddress))
                        {
                            var ipAddressBytes = ipAddress.GetAddressBytes();

                            var ip1 = ramConfiguration.GetParameter("IC01").GetAttribute("Value");
                            var ip2 = ramConfiguration.GetParameter("IC02").GetAttribute("Value");
                            var ip3 = ramConfiguration.GetParameter("IC03").GetAttribute("Value");
                            var ip4 = ramConfiguration.GetParameter("IC04").GetAttribute("Value");

                            ip1.ChangeFrom(this, ipAddressBytes[0], true);
                            ip2.ChangeFrom(this, ipAddressBytes[1], true);
                            ip3.ChangeFrom(this, ipAddressBytes[2], true);
                            ip4.ChangeFrom(this, ipAddressBytes[3], true);
                        }
                        //Subnet mask
                        IPAddress subnetAddress;
                        if (IPAddress.TryParse(ethernetInfo.SubnetMask, out subnetAddress))
                        {
                            var subnetAddressBytes = subnetAddress.GetAddressBytes();

                            var subnetMask1 = ramConfiguration.GetParameter("IM01").GetAttribute("Value");
                            var subnetMask2 = ramConfiguration.GetParameter("IM02").GetAttribute("Value");
                            var subnetMask3 = ramConfiguration.GetParameter("IM03").GetAttribute("Value");
                            var subnetMask4 = ramConfiguration.GetParameter("IM04").GetAttribute("Value");

                            subnetMask1.ChangeFrom(this, subnetAddressBytes[0], true);
                            subnetMask2.ChangeFrom(this, subnetAddressBytes[1], true);
                            subnetMask3.ChangeFrom(this, subnetAddressBytes[2], true);
                            subnetMask4.ChangeFrom(this, subnetAddressBytes[3], true);
                        }
                        //Gateway
                        IPAddress gatewayAddress;
                        if (IPAddress.TryParse(ethernetInfo.Gateway, out gatewayAddress))
                        {
                            var gatewayAddressBytes = gatewayAddress.GetAddressBytes();

                            var gateway1 = ramConfiguration.GetParameter("IG01").GetAttribute("Value");
                            var gateway2 = ramConfiguration.GetParameter("IG02").GetAttribute("Value");
                            var gateway3 = ramConfiguration.GetParameter("IG03").GetAttribute("Value");
                            var gateway4 = ramConfiguration.GetParameter("IG04").GetAttribute("Value");

                            // The gateway octets follow the same first-to-fourth order into IG01
                            // to IG04.
                            gateway1.ChangeFrom(this, gatewayAddressBytes[0], true);
                            gateway2.ChangeFrom(this, gatewayAddressBytes[1], true);
                            gateway3.ChangeFrom(this, gatewayAddressBytes[2], true);
                            gateway4.ChangeFrom(this, gatewayAddressBytes[3], true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Builds a new EthernetInfo from the given configuration; if a step throws, the object is
        /// still returned with only the fields set before the failure.
        /// </summary>
        protected override EthernetInfo GetEthernetInfoFromProject(IConfiguration ramConfiguration)
        {
            var ethernetInfo = new EthernetInfo();
            try
            {
                ethernetInfo.DeviceName = DeviceNameDataHandler.GetDeviceNameFromModel();
                var ipMode = ramConfiguration.GetParameter("IM00").GetAttribute("Value");
                // The attribute value is unboxed as short and then widened to int, so it must hold
                // a boxed short.
                ethernetInfo.IPMode = (int) (short) ipMode.AsObject();
                ethernetInfo.IPModeLabel = ipMode.AsDisplayedValue();

                var ethernetIp1 = ramConfiguration.GetParameter("IC01").GetAttribute("Value").AsString();
                var ethernetIp2 = ramConfiguration.GetParameter("IC02").GetAttribute("Value").AsString();
                var ethernetIp3 = ramConfiguration.GetParameter("IC03").GetAttribute("Value").AsString();
                var ethernetIp4 = ramConfiguration.GetParameter("IC04").GetAttribute("Value").AsString();
                ethernetInfo.IPAddess = $"{ethernetIp1}.{ethernetIp2}.{ethernetIp3}.{ethernetIp4}";

                // The same four variables are reused to build the subnet mask and then the
                // gateway.
                ethernetIp1 = ramConfiguration.GetParameter("IM01").GetAttribute("Value").AsString();
                ethernetIp2 = ramConfiguration.GetParameter("IM02").GetAttribute("Value").AsString();
                ethernetIp3 = ramConfiguration.GetParameter("IM03").GetAttribute("Value").AsString();
                ethernetIp4 = ramConfiguration.GetParameter("IM04").GetAttribute("Value").AsString();
                ethernetInfo.SubnetMask = $"{ethernetIp1}.{ethernetIp2}.{ethernetIp3}.{ethernetIp4}";

                ethernetIp1 = ramConfiguration.GetParameter("IG01").GetAttribute("Value").AsString();
                ethernetIp2 = ramConfiguration.GetParameter("IG02").GetAttribute("Value").AsString();
                ethernetIp3 = ramConfiguration.GetParameter("IG03").GetAttribute("Value").AsString();
                ethernetIp4 = ramConfiguration.GetParameter("IG04").GetAttribute("Value").AsString();
                ethernetInfo.Gateway = $"{ethernetIp1}.{ethernetIp2}.{ethernetIp3}.{ethernetIp4}";
            }
            catch (Exception)
            {
            }
            return ethernetInfo;
        }

        /// <summary>
        /// Builds a new instance on every read, pairing the fixed identification value with the
        /// "IM00" parameter id.
        /// </summary>
        protected override EthernetIdentificationInfo EthernetIdentificationInfo 
        {
            get
            {
                return new EthernetIdentificationInfo
                {
                    IdentificationObject = basicIpv4Identification,
                    IpMode = "IM00"
                };
            }
            
        }
    }
}
