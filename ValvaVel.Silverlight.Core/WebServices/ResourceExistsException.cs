using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when attempting to create a resource that already exists.
	/// </summary>
	public class ResourceExistsException : TorrotecResourceException
	{
		/// <summary>
		/// Creates a new ResourceExistsException instance.
		/// </summary>
		public ResourceExistsException()
		{
		}

		/// <summary>
		/// Creates a new ResourceExistsException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public ResourceExistsException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new ResourceExistsException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public ResourceExistsException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new ResourceExistsException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="id">The resource id.</param>
		/// <param name="resourceType">The resource type.</param>
		public ResourceExistsException(string message, string id, string resourceType)
			: base(message, id, resourceType)
		{
		}
	}
}
