using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
	/// <summary>
	/// Occurs when a ticket is not found.
	/// </summary>
	public class TicketNotFoundException : TicketException
	{
		/// <summary>
		/// Creates a new TicketNotFoundException instance.
		/// </summary>
		public TicketNotFoundException()
		{
		}

		/// <summary>
		/// Creates a new TicketNotFoundException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TicketNotFoundException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new TicketNotFoundException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public TicketNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new TicketNotFoundException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="ticket">The ticket.</param>
		public TicketNotFoundException(string message, string ticket)
			: base(message, ticket)
		{
		}

		/// <summary>
		/// Creates a new TicketNotFoundException instance.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="ticket">The ticket.</param>
		public TicketNotFoundException(string message, Exception innerException, string ticket)
			: base(message, innerException, ticket)
		{
		}
	}
}
