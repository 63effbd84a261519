/*
 * Localizable message texts for the player's blocked-content screens and loading spinner, each
 * property marked with LocalizableString.
 */
using ValvaVel.Silverlight.Core.Localization;

namespace ValvaVel.Torrotec.SilverlightPlayer
{
	public class Strings : LocalizableResourcesBase
	{
		[LocalizableString]
		public string ContentNotFoundMessage { get; set; }

		[LocalizableString]
		public string NotAuthorizedMessage { get; set; }

		[LocalizableString]
		public string ConnectionLimitReachedMessage { get; set; }

		[LocalizableString]
		public string LoadingSpinnerMessage { get; set; }
	}
}
