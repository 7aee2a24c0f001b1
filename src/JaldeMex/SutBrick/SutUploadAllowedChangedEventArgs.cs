using System;

namespace JaldeMex.SutBrick
{
    public class SutUploadAllowedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// if false sending criteria to SUT service is prohibited (sutservice will ignore anything)
        /// </summary>
        public bool UploadAllowed { get; private set; }

        /// <summary>
        /// Carries the new state only; the old state is its negation, since the event fires only on
        /// a change.
        /// </summary>
        public SutUploadAllowedChangedEventArgs(bool uploadAllowed)
        {
            UploadAllowed = uploadAllowed;
        }
    }
}
