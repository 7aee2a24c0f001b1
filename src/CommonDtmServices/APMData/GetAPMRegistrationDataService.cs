/*
 * Reads the registration text attribute from the extra-data parameter model found through the
 * kernel and splits it into CRLF lines. It then fills a new ApmInfoModel in a fixed order: drive
 * and site fields, then bricks, then braking, panel and plant data chosen by the line count.
 * DoExecute sets _apmInfoModel and _registrationDataSplit first, and the private helpers read
 * those fields, so the helpers only work after that setup. Any exception during parsing ends it
 * early, and whatever was filled so far is returned in a one-element array.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmShared.PanelBuilder;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations;

namespace CommonDtmServices.APMData
{
    /// <summary>
    /// Parses the registration text into an ApmInfoModel. Lines are separated by CRLF and fields by
    /// '§'. Line 0 holds drive and site data, line 1 the bricks, and a line count of 3, 4 or 5
    /// decides whether braking, panel and plant lines follow.
    /// </summary>
    public class GetAPMRegistrationDataService:SynchronousService
    {
        private const string SERVICE_ID = "GetAPMRegistrationDataService";
        /// <summary>
        /// Appended to the kernel's DomainId to build the element key used to look up the parameter
        /// manager brick in the constructor.
        /// </summary>
        private const string EXTRADATAPM = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Attribute path, inside that parameter manager, of the raw registration text that
        /// DoExecute splits into lines.
        /// </summary>
        private const string RegistrationTextDataPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#RegistrationTxtData";
        /// <summary>
        /// Fixed line positions. The braking line is always at 2 when present, while the panel and
        /// plant positions depend on the line count and are passed in from the switch.
        /// </summary>
        private const int DeviceDetailsIndex = 0;
        private const int BrickDetailsIndex = 1;
        private const int BrakingUnitDetailsIndex = 2;
        /// <summary>
        /// Compared with Family after spaces are removed, so a family field of "APM Low Harmonic"
        /// also matches.
        /// </summary>
        private const string APMLowHarmonic = "APMLowHarmonic";

        /// <summary>
        /// Per-call state: _apmInfoModel and _registrationDataSplit are replaced at the start of
        /// each DoExecute and then read by every private helper.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick;
        private ParametersManagerBrick _environmentPM;
        private IProtocolsManagerPort _protocolsManager;
        private ApmInfoModel _apmInfoModel;
        private string[] _registrationDataSplit;

        public GetAPMRegistrationDataService(IServiceOwner serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            // If the owner is not an IDeviceBrick, the protocols manager, kernel and
            // _environmentPM all stay null, and DoExecute returns an empty model.
            _deviceBrick = serviceOwner as IDeviceBrick;
            _protocolsManager = _deviceBrick?.ProtocolsManager;
            // Assigns the inherited kernel field so it can be used for the element lookup below.
            kernel = _deviceBrick?.Kernel;
            if (kernel!=null && kernel.ElementsProvider!= null)
            {
                // May still give null if no element has that key, which DoExecute handles through
                // its null-conditional read.
                _environmentPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + EXTRADATAPM);
                
            }
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            // A fresh model is created on every call, so data from an earlier execution never
            // leaks into this result.
            _apmInfoModel = new ApmInfoModel();
            try
            {
               // The null-conditional chain turns a missing parameter manager or port into null,
               // which skips all parsing.
               var registrationInfoData= _environmentPM?.parameterManagerPort?.GetAttribute(RegistrationTextDataPath);
               if (registrationInfoData!=null)
               {
                   // RemoveEmptyEntries drops blank lines, so "A\r\n\r\nB" gives two lines. This
                   // affects the line count the switch uses.
                   _registrationDataSplit = registrationInfoData.AsString()
                       .Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                   // A single line passes this check, yet line 1 is read below; the resulting
                   // exception is swallowed and a partly filled model is returned.
                   if (_registrationDataSplit.Length > 0 && _registrationDataSplit != null)
                   {
                       // Fields are split with empty entries kept, so positions stay aligned with
                       // DriveDetailIndex. A line with fewer than 14 fields throws on the indexing
                       // below, and the catch leaves the rest unset.
                       var deviceInfoDetails = new List<string>(GetRegistrationDetails(_registrationDataSplit, DeviceDetailsIndex));
                       if (deviceInfoDetails != null)
                       {
                           _apmInfoModel.RegistrationInfo.DeviceInfo.SerialNo = deviceInfoDetails[(int)DriveDetailIndex.DriveSerialNumber];
                           // The parent serial is taken from the drive serial field as well.
                           _apmInfoModel.RegistrationInfo.DeviceInfo.ParentSerialNo = deviceInfoDetails[(int)DriveDetailIndex.DriveSerialNumber];
                           _apmInfoModel.RegistrationInfo.DeviceInfo.ParentReference = deviceInfoDetails[(int)DriveDetailIndex.DriveReference];
                           _apmInfoModel.RegistrationInfo.DeviceInfo.Brand = deviceInfoDetails[(int)DriveDetailIndex.DriveBrand];
                           // Spaces are stripped so the APMLowHarmonic comparison does not depend
                           // on spacing in the text.
                           _apmInfoModel.RegistrationInfo.DeviceInfo.Family = deviceInfoDetails[(int)DriveDetailIndex.DriveFamily].Replace(" ","");
                           _apmInfoModel.RegistrationInfo.DeviceInfo.FirmwareVersion = deviceInfoDetails[(int)DriveDetailIndex.DriveFiwareVersion];
                           
                               _apmInfoModel.RegistrationInfo.OemIntegratorInfo.CustomerName = deviceInfoDetails[(int)DriveDetailIndex.SiteName];
                               _apmInfoModel.RegistrationInfo.OemIntegratorInfo.Country = deviceInfoDetails[(int)DriveDetailIndex.SiteCountry];
                               _apmInfoModel.RegistrationInfo.OemIntegratorInfo.State = deviceInfoDetails[(int)DriveDetailIndex.SiteState];
                               _apmInfoModel.RegistrationInfo.OemIntegratorInfo.City = deviceInfoDetails[(int)DriveDetailIndex.SiteCity];
                               _apmInfoModel.RegistrationInfo.OemIntegratorInfo.ZipCode= deviceInfoDetails[(int)DriveDetailIndex.SitePincode];
                               _apmInfoModel.RegistrationInfo.OemIntegratorInfo.Adress= deviceInfoDetails[(int)DriveDetailIndex.SiteAddress];
                           
                       }

                       // Splitting on both '|' and '§' and removing empties flattens the line. For
                       // example, "R1|S1§R2|S2" becomes R1, S1, R2, S2, which the helpers then
                       // group.
                       var brickItemDetails = _registrationDataSplit[BrickDetailsIndex].Split(new[] { '|', '§' }, StringSplitOptions.RemoveEmptyEntries);
                       if (brickItemDetails != null)
                       {

                           // The list is replaced on each call, so bricks are never appended to a
                           // list from an earlier run.
                           _apmInfoModel.RegistrationInfo.DeviceInfo.BrickInfoList = new List<BrickInfo>();
                           // Low-harmonic drives carry four fields per brick (reference, serial,
                           // AFE reference, AFE serial); others carry two.
                           if (_apmInfoModel.RegistrationInfo.DeviceInfo.Family==APMLowHarmonic)
                           {
                               GetBrickAndAFEDetails(brickItemDetails);
                           }
                           else
                           {
                               GetBrickDetails(brickItemDetails);
                           }
                       }


                       // Any other line count leaves braking, panel and plant data unset.
                       switch (_registrationDataSplit.Length)
                       {

                           // Three lines means device, bricks and braking, with no panel or plant
                           // data.
                           case 3:
                               GetBrakingUnitDetails();

                               break;
                           // Four lines means panel at 2 and plant at 3, and no braking unit.
                           case 4:
                               GetPanelDetails(_registrationDataSplit, 2);
                               GetPlantDetails(_registrationDataSplit, 3);
                               break;
                           // Five lines means braking at 2, panel at 3 and plant at 4.
                           case 5:
                               GetBrakingUnitDetails();
                               GetPanelDetails(_registrationDataSplit, 3);
                               GetPlantDetails(_registrationDataSplit, 4);
                               break;
                       }
                   }
               }
            }
            catch (Exception)
            {

            }

            // The result is returned even after a swallowed exception, so callers get a model that
            // may be only partly filled.
            return new object[] { _apmInfoModel };
        }
        #region Private Methods
        /// <summary>
        /// Splits one line on "§" and keeps empty fields, so "a§§b" gives "a", "", "b". An index
        /// past the last line throws, and DoExecute's catch handles it.
        /// </summary>
        private List<string> GetRegistrationDetails(string[] registrationDataSplit, int index)
        {
            var registrationInfo = new List<string>(registrationDataSplit[index]?.Split(new[] {"§"}, StringSplitOptions.None));
            return registrationInfo;

        }
        /// <summary>
        /// Method to get brick details
        /// </summary>
        private void GetBrickDetails(string[] brickItemDetails)
        {
            // A trailing odd field with no partner is dropped.
            for (int iBrickItemDetailsIndex = 0; iBrickItemDetailsIndex < brickItemDetails.Length; iBrickItemDetailsIndex += 2)
            {
                // Each complete pair becomes one BrickInfo. No AFE module is set here, unlike the
                // low-harmonic path.
                var brickInfo = new BrickInfo();
                if (iBrickItemDetailsIndex + 1 < brickItemDetails.Length)
                {
                    brickInfo.BrickReference = brickItemDetails[iBrickItemDetailsIndex];
                    brickInfo.BrickSerialNo = brickItemDetails[iBrickItemDetailsIndex + 1];
                    _apmInfoModel.RegistrationInfo.DeviceInfo.BrickInfoList.Add(brickInfo);
                }
                
            }

        }

        private void GetBrickAndAFEDetails(string[] brickItemDetails)
        {
            // Incomplete trailing groups of fewer than four fields are dropped.
            for (int iBrickItemDetailsIndex = 0; iBrickItemDetailsIndex < brickItemDetails.Length; iBrickItemDetailsIndex += 4)
            {
                // Each complete group of four becomes one BrickInfo that carries its own
                // AfeModuleInfo.
                var brickInfo = new BrickInfo();
                if (iBrickItemDetailsIndex + 3 < brickItemDetails.Length)
                {
                    brickInfo.BrickReference = brickItemDetails[iBrickItemDetailsIndex];
                    brickInfo.BrickSerialNo = brickItemDetails[iBrickItemDetailsIndex + 1];

                    var afeModuleInfo=new AfeModuleInfo();
                    afeModuleInfo.Reference= brickItemDetails[iBrickItemDetailsIndex + 2];
                    afeModuleInfo.SerialNo = brickItemDetails[iBrickItemDetailsIndex + 3];
                    brickInfo.AfeModule= afeModuleInfo;
                    _apmInfoModel.RegistrationInfo.DeviceInfo.BrickInfoList.Add(brickInfo);
                }

            }
        }


        /// <summary>
        /// Method to get Brake unit details
        /// </summary>
        private void GetBrakingUnitDetails()
        {
            var brakingInfo=new List<string>(GetRegistrationDetails(_registrationDataSplit,BrakingUnitDetailsIndex));
           // Only the first '§' field of the braking line is used, split on '|'. IsBURequired is
           // set even when it holds fewer than four parts.
           var brakingUnitDetails = brakingInfo[0].Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            // Set before the length check, so a short braking line still marks a braking unit as
            // required but leaves BuModuleInfo unset.
            _apmInfoModel.RegistrationInfo.DeviceInfo.IsBURequired = true;
            if (brakingUnitDetails != null && brakingUnitDetails.Length >= 4)
            {
                _apmInfoModel.RegistrationInfo.DeviceInfo.BuModuleInfo=new BUModuleInfo();
                _apmInfoModel.RegistrationInfo.DeviceInfo.BuModuleInfo.Reference=brakingUnitDetails[0];
                _apmInfoModel.RegistrationInfo.DeviceInfo.BuModuleInfo.SerialNo = brakingUnitDetails[1];
                _apmInfoModel.RegistrationInfo.DeviceInfo.BuModuleInfo.BuPowerModuleReference = brakingUnitDetails[2];
                // For example, "R|S|P|x|y|z" gives reference R, serial S, power module reference
                // P, and power module serials x and z.
                _apmInfoModel.RegistrationInfo.DeviceInfo.BuModuleInfo.BuPowerModuleSerialNo = new List<string>();
                // From index 3, only every second part is taken, so parts 3, 5, 7 and so on.
                for (int iBrakeSerialNoIndex = 3; iBrakeSerialNoIndex < brakingUnitDetails.Length; iBrakeSerialNoIndex+=2)
                {
                    _apmInfoModel.RegistrationInfo.DeviceInfo.BuModuleInfo.BuPowerModuleSerialNo.Add(brakingUnitDetails[iBrakeSerialNoIndex]);
                }
               
            }
        }

        /// <summary>
        /// Reads the field's lines at the given index and needs at least two '§' fields (serial,
        /// then commercial reference). With fewer, the panel info keeps its defaults.
        /// </summary>
        private void GetPanelDetails(string[] registrationDataSplit,  int index)
        {
            var getPanelDetails=new List<string>(GetRegistrationDetails(_registrationDataSplit, index));
            if (getPanelDetails != null & getPanelDetails.Count >= 2)
            {
                _apmInfoModel.RegistrationInfo.PanelInfo.PanelSerialNo = getPanelDetails[0];
                _apmInfoModel.RegistrationInfo.PanelInfo.PanelCommRef = getPanelDetails[1];
            }
        }
        /// <summary>
        /// Same layout as the panel line: plant name first, then plant code. With fewer than two
        /// fields, nothing is set.
        /// </summary>
        private void GetPlantDetails(string[] registrationDataSplit, int index)
        {
            var getPlantDetails = new List<string>(GetRegistrationDetails(_registrationDataSplit, index));
            if (getPlantDetails != null & getPlantDetails.Count >= 2)
            {
                _apmInfoModel.RegistrationInfo.PlantDetails.PlantName= getPlantDetails[0];
                _apmInfoModel.RegistrationInfo.PlantDetails.PlantCode= getPlantDetails[1];
            }
        }
        #endregion

        /// <summary>
        /// Field positions in registration line 0, empty fields included; positions 1, 4
        /// and 6 are not read.
        /// </summary>
        public enum DriveDetailIndex
        {
            DriveSerialNumber = 0,
            DriveBrand = 2,
            DriveReference = 3,
            DriveFiwareVersion = 5,
            DriveFamily = 7,
            /// <summary>
            /// Site fields follow the family field directly, in the order city, name, state,
            /// country, address, postcode.
            /// </summary>
            SiteCity = 8,
            SiteName = 9,
            SiteState = 10,
            SiteCountry = 11,
            SiteAddress = 12,
            SitePincode = 13
        }
    }
}
