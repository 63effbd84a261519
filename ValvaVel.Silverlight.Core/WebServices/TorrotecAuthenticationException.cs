using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when invalid credentials are provided.
	/// </summary>
	public class TorrotecAuthenticationException : TorrotecSecurityException
	{
		/// <summary>
		/// Gets the username.
		/// </summary>
		public string Username
		{
			get;
			private set;
		}

		/// <summary>
		/// Creates a new TorrotecAuthenticationException instance.
		/// </summary>
		public TorrotecAuthenticationException()
		{
		}

		/// <summary>
		/// Creates a new TorrotecAuthenticationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TorrotecAuthenticationException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new TorrotecAuthenticationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TorrotecAuthenticationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new TorrotecAuthenticationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="username">The username.</param>
		public TorrotecAuthenticationException(string message, string username)
			: this(message, null, username)
		{
		}

		/// <summary>
		/// Creates a new TorrotecAuthenticationException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="username">The username.</param>
		public TorrotecAuthenticationException(string message, Exception innerException, string username)
			: base(message, innerException)
		{
			// Username is set only by the constructors that take it, and the others leave it null.
			// It is kept apart from Message and never added to the text. Calling with two strings
			// selects the username overload, which passes a null inner exception.
			this.Username = username;
		}
	}
}
