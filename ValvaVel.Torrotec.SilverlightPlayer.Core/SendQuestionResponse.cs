/*
 * Outcome of sending a question: a success flag and a message.
 */
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SendQuestionResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
