/*
 * Declares the player's service calls, each asynchronous through a completion callback except
 * GetServerRoot, which returns directly; most take a playback ticket string, while
 * GetPlayerOptions, GeneratePlaybackTicket and GetServerRoot do not.
 */
using System;
using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface IPlayerDataStrategy
    {
        void LoadManifest(Uri manifestUri, string playbackTicket, Action<Manifest> completedCallback);
        void GetPlayerOptions(string id, string commaSeparatedKeys, Action<AsyncronousResult<List<OptionEntry>>> completedCallback);
        /// <summary>
        /// Takes identity and auth tickets plus the referrer instead of a playback ticket, and
        /// reports back through a GeneratePlaybackTicketResult.
        /// </summary>
        void GeneratePlaybackTicket(string id, string identityTicket, string authTicket, string urlReferrer, Action<GeneratePlaybackTicketResult> completedCallback);
        void GetLiveStatus(string playbackTicket, string id, Action<PresentationStatus> completedCallback);
        void GetLiveEvents(string playbackTicket, int startTime, int endTime, Action<List<TimelineEvent>> completedCallback);
        void SendQuestion(string playbackTicket, Question question, Action<SendQuestionResponse> completedCallback);
        void GetInvite(string playbackTicket, Action<CommandResult<EmailMessage>> completedCallback);
        void SendInvite(string playbackTicket, EmailMessage invite, Action<CommandResult> completedCallback);
        /// <summary>
        /// Receives the transcript list as well as the search term.
        /// </summary>
        void SearchPresentationText(string playbackTicket, string searchTerm, List<TranscriptEvent> transcript, Action<SearchPresentationTextResponse> completedCallback);
        Uri GetServerRoot();
    }
}
