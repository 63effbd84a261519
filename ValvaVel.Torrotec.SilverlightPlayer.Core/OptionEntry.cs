namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
	/// <summary>
	/// Represents a Option Entry
	/// </summary>
	public class OptionEntry
	{
		/// <summary>
		/// Gets or sets the key.
		/// </summary>
		/// <value>The key.</value>
		public string Key { get; set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public string Value { get; set; }
	}
}
