using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Base class for all resource-related exceptions.
	/// </summary>
	public class TorrotecResourceException : Exception
	{
		/// <summary>
		/// This text is appended to the message. For example, "Not found" with id "42" and type
		/// "Folder" gives "Not found (id=42 type=Folder)". A null id or type shows as empty text.
		/// </summary>
		private const string ResourceIdFormat = " (id={0} type={1})";

		/// <summary>
		/// Gets the resource id.
		/// </summary>
		public string Id
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the resource type.
		/// </summary>
		public string ResourceType
		{
			get;
			private set;
		}

		/// <summary>
		/// Creates a new TorrotecResourceException instance.
		/// </summary>
		public TorrotecResourceException()
		{
		}

		/// <summary>
		/// Creates a new TorrotecResourceException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TorrotecResourceException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new TorrotecResourceException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TorrotecResourceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new TorrotecResourceException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="id">The resource id.</param>
		/// <param name="resourceType">The resource type.</param>
		public TorrotecResourceException(string message, string id, string resourceType)
			: base(message + string.Format(ResourceIdFormat, id, resourceType))
		{
			// Id and ResourceType are set only by this constructor, and the other constructors
			// leave them null.
			Id = id;
			ResourceType = resourceType;
		}
	}
}
