namespace FortisParametersManager
{
    /// <summary>
    /// The device configuration files whose name the parameter handler looks for in a file's name.
    /// </summary>
    public enum DeviceConfigurationFiles
    {
        PrdConfigPackCompat
    }
}
