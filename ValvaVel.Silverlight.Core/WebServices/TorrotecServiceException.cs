using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Base class for all framework exceptions.
	/// </summary>
	public class TorrotecServiceException : Exception
	{
		/// <summary>
		/// Creates a new TorrotecServiceException instance.
		/// </summary>
		public TorrotecServiceException()
			: this(null, null)
		{
		}

		/// <summary>
		/// Creates a new TorrotecServiceException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TorrotecServiceException(string message)
			: this(message, null)
		{
		}

		/// <summary>
		/// Creates a new TorrotecServiceException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TorrotecServiceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
