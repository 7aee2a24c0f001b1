/*
 * Picks the device picture path from the drive's size and reference attributes and sends it as
 * linked data under the DeviceBitmap key. On initialization it looks up both attributes,
 * subscribes to their changes when both exist and pushes a first path. While subscribed, a change
 * to either attribute rebuilds and resends the path, and release removes the same handlers.
 */
using System.Collections.Generic;
using CommonDtmPresenter.MyDevice;
using ParametersManager.Valorizations.Attributes;

namespace ATVK2DtmKernelPresenters.MyDevice
{
    public class K2MyDeviceBusinessPresenter : CommonMyDeviceBusinessPresenter
    {
        /// <summary>
        /// Size codes grouped as LHP; no code appears in both this list and the HHP list, so a size
        /// maps to at most one type.
        /// </summary>
        private static readonly List<string> _sizesOfLhpDevice
            = new List<string>() { "0", "1", "2A", "2B", "A0", "A1", "A2" };

        private static readonly List<string> _sizesOfHhpDevice
            = new List<string>() { "3", "4", "5", "6", "7A", "7B", "A3", "B", "C" };

        /// <summary>
        /// Keyed by list instance rather than by size string, so the code only walks it in full and
        /// never looks a size up directly.
        /// </summary>
        private static readonly Dictionary<List<string>, string> _deviceTypeBySizes =
                                                                  new Dictionary<List<string>, string>()
                                                               {
                                                                   { _sizesOfLhpDevice, "LHP" },
                                                                   { _sizesOfHhpDevice, "HHP" },
                                                               };

        private IAttribute _sizeAttribute;

        private IAttribute _referenceAttribute;

        private const string Lhp = "LHP";

        private const string Hhp = "HHP";

        private const string LhpN4ZReferencePath
            = @"Bitmaps\ATVK2\ATH600_IoP_S2B_IP20_LHP_N4Z.png";

        private const string LhpN4ReferencePath
            = @"Bitmaps\ATVK2\ATH600_IoP_S1_IP21_LHP_N4.png";

        private const string HhpN4ZReferencePath
            = @"Bitmaps\ATVK2\ATH600_IoP_S4_IP00_HHP_N4Z.png";

        private const string HhpN4ReferencePath
            = @"Bitmaps\ATVK2\ATH600_IoP_S4_IP21_HHP_N4.png";

        private const string DeviceBitmap = "DeviceBitmap";

        private const string DriveSizeAttribute = "Drive_SIZE";

        private const string DriveReferenceAttribute = "Drive_Reference";

        private const string ZReferenceSuffix = "Z";

        public override bool InitializePresenter(string id)
        {
            // Runs before the lookups below, which read the inherited _driveIdentification; if
            // that is null both attributes stay null.
            base.InitializePresenter(id);
             _sizeAttribute = _driveIdentification?.GetAttribute(DriveSizeAttribute);
            _referenceAttribute =  _driveIdentification?.GetAttribute(DriveReferenceAttribute);

            // Handlers are attached only when both attributes exist, and ReleasePresenter detaches
            // under the same test, so the two stay paired.
            if (_sizeAttribute != null && _referenceAttribute != null)
            {
                _sizeAttribute.ValueChanged += DriveSizeOrReferenceValueChanged;
                _referenceAttribute.ValueChanged += DriveSizeOrReferenceValueChanged;
            }

            // Called even when an attribute was not found, in which case an empty path is
            // sent.
            InitializeBitMapPath();

            // Returns true whatever the base call returned.
            return true;
        }

        public override bool ReleasePresenter()
        {
            if (_sizeAttribute != null && _referenceAttribute != null)
            {
                _sizeAttribute.ValueChanged -= DriveSizeOrReferenceValueChanged;
                _referenceAttribute.ValueChanged -= DriveSizeOrReferenceValueChanged;
            }

            return base.ReleasePresenter();
        }

        private void InitializeBitMapPath()
        {
            string size = _sizeAttribute?.AsString();
            string deviceType = string.Empty;

            // Checks every entry; a null or unknown size matches none and leaves deviceType empty.
            // Example: size "7A" is in the HHP list, so deviceType becomes "HHP".
            foreach (var deviceTypeBySize in _deviceTypeBySizes)
            {
                if (deviceTypeBySize.Key.Contains(size))
                {
                    deviceType = deviceTypeBySize.Value;
                }
            }

            // False when the reference attribute is missing or its value is null, so those cases
            // select the non-Z picture.
            bool referenceHasZSuffix = _referenceAttribute?.AsString()?.EndsWith(ZReferenceSuffix) == true;
            string bitMapPath = string.Empty;

            // Each type has one guard per suffix state, so a known type always yields a path; an
            // empty deviceType matches no case and an empty path is sent. Example: size "2A" with
            // a reference ending in Z gives LhpN4ZReferencePath.
            switch (deviceType)
            {
                case Lhp when referenceHasZSuffix == false:
                       bitMapPath = LhpN4ReferencePath;                    
                    break;
                case Lhp when referenceHasZSuffix:
                       bitMapPath =LhpN4ZReferencePath;                    
                    break;
                case Hhp when referenceHasZSuffix:
                       bitMapPath =HhpN4ZReferencePath;                   
                    break;
                case Hhp when referenceHasZSuffix == false:
                        bitMapPath = HhpN4ReferencePath;                  
                    break;
            }
            NotificationLinkedDataHasChanged(DeviceBitmap, bitMapPath);
        }

        /// <summary>
        /// Shared by both attributes' ValueChanged events; the sender and attribute arguments are
        /// ignored because the path is rebuilt from both current values.
        /// </summary>
        private void DriveSizeOrReferenceValueChanged(object send, IAttribute attribute)
        {
            InitializeBitMapPath();
        }
    }
}
