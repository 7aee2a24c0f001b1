namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>Sub codes of the safety module's service, after password configuration (1), unlock (2), validation (3) and confirmation (4).</summary>
    public enum eExecute_Service_Sub_Code : byte
    {
        Safety_Configuration_Readback = 0x05,
        Safety_Configuration_Refuse = 0x06
    }
}
