using System;

namespace TechnologicalKernel.DtmCore
{
    /// <summary>
    /// The exception thrown if a service was not executed correctly.
    /// </summary>
    internal class ServiceExecutionException : Exception
    {
        /// <summary>
        /// Takes only a message, with no inner exception.
        /// </summary>
        public ServiceExecutionException(string message) : base(message)
        {      
        }
    }
}
