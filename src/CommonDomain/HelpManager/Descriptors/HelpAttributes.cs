/*
 * One help entry: the help context string and its navigation type code, 0 to 3 when set from
 * names.
 */
namespace CommonDomain.HelpManager.Descriptors
{
    public class HelpAttributes : IHelpAttributes
    {
        #region IHelpAttributes Members

        public string HelpContext
        {
            get;
            set;
        }

        public uint NavigationType
        {
            get;
            set;
        }

        #endregion
    }
}
