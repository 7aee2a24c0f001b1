/*
 * Keeps a process-wide flag saying whether uploads to the SUT service are allowed, based on a
 * value in the current user's registry, and raises an event when a refresh finds the flag has
 * changed. The static constructor does the first read without notifying anyone. Later calls to
 * RefreshSutUploadAllowed read the value again, compare it with the previous reading and invoke
 * subscribers only when it differs; the SutConnect worker makes this call about every 20 seconds.
 * A missing key or value counts as allowed, while a read error or text that is not a boolean
 * counts as not allowed.
 */
using System;
using Microsoft.Win32;
using System.Threading;

namespace JaldeMex.SutBrick
{
    /// <summary>
    /// static class to access the improvement program status of the current user
    /// </summary>
    public static class ImprovementProgramWatcher
    {
        #region "properties"
        /// <summary>
        /// Written only by RefreshSutUploadAllowed, and the static constructor has already set it
        /// before any caller can read it.
        /// </summary>
        public static bool IsSutUploadAllowed { get; private set; }
        #endregion
        #region "events"
        /// <summary>
        /// Backing delegate for the event; add and remove replace it as a whole instead of mutating
        /// it, so a copy taken by a reader stays a fixed snapshot.
        /// </summary>
        private static EventHandler<SutUploadAllowedChangedEventArgs> _sutUploadAllowedChanged;
        /// <summary>
        /// informs our clients when the permission to upload to the SUT service has changed
        /// </summary>
        public static event EventHandler<SutUploadAllowedChangedEventArgs> SutUploadAllowedChanged
        {
            add
            {
                EventHandler<SutUploadAllowedChangedEventArgs> oldHandler;
                EventHandler<SutUploadAllowedChangedEventArgs> newHandler;
                // Lock-free subscribe: take a snapshot, build the combined delegate, and publish
                // it only if the field still holds that snapshot; if another thread changed it in
                // between, CompareExchange returns a different value and the loop retries with the
                // new state.
                do
                {
                    oldHandler = _sutUploadAllowedChanged;
                    newHandler = (EventHandler<SutUploadAllowedChangedEventArgs>)
                        System.Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref _sutUploadAllowedChanged, newHandler, oldHandler) != oldHandler);
            }

            remove
            {
                EventHandler<SutUploadAllowedChangedEventArgs> oldHandler;
                EventHandler<SutUploadAllowedChangedEventArgs> newHandler;
                // Same compare-and-swap loop as add; Delegate.Remove yields null once the last
                // handler is removed, leaving the field null again.
                do
                {
                    oldHandler = _sutUploadAllowedChanged;
                    newHandler = (EventHandler<SutUploadAllowedChangedEventArgs>)
                        System.Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref _sutUploadAllowedChanged, newHandler, oldHandler) != oldHandler);
            }
        }
        #endregion
        #region "constructor"
        /// <summary>
        /// Passes false so no handler runs during type initialisation; only the flag is set.
        /// </summary>
        static ImprovementProgramWatcher()
        {
            // initial status is unknown and only available after registry read
            RefreshSutUploadAllowed(false);
        }
        #endregion
        #region "public"
        internal static void RefreshSutUploadAllowed(bool informClientsOnChange = true)
        {
            // Previous reading, kept so a change can be detected after the new read.
            bool lastTimeIsSutUploadAllowed = IsSutUploadAllowed;
            IsSutUploadAllowed = IsSutUploadAllowedInternal();

            if (informClientsOnChange)
            {
                if (IsSutUploadAllowed != lastTimeIsSutUploadAllowed) // inform clients only about changes
                {
                    // Local copy, so a concurrent remove cannot null the field between the null
                    // check and the call.
                    EventHandler<SutUploadAllowedChangedEventArgs> handler = _sutUploadAllowedChanged;
                    // A handler exception is logged rather than passed to the caller, which can be
                    // the SutConnect worker loop.
                    try
                    {
                        if (handler != null)
                        {
                            // Sender is null because the event is static.
                            handler(null, new SutUploadAllowedChangedEventArgs(IsSutUploadAllowed));	// fire and forget
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error("RefreshSutUploadAllowed: exception when calling handler: " + ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Public entry point to the internal refresh, so tests can trigger a read and the event
        /// directly.
        /// </summary>
        public static void RefreshSutUploadAllowedForUnitTestsOnly(bool informClientsOnChange = true)
        {
            RefreshSutUploadAllowed(informClientsOnChange);
        }

        /// <summary>
        /// Reduces the registry value to a bool, for example: "False" gives false, "true" gives
        /// true, a missing value or missing key gives true, "yes" fails TryParse and gives false,
        /// and a non-string value such as a DWORD makes the string cast throw, which is caught and
        /// gives false.
        /// </summary>
        private static bool IsSutUploadAllowedInternal()
        {
            bool isAllowed = false;
            string improvementProgramStatus = "false"; // fallback is false which means SUT is not allowed to send reports
            string keyPath = @"HKEY_CURRENT_USER\Software\JaldeMex\Software Update\Persistent";
            string valueName = "ImprovementProgram";

            try
            {
                // Registry.GetValue returns the default "true" when the value is missing but the
                // key exists, and returns null when the key itself does not exist.
                improvementProgramStatus = (string)Registry.GetValue(keyPath, valueName, "true");  // fallback when key does not exist allows SUT to send reports
                if (improvementProgramStatus == null)
                {
                    improvementProgramStatus = "true";
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error("IsSutUploadAllowedInternal: exception when reading registry: " + ex.Message);
                improvementProgramStatus = "false";
            }

            bool parseResult;
            // bool.TryParse ignores case and surrounding whitespace; if parsing fails, isAllowed
            // keeps its false start value.
            if (bool.TryParse(improvementProgramStatus, out parseResult))
            {
                isAllowed = parseResult;
            }

            return isAllowed;
        }
        #endregion
    }
}
