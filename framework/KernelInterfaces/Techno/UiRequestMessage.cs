using System;

namespace KernelInterfaces.Techno
{
    /// <summary>
    /// A request a screen's presenter sends to the device's business side through the UI messaging. The UI message library derives the concrete messages from it.
    /// </summary>
    [Serializable]
    public class UiRequestMessage
    {
    }
}
