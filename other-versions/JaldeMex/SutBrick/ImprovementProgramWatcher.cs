using System;
using Microsoft.Win32;

namespace JaldeMex.SutBrick
{
    /// <summary>
    /// helper to check whether upload of contents to Online Content Monitoring is allowed according to the improvement program setting of SUT CP
    /// This class will set/update a static internal variable IsSutUploadAllowed that reflects the current setting of SUT CP.
    /// </summary>
    public static class ImprovementProgramWatcher
    {
        /// <summary>
        /// gets set to true if direct registry check indicates that upload is allowed
        /// </summary>
        public static bool IsSutUploadAllowed { get; private set; }

        /// <summary>
        /// a subscribe-only event of this class that informs clients when the value of IsSutUploadAllowed changes
        /// </summary>
        public static event EventHandler<SutUploadAllowedChangedEventArgs> SutUploadAllowedChanged;

        /// <summary>
        /// on class initialization we perform direct checks on registry to find out whether upload is allowed
        /// </summary>
        static ImprovementProgramWatcher()
        {
            // The constructor reads the setting without raising the event, so the first value is
            // set silently and no subscriber is called during type initialization.
            RefreshSutUploadAllowed(false);
        }

        /// <summary>
        /// perform a check if Online Content Monitoring is allowed according to SUT CP setting (user preferences)
        /// and raise an event if the value changed
        /// </summary>
        /// <param name="informClientsOnChange">indicates whether clients should be informed about a potential change via event</param>
        internal static void RefreshSutUploadAllowed(bool informClientsOnChange = true)
        {
            // The previous value is kept so the event fires only on a real change, never on every
            // 20-second poll.
            bool uploadAllowedBeforeRefresh = IsSutUploadAllowed;
            IsSutUploadAllowed = IsSutUploadAllowedInternal();
            if (informClientsOnChange && IsSutUploadAllowed != uploadAllowedBeforeRefresh)
            {
                // The delegate is copied to a local first, so a subscriber removed between the
                // null check and the call cannot cause a null invocation.
                var handler = SutUploadAllowedChanged;
                // ReSharper disable once UseNullPropagation because otherwise we also have to catch
                try
                {
                    // A handler that throws is logged and swallowed, so a faulty subscriber cannot
                    // stop the worker loop that calls this refresh.
                    if (handler != null)
                    {
                        handler(null, new SutUploadAllowedChangedEventArgs(IsSutUploadAllowed));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("RefreshSutUploadAllowed: exception when calling handler: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// for unit tests only: as above public method is internal, we make a public wrapper available
        /// </summary>
        public static void RefreshSutUploadAllowedForUnitTestsOnly(bool informClientsOnChange = true)
        {
            RefreshSutUploadAllowed(informClientsOnChange);
        }

        /// <summary>
        /// checks according to user preferences whether Online Content Monitoring is allowed or not
        /// </summary>
        /// <returns>bool that expresses whether upload is allowed</returns>
        private static bool IsSutUploadAllowedInternal()
        {
            // The defaults differ on purpose: a missing value means allowed, while a failed
            // registry read means not allowed.
            bool result = false;
            string s = "false";
            const string registryKey = @"HKEY_CURRENT_USER\Software\JaldeMex\Software Update\Persistent";
            const string valueName = "ImprovementProgram";
            try
            {
                // Registry.GetValue returns null when the key exists but the value does not, and
                // returns the default "true" only when the key is missing; both cases end up as
                // "true".
                s = (string)Registry.GetValue(registryKey, valueName, "true");
                if (s == null)
                {
                    s = "true";
                }
            }
            catch (Exception ex)
            {
                Logger.Error("IsSutUploadAllowedInternal: exception when reading registry: " + ex.Message);
                // Any failure to read, including a value that is not a string and fails the cast,
                // disables upload.
                s = "false";
            }
            bool bResult;
            // Only text that bool.TryParse accepts, such as "True" or "false" in any case, counts;
            // other text such as "1" or "yes" leaves the result false.
            if (bool.TryParse(s, out bResult))
            {
                result = bResult;
            }
            return result;
        }
    }

    /// <summary>
    /// A simple logger class accessible from SutBrick, to be used to tell us what happens in SutBrick
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Each level is a settable delegate; when a level has no delegate, its messages are
        /// dropped without error.
        /// </summary>
        public delegate void LogMethod(string msg);

        public static LogMethod WarnLogger;

        public static LogMethod ErrorLogger;

        public static LogMethod InfoLogger;

        public static LogMethod FatalLogger;

        internal static void Warn(string msg)
        {
            if (WarnLogger != null)
            {
                WarnLogger(msg);
            }
        }

        internal static void Error(string msg)
        {
            if (ErrorLogger != null)
            {
                ErrorLogger(msg);
            }
        }

        internal static void Info(string msg)
        {
            if (InfoLogger != null)
            {
                InfoLogger(msg);
            }
        }

        internal static void Fatal(string msg)
        {
            if (FatalLogger != null)
            {
                FatalLogger(msg);
            }
        }
    }
}
