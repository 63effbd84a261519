namespace ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService {
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="", ConfigurationName="TorrotecPlayerService.TorrotecPlayer")]
    public interface TorrotecPlayer {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/GeneratePlaybackTicket", ReplyAction="urn:TorrotecPlayer/GeneratePlaybackTicketResponse")]
        System.IAsyncResult BeginGeneratePlaybackTicket(string id, string userTicket, string urlReferrer, System.AsyncCallback callback, object asyncState);
        
        string EndGeneratePlaybackTicket(out bool notAuthorized, out bool connectionLimitExceeded, System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/GetPlayerOptions", ReplyAction="urn:TorrotecPlayer/GetPlayerOptionsResponse")]
        System.IAsyncResult BeginGetPlayerOptions(string id, string commaSeparatedKeys, System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TorrotecPlayerSerializableKeyValuePair> EndGetPlayerOptions(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/GetLiveStatus", ReplyAction="urn:TorrotecPlayer/GetLiveStatusResponse")]
        System.IAsyncResult BeginGetLiveStatus(string presentationId, System.AsyncCallback callback, object asyncState);
        
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus EndGetLiveStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/GetPolls", ReplyAction="urn:TorrotecPlayer/GetPollsResponse")]
        System.IAsyncResult BeginGetPolls(string playbackTicket, System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Poll> EndGetPolls(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/SubmitPollAnswers", ReplyAction="urn:TorrotecPlayer/SubmitPollAnswersResponse")]
        System.IAsyncResult BeginSubmitPollAnswers(string playbackTicket, int pollId, System.Collections.ObjectModel.ObservableCollection<int> answers, System.AsyncCallback callback, object asyncState);
        
        void EndSubmitPollAnswers(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/SendQuestion", ReplyAction="urn:TorrotecPlayer/SendQuestionResponse")]
        System.IAsyncResult BeginSendQuestion(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question question, System.AsyncCallback callback, object asyncState);
        
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse EndSendQuestion(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/GetInvite", ReplyAction="urn:TorrotecPlayer/GetInviteResponse")]
        System.IAsyncResult BeginGetInvite(string playbackTicketId, System.AsyncCallback callback, object asyncState);
        
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage EndGetInvite(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="urn:TorrotecPlayer/SendInvite", ReplyAction="urn:TorrotecPlayer/SendInviteResponse")]
        System.IAsyncResult BeginSendInvite(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage invite, System.AsyncCallback callback, object asyncState);
        
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse EndSendInvite(System.IAsyncResult result);
    }
}
