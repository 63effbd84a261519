using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// The base class for all ticket-related exceptions.
	/// </summary>
	public class TicketException : TorrotecSecurityException
	{
		/// <summary>
		/// Gets the ticket id.
		/// </summary>
		public string Ticket
		{
			get;
			private set;
		}

		/// <summary>
		/// Creates a new TicketException instance.
		/// </summary>
		public TicketException()
		{
		}

		/// <summary>
		/// Creates a new TicketException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TicketException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new TicketException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TicketException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new TicketException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="ticket">The ticket.</param>
		public TicketException(string message, string ticket)
			: this(message, null, ticket)
		{
		}

		/// <summary>
		/// Creates a new TicketException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="ticket">The ticket.</param>
		public TicketException(string message, Exception innerException, string ticket)
			: base(message, innerException)
		{
			// Ticket is set only by the overloads that take a ticket and is not part of Message.
			// Because this type derives from TorrotecSecurityException, handlers for security
			// exceptions also catch ticket failures.
			this.Ticket = ticket;
		}
	}
}
