/*
 * Contract of one help entry: a help context string and a navigation type code.
 */
namespace CommonDomain.HelpManager.Descriptors
{
    public interface IHelpAttributes
    {
        #region Members
        string HelpContext
        {
            get;
            set;
        }

        uint NavigationType
        {
            get;
            set;
        }
        #endregion

    }
}
