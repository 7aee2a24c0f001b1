namespace RENLAVO.FM
{
    /// <summary>
    /// Settings of a message dialog box: its icon, its buttons, the button it answers by default
    /// and its title; a value, which default(MsgConf) gives with its fields still to set.
    /// </summary>
    public struct MsgConf
    {
        public MsgIco iconType;
        public MsgStyle buttonsList;
        public MsgBt defaultResultButton;
        public string title;

        public MsgConf(MsgIco iconType, MsgStyle buttonsList, MsgBt defaultResultButton, string title)
        {
            this.iconType = iconType;
            this.buttonsList = buttonsList;
            this.defaultResultButton = defaultResultButton;
            this.title = title;
        }
    }
}
