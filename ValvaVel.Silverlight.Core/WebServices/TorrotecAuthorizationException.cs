using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when the user is not authorized to take the requested action.
	/// </summary>
	public class TorrotecAuthorizationException : TorrotecSecurityException
	{
		/// <summary>
		/// Creates a new TorrotecAuthorizationException instance.
		/// </summary>
		public TorrotecAuthorizationException()
		{
		}

		/// <summary>
		/// Creates a new TorrotecAuthorizationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TorrotecAuthorizationException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new TorrotecAuthorizationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TorrotecAuthorizationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
