using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when a resource is not found.
	/// </summary>
	public class ResourceNotFoundException : TorrotecResourceException
	{
		/// <summary>
		/// Creates a new ResourceNotFoundException instance.
		/// </summary>
		public ResourceNotFoundException()
		{
		}

		/// <summary>
		/// Creates a new ResourceNotFoundException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public ResourceNotFoundException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new ResourceNotFoundException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public ResourceNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new ResourceNotFoundException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="id">The resource id.</param>
		/// <param name="resourceType">The resource type.</param>
		public ResourceNotFoundException(string message, string id, string resourceType)
			: base(message, id, resourceType)
		{
		}
	}
}
