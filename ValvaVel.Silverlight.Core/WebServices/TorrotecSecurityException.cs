using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// The base class for all security-related exceptions.
	/// </summary>
	public class TorrotecSecurityException : Exception
	{
		/// <summary>
		/// Creates a new TorrotecSecurityException instance.
		/// </summary>
		public TorrotecSecurityException()
		{
		}

		/// <summary>
		/// Creates a new TorrotecSecurityException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TorrotecSecurityException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new TorrotecSecurityException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TorrotecSecurityException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
