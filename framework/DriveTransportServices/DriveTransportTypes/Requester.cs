namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>Who sends a DTS request: its access level, its device type and its family.</summary>
    public class Requester
    {
        public eAccessLevel accessLevel;
        public eDeviceType deviceType;
        public eFamilyType familyType;
    }
}
