using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when service host name is missing.
	/// </summary>
	public class HostNameMissingException : InstallException
	{
		/// <summary>
		/// Gets the host name.
		/// </summary>
		public string HostName
		{
			get;
			private set;
		}

		/// <summary>
		/// Creates a new HostNameMissingException instance.
		/// </summary>
		public HostNameMissingException()
		{
		}

		/// <summary>
		/// Creates a new HostNameMissingException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public HostNameMissingException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new HostNameMissingException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public HostNameMissingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new HostNameMissingException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="hostName">The missing host name.</param>
		public HostNameMissingException(string message, string hostName)
			: this(message, (Exception)null)
		{
			// HostName is set only here, and the other constructors leave it null. The cast above
			// selects the (message, innerException) overload, because a bare null would match this
			// same signature.
			this.HostName = hostName;
		}
	}
}
