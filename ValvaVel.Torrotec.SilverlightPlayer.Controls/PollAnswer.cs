namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// One answer of a <see cref="Poll"/>.
    /// </summary>
    public class PollAnswer
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public int Votes { get; set; }
    }
}
