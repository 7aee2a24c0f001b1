using System;

namespace KernelInterfaces.Techno
{
    /// <summary>
    /// A notification the device's business side sends to the screens through the UI messaging. The UI message library derives the concrete messages from it.
    /// </summary>
    [Serializable]
    public class UiEventMessage
    {
    }
}
