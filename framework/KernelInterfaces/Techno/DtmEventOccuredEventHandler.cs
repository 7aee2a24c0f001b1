namespace KernelInterfaces.Techno
{
    /// <summary>Raised when the device's business side sends events to the screens.</summary>
    public delegate void DtmEventOccuredEventHandler(UiEventMessage[] eventMessages);
}
