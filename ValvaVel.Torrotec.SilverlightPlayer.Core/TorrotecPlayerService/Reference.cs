namespace ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService {
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Describes the type of a timeline event type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TimelineEventType", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.Player.DataAccess")]
    public enum TimelineEventType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Slide = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PresentationStart = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PresentationEnd = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PauseStart = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PauseEnd = 5,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TicketGenerationError", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public enum TicketGenerationError : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAuthorized = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConnectionLimitExceeded = 2,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PlayerServiceFaultType", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public enum PlayerServiceFaultType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidTicket = 1,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="", ConfigurationName="TorrotecPlayerService.ITorrotecPlayerService")]
    public interface ITorrotecPlayerService {
        /// <summary>
        /// Dummy test action.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/Test", ReplyAction="urn:ITorrotecPlayerService/TestResponse")]
        System.IAsyncResult BeginTest(string inString, System.AsyncCallback callback, object asyncState);

        string EndTest(System.IAsyncResult result);

        /// <summary>
        /// Reports that the player has been loaded.
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/ReportMediaOpenPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/ReportMediaOpen", ReplyAction="urn:ITorrotecPlayerService/ReportMediaOpenResponse")]
        System.IAsyncResult BeginReportMediaOpen(string playbackTicket, string playerType, string mediaPlayerType, bool embeddedPlayer, System.AsyncCallback callback, object asyncState);

        void EndReportMediaOpen(System.IAsyncResult result);

        /// <summary>
        /// Reports that the state of the player has changed.
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/ReportStatePlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/ReportState", ReplyAction="urn:ITorrotecPlayerService/ReportStateResponse")]
        System.IAsyncResult BeginReportState(string playbackTicket, string playerState, System.AsyncCallback callback, object asyncState);

        void EndReportState(System.IAsyncResult result);

        /// <summary>
        /// Reports that the current media time has changed significantly.
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/ReportMediaViewPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/ReportMediaView", ReplyAction="urn:ITorrotecPlayerService/ReportMediaViewResponse")]
        System.IAsyncResult BeginReportMediaView(string playbackTicket, int startTime, int duration, System.AsyncCallback callback, object asyncState);

        void EndReportMediaView(System.IAsyncResult result);

        /// <summary>
        /// Requests that the service generate a playback ticket from the
        /// supplied values.
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/GeneratePlaybackTicketPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/GeneratePlaybackTicket", ReplyAction="urn:ITorrotecPlayerService/GeneratePlaybackTicketResponse")]
        System.IAsyncResult BeginGeneratePlaybackTicket(string id, string userTicket, string authTicket, string urlReferrer, System.AsyncCallback callback, object asyncState);

        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult EndGeneratePlaybackTicket(System.IAsyncResult result);

        /// <summary>
        /// Gets a list of exposed key, value pairs.
        /// </summary>
        /// <param name="id">The Torrotec ID of the presentation the options are requested for.</param>
        /// <param name="commaSeparatedKeys">A comma separated string of keys whose values are requested.</param>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/GetPlayerOptionsPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/GetPlayerOptions", ReplyAction="urn:ITorrotecPlayerService/GetPlayerOptionsResponse")]
        System.IAsyncResult BeginGetPlayerOptions(string id, string commaSeparatedKeys, System.AsyncCallback callback, object asyncState);

        System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair> EndGetPlayerOptions(System.IAsyncResult result);
        
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/GetLiveStatusPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/GetLiveStatus", ReplyAction="urn:ITorrotecPlayerService/GetLiveStatusResponse")]
        System.IAsyncResult BeginGetLiveStatus(string playbackTicket, string presentationId, System.AsyncCallback callback, object asyncState);

        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus EndGetLiveStatus(System.IAsyncResult result);

        /// <summary>
        /// Retrieves the timeline events for a specified time range
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/GetLiveEventsPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/GetLiveEvents", ReplyAction="urn:ITorrotecPlayerService/GetLiveEventsResponse")]
        System.IAsyncResult BeginGetLiveEvents(string playbackTicket, int sinceTimeInMs, int currentTimeInMs, System.AsyncCallback callback, object asyncState);

        System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent> EndGetLiveEvents(System.IAsyncResult result);

        /// <summary>
        /// Sends a question from a user watching a presentation.
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/SendQuestionPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/SendQuestion", ReplyAction="urn:ITorrotecPlayerService/SendQuestionResponse")]
        System.IAsyncResult BeginSendQuestion(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question question, System.AsyncCallback callback, object asyncState);

        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse EndSendQuestion(System.IAsyncResult result);

        /// <summary>
        /// Returns the email message that will be sent to the invitees of a
        /// Live item.
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/GetInvitePlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/GetInvite", ReplyAction="urn:ITorrotecPlayerService/GetInviteResponse")]
        System.IAsyncResult BeginGetInvite(string playbackTicketId, System.AsyncCallback callback, object asyncState);

        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage EndGetInvite(System.IAsyncResult result);

        /// <summary>
        /// Sends a Live invitation from a user playing a presentation.
        /// </summary>
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/SendInvitePlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/SendInvite", ReplyAction="urn:ITorrotecPlayerService/SendInviteResponse")]
        System.IAsyncResult BeginSendInvite(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage invite, System.AsyncCallback callback, object asyncState);

        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse EndSendInvite(System.IAsyncResult result);

        /// <summary>
        /// Searches Transcript text of a presentation.
        /// </summary>
        /// <param name="playbackTicketId">The ID associated with the current user's access to a presentation</param>
        /// <param name="searchTerm">The user-defined term to search for in the Transcript text</param>
        /// <returns>SearchableTextResponse object containing results of the Slide Text Search API call</returns>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:ITorrotecPlayerService/SearchSlideText", ReplyAction="urn:ITorrotecPlayerService/SearchSlideTextResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFault), Action="urn:ITorrotecPlayerService/SearchSlideTextPlayerServiceFaultFault", Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
        System.IAsyncResult BeginSearchSlideText(string playbackTicketId, string searchTerm, System.AsyncCallback callback, object asyncState);

        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse EndSearchSlideText(System.IAsyncResult result);
    }
}
