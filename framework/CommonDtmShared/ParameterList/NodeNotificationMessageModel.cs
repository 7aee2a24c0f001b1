namespace CommonDtmShared.ParameterList
{
    /// <summary>
    /// The message shown when a node of the parameter list is selected, and whether it is shown
    /// only once.
    /// </summary>
    public class NodeNotificationMessageModel
    {
        public string NodeId { get; set; }

        public string Message { get; set; }

        public bool ShowMessageOnlyOnce { get; set; }

        public bool IsMessageShown { get; set; }
    }
}
