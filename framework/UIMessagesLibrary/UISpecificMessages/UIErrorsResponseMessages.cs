using System;
using KernelInterfaces.Techno;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>The answer of a business presenter that could not treat a request.</summary>
    [Serializable]
    public class UIErrorsResponseMessages : UiResponseMessage
    {
    }
}
