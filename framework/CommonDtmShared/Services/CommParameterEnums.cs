namespace CommonDtmShared.Services
{
    /// <summary>Values of the communication parameters the DTM keeps in its environment model.</summary>
    public class CommParameterEnums
    {
        /// <summary>The service password level a user logged in with (ServicePasswordLevel).</summary>
        public enum PasswordLevel
        {
            LvStandard,
            LvExpertority,
            Export // The level that opens the APM module tab of a Fortis drive (112).
        }
    }
}
