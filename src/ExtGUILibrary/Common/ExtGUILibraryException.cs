using System;
using System.Runtime.Serialization;

namespace ExtGUILibrary.Common
{
	/// <summary>
	/// This class handles all kind of exceptions occuring on the ExtGUILibrary.
	/// </summary>
	[Serializable]
	public sealed class ExtGUILibraryException : Exception
	{
		#region [Public methods]
		/// <summary>
		/// Constructor without parameter
		/// </summary>
		public ExtGUILibraryException()
		{
		}

		/// <summary>
		/// Constructor with parameters
		/// </summary>
		/// <param name="message"></param>
		public ExtGUILibraryException(String message) : base(message)
		{
		}

		/// <summary>
		/// Constructor with parameters
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public ExtGUILibraryException(String message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Needed so the serializable exception can be rebuilt on deserialization.
		/// </summary>
		private ExtGUILibraryException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
		
		#region [Private attributes]
		private const string       _SEP = ": ";
		private const string       _MESSAGE_ARG1 = "%1";
		private const string       _MESSAGE_ARG2 = "%2";
		#endregion

		#region [Internal methods]
		/// <summary>
		/// Message becomes "method: message".
		/// </summary>
		public ExtGUILibraryException(string method, string message)
			: 
			base(method + _SEP + message)
		{
		}
    
		/// <summary>
		/// Replaces every "%1" with arg1; a null message leaves only "method: ".
		/// </summary>
		public ExtGUILibraryException(string method, string message, string arg1)
			: 
			base(method + _SEP + 
			((message != null) ? message.Replace(_MESSAGE_ARG1, arg1) : string.Empty))
		{
		}
		/// <summary>
		/// "%1" is replaced before "%2", so an arg1 holding "%2" is also replaced by arg2.
		/// </summary>
		public ExtGUILibraryException(string method, string message, string arg1, string arg2)
			: 
			base(method + _SEP + 
			((message != null) ? message.Replace(_MESSAGE_ARG1, arg1).Replace(_MESSAGE_ARG2, arg2) : string.Empty))
		{
		}
		#endregion
	}
}
