using ArchitectureLayer.Informations;
using ArchitectureLayer.Architecture;


namespace RENLAVO.FM.Information
{
    /// <summary>
    /// Information storing the current private UI border style
    /// </summary>
    public class PrivateDialogBorderStyleInfo : ArchitectureLayer.Informations.Information
    {
        #region Constants and enums
        // Value of property of information if displaying with border
        public const string BORDERED_VALUE = "true";

        // Value of property of information if displaying without border
        public const string BORDERLESS_VALUE = "false";

        // Information id
        private const string INFORMATION_ID = "PrivateDialogBorderStyle";
        #endregion

        #region Fields
        // current private UI border sytle. Started value is "true"
        private string currentBorderStyle = BORDERED_VALUE;
        #endregion


        #region properties

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="informationOwner">information's owner</param>
        public PrivateDialogBorderStyleInfo(IArchitectureElement informationOwner)
            :
            base(INFORMATION_ID, informationOwner, InformationVisibility.IsVisible)
        {
            // Publishes the starting value so consumers see "true" (bordered) from construction
            // on, before DisplayBorderStyle is ever called.
            NotifyInformationChanged(currentBorderStyle);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Display private dialogue bordered or not
        /// </summary>
        /// <param name="newValue">True for private UI to be with border</param>
        public void DisplayBorderStyle(bool newValue)
        {
            // Notification is sent only on an actual change; calling twice with the same value
            // notifies once.
            bool bModified = false;
            if (newValue && (currentBorderStyle != BORDERED_VALUE))
            {
                bModified = true;
                currentBorderStyle = BORDERED_VALUE;
            }
            else if((false == newValue) && (currentBorderStyle != BORDERLESS_VALUE))
            {
                bModified = true;
                currentBorderStyle = BORDERLESS_VALUE;
            }
            // Consumers receive the string constants "true" or "false", not a bool, so compare
            // against BORDERED_VALUE and BORDERLESS_VALUE.
            if(bModified)
            {
                NotifyInformationChanged(currentBorderStyle);
            }
        }
        #endregion
    }
}
