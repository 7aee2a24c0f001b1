using System;

namespace KernelInterfaces.Techno
{
    /// <summary>
    /// The answer to a UiRequestMessage. The UI message library derives the concrete messages from it.
    /// </summary>
    [Serializable]
    public class UiResponseMessage
    {
    }
}
