using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Base class for all user displayable exceptions.
	/// </summary>
	public class UserDisplayableException : Exception
	{
		/// <summary>
		/// Creates a new UserDisplayableException instance.
		/// </summary>
		public UserDisplayableException()
			: this(null, null)
		{
		}

		/// <summary>
		/// Creates a new UserDisplayableException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public UserDisplayableException(string message)
			: this(message, null)
		{
		}

		/// <summary>
		/// Creates a new UserDisplayableException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public UserDisplayableException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
