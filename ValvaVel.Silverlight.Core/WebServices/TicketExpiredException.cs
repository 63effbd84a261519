using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when a ticket is no longer valid.
	/// </summary>
	public class TicketExpiredException : TicketException
	{
		/// <summary>
		/// Creates a new TicketExpiredException instance.
		/// </summary>
		public TicketExpiredException()
		{
		}

		/// <summary>
		/// Creates a new TicketExpiredException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TicketExpiredException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new TicketExpiredException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TicketExpiredException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new TicketExpiredException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="ticket">The ticket.</param>
		public TicketExpiredException(string message, string ticket)
			: base(message, ticket)
		{
		}

		/// <summary>
		/// Creates a new TicketExpiredException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="ticket">The ticket.</param>
		public TicketExpiredException(string message, Exception innerException, string ticket)
			: base(message, innerException, ticket)
		{
		}
	}
}
