using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace CommonDtmPanels.MyDevice.InformationTopology
{
    /// <summary>
    /// One row of a device's structure grid (the device, a board or an option slot). A change of
    /// any value is announced, so the grid bound to the rows' list shows it at once.
    /// </summary>
    public class CommonDeviceInformation : INotifyPropertyChanged
    {
        private string slot;
        private string card;
        private string reference;
        private string serialNumber;
        private string fieldBus;
        private string address;
        private string version;
        private string vendorName;
        private Image helpLink;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Slot { get => slot; set => Set(ref slot, value); }
        public string Card { get => card; set => Set(ref card, value); }
        public string Reference { get => reference; set => Set(ref reference, value); }
        public string SerialNumber { get => serialNumber; set => Set(ref serialNumber, value); }
        public string FieldBus { get => fieldBus; set => Set(ref fieldBus, value); }
        public string Address { get => address; set => Set(ref address, value); }
        public string Version { get => version; set => Set(ref version, value); }
        public string VendorName { get => vendorName; set => Set(ref vendorName, value); }
        public Image HelpLink { get => helpLink; set => Set(ref helpLink, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
