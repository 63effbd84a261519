using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when attempting to delete a resource that is currently in use.
	/// </summary>
	public class ResourceInUseException : TorrotecResourceException
	{
		/// <summary>
		/// Creates a new ResourceInUseException instance.
		/// </summary>
		public ResourceInUseException()
		{
		}

		/// <summary>
		/// Creates a new ResourceInUseException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public ResourceInUseException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new ResourceInUseException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public ResourceInUseException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
