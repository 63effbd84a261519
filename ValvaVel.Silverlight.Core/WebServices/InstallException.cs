using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// The base class for all install-related exceptions.
	/// </summary>
	public class InstallException : ConfigurationException
	{
		/// <summary>
		/// Creates a new InstallException instance.
		/// </summary>
		public InstallException()
		{
		}

		/// <summary>
		/// Creates a new InstallException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public InstallException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new InstallException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public InstallException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
