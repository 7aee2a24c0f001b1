namespace KernelInterfaces.Architecture
{
    /// <summary>Finds the screen of a DTM function and follows the life of the control that shows it.</summary>
    public interface IScreenProvider
    {
        /// <summary>True when a graphical screen serves the function; panelId names it.</summary>
        bool LoadUseOfScreen(string functionId, out string panelId);

        /// <summary>Creates the screen of that id (the panel the DTM registered for it); null when none can be.</summary>
        object CreateScreen(string panelId);

        /// <summary>Asks whether the control showing a screen may close.</summary>
        bool BeforeCloseHMI();

        /// <summary>Asks the frame to close the control of this invocation.</summary>
        bool CloseHMI(string invokeId);

        /// <summary>Tells the frame the control of this invocation was released.</summary>
        void OnHmiRelease(string invokeId);
    }
}
