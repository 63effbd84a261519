/*
 * Plain data holder for a viewer's question: submitter name and email, subject, text and a time
 * within the presentation.
 */
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class Question
    {
        public string Submitter { get; set; }

        public string SubmitterEmail { get; set; }

        public string QuestionText { get; set; }

        public string Subject { get; set; }

        public int TimeInPresentation { get;set; }
    }
}
