using CommonDtmInterfaces;
using System;
using System.Collections.Generic;

namespace CommonDtmComponent.DtmOperations
{
    public class DtmSecurityParameterHandler : IDtmSecurityParameterHandler
    {
        #region --- attributes ---

        protected List<string> SecurityParameterList;

        private IBaseHandlerManager _baseHandlerManager;

        #endregion

        #region --- constructor ---

        public DtmSecurityParameterHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
        }

        #endregion

        #region --- public methods ---

        /// <summary>
        /// Returns the Security Parameter list
        /// </summary>
        /// <returns></returns>
        public List<string> GetSecurityParameters()
        {
            // Lazy initialization means the list is never returned as null, even after
            // ReleaseHandler.
            if (SecurityParameterList == null)
            {
                InitializeHandler();
            }

            return SecurityParameterList;
        }

        #endregion --- public methods ---

        #region --- IHandler Implementation ---

        /// <summary>
        /// Initializes the handler as a part of the DTM initialization process.
        /// </summary>
        public virtual void InitializeHandler()
        {
            // Subclasses override this to fill the list; the base version leaves it empty.
            SecurityParameterList = new List<string>();
        }

        /// <summary>
        /// Releases the handler as a part of the DTM shutdown process.
        /// </summary>
        public void ReleaseHandler()
        {
            try
            {
                // A call before any initialization throws on the null list, and the catch swallows
                // it.
                SecurityParameterList.Clear();
                SecurityParameterList = null;
            }
            catch (Exception)
            {
                //No critical
            }
        }
        #endregion --- IHandler Implementation ---
    }
}
