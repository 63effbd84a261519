using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// The base class for all configuration-related exceptions.
	/// </summary>
	public class ConfigurationException : Exception
	{
		/// <summary>
		/// Creates a new ConfigurationException instance.
		/// </summary>
		public ConfigurationException()
			: this(null, null)
		{
		}

		/// <summary>
		/// Creates a new ConfigurationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public ConfigurationException(string message)
			: this(message, null)
		{
		}

		/// <summary>
		/// Creates a new ConfigurationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public ConfigurationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
