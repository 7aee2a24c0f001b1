namespace ScopeCommon
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Disposer class
    /// </summary>
    [ToolboxItem(false)]
    public class Disposer : Component
    {
        #region Fields
        
        /// <summary>
        /// Callback supplied by the owner; it is invoked on every Dispose call, so the owner's
        /// cleanup runs alongside the component's own.
        /// </summary>
        private Action<bool> dispose_;
        #endregion
        #region Constructors and Destructors
  
        /// <summary>
        /// Initializes a new instance of the <see cref="Disposer"/> class.
        /// </summary>
        /// <param name="disposeCallback">
        /// The dispose call back.
        /// </param>
        public Disposer(Action<bool> disposeCallback)
        {
            // No null check is made here, so a null callback only fails later, when Dispose runs.
            this.dispose_ = disposeCallback;
        }

        #endregion

        #region Methods
       
        /// <summary>
        /// Dispose Method
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The base component is released before the owner's callback runs, so the callback
            // sees an already disposed component.
            base.Dispose(disposing);    
            // Called for both disposing and finalizer paths; the callback must check the flag
            // before touching managed objects.
            this.dispose_(disposing);
        }
        #endregion
    }
}
