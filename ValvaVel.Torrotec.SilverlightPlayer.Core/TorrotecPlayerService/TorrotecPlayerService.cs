#pragma warning disable 1591

namespace ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService {
    using System;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ITorrotecPlayerServiceChannel : ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TorrotecPlayerServiceClient : System.ServiceModel.ClientBase<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService>, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService {
        
        private BeginOperationDelegate onBeginTestDelegate;
        
        private EndOperationDelegate onEndTestDelegate;
        
        private System.Threading.SendOrPostCallback onTestCompletedDelegate;
        
        private BeginOperationDelegate onBeginReportMediaOpenDelegate;
        
        private EndOperationDelegate onEndReportMediaOpenDelegate;
        
        private System.Threading.SendOrPostCallback onReportMediaOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginReportStateDelegate;
        
        private EndOperationDelegate onEndReportStateDelegate;
        
        private System.Threading.SendOrPostCallback onReportStateCompletedDelegate;
        
        private BeginOperationDelegate onBeginReportMediaViewDelegate;
        
        private EndOperationDelegate onEndReportMediaViewDelegate;
        
        private System.Threading.SendOrPostCallback onReportMediaViewCompletedDelegate;
        
        private BeginOperationDelegate onBeginGeneratePlaybackTicketDelegate;
        
        private EndOperationDelegate onEndGeneratePlaybackTicketDelegate;
        
        private System.Threading.SendOrPostCallback onGeneratePlaybackTicketCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetPlayerOptionsDelegate;
        
        private EndOperationDelegate onEndGetPlayerOptionsDelegate;
        
        private System.Threading.SendOrPostCallback onGetPlayerOptionsCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetLiveStatusDelegate;
        
        private EndOperationDelegate onEndGetLiveStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetLiveStatusCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetLiveEventsDelegate;
        
        private EndOperationDelegate onEndGetLiveEventsDelegate;
        
        private System.Threading.SendOrPostCallback onGetLiveEventsCompletedDelegate;
        
        private BeginOperationDelegate onBeginSendQuestionDelegate;
        
        private EndOperationDelegate onEndSendQuestionDelegate;
        
        private System.Threading.SendOrPostCallback onSendQuestionCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetInviteDelegate;
        
        private EndOperationDelegate onEndGetInviteDelegate;
        
        private System.Threading.SendOrPostCallback onGetInviteCompletedDelegate;
        
        private BeginOperationDelegate onBeginSendInviteDelegate;
        
        private EndOperationDelegate onEndSendInviteDelegate;
        
        private System.Threading.SendOrPostCallback onSendInviteCompletedDelegate;
        
        private BeginOperationDelegate onBeginSearchSlideTextDelegate;
        
        private EndOperationDelegate onEndSearchSlideTextDelegate;
        
        private System.Threading.SendOrPostCallback onSearchSlideTextCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public TorrotecPlayerServiceClient() {
        }
        
        public TorrotecPlayerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an H" +
                            "ttpCookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<TestCompletedEventArgs> TestCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ReportMediaOpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ReportStateCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ReportMediaViewCompleted;
        
        public event System.EventHandler<GeneratePlaybackTicketCompletedEventArgs> GeneratePlaybackTicketCompleted;
        
        public event System.EventHandler<GetPlayerOptionsCompletedEventArgs> GetPlayerOptionsCompleted;
        
        public event System.EventHandler<GetLiveStatusCompletedEventArgs> GetLiveStatusCompleted;
        
        public event System.EventHandler<GetLiveEventsCompletedEventArgs> GetLiveEventsCompleted;
        
        public event System.EventHandler<SendQuestionCompletedEventArgs> SendQuestionCompleted;
        
        public event System.EventHandler<GetInviteCompletedEventArgs> GetInviteCompleted;
        
        public event System.EventHandler<SendInviteCompletedEventArgs> SendInviteCompleted;
        
        public event System.EventHandler<SearchSlideTextCompletedEventArgs> SearchSlideTextCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginTest(string inString, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginTest(inString, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndTest(System.IAsyncResult result) {
            return base.Channel.EndTest(result);
        }
        
        private System.IAsyncResult OnBeginTest(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string inString = ((string)(inValues[0]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginTest(inString, callback, asyncState);
        }
        
        private object[] OnEndTest(System.IAsyncResult result) {
            string retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndTest(result);
            return new object[] {
                    retVal};
        }
        
        private void OnTestCompleted(object state) {
            if ((this.TestCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.TestCompleted(this, new TestCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        public void TestAsync(string inString) {
            this.TestAsync(inString, null);
        }
        
        public void TestAsync(string inString, object userState) {
            if ((this.onBeginTestDelegate == null)) {
                this.onBeginTestDelegate = new BeginOperationDelegate(this.OnBeginTest);
            }
            if ((this.onEndTestDelegate == null)) {
                this.onEndTestDelegate = new EndOperationDelegate(this.OnEndTest);
            }
            if ((this.onTestCompletedDelegate == null)) {
                this.onTestCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnTestCompleted);
            }
            base.InvokeAsync(this.onBeginTestDelegate, new object[] {
                        inString}, this.onEndTestDelegate, this.onTestCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginReportMediaOpen(string playbackTicket, string playerType, string mediaPlayerType, bool embeddedPlayer, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReportMediaOpen(playbackTicket, playerType, mediaPlayerType, embeddedPlayer, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndReportMediaOpen(System.IAsyncResult result) {
            base.Channel.EndReportMediaOpen(result);
        }
        
        private System.IAsyncResult OnBeginReportMediaOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicket = ((string)(inValues[0]));
            string playerType = ((string)(inValues[1]));
            string mediaPlayerType = ((string)(inValues[2]));
            bool embeddedPlayer = ((bool)(inValues[3]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginReportMediaOpen(playbackTicket, playerType, mediaPlayerType, embeddedPlayer, callback, asyncState);
        }
        
        private object[] OnEndReportMediaOpen(System.IAsyncResult result) {
            ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndReportMediaOpen(result);
            return null;
        }
        
        private void OnReportMediaOpenCompleted(object state) {
            if ((this.ReportMediaOpenCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ReportMediaOpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ReportMediaOpenAsync(string playbackTicket, string playerType, string mediaPlayerType, bool embeddedPlayer) {
            this.ReportMediaOpenAsync(playbackTicket, playerType, mediaPlayerType, embeddedPlayer, null);
        }
        
        public void ReportMediaOpenAsync(string playbackTicket, string playerType, string mediaPlayerType, bool embeddedPlayer, object userState) {
            if ((this.onBeginReportMediaOpenDelegate == null)) {
                this.onBeginReportMediaOpenDelegate = new BeginOperationDelegate(this.OnBeginReportMediaOpen);
            }
            if ((this.onEndReportMediaOpenDelegate == null)) {
                this.onEndReportMediaOpenDelegate = new EndOperationDelegate(this.OnEndReportMediaOpen);
            }
            if ((this.onReportMediaOpenCompletedDelegate == null)) {
                this.onReportMediaOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReportMediaOpenCompleted);
            }
            base.InvokeAsync(this.onBeginReportMediaOpenDelegate, new object[] {
                        playbackTicket,
                        playerType,
                        mediaPlayerType,
                        embeddedPlayer}, this.onEndReportMediaOpenDelegate, this.onReportMediaOpenCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginReportState(string playbackTicket, string playerState, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReportState(playbackTicket, playerState, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndReportState(System.IAsyncResult result) {
            base.Channel.EndReportState(result);
        }
        
        private System.IAsyncResult OnBeginReportState(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicket = ((string)(inValues[0]));
            string playerState = ((string)(inValues[1]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginReportState(playbackTicket, playerState, callback, asyncState);
        }
        
        private object[] OnEndReportState(System.IAsyncResult result) {
            ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndReportState(result);
            return null;
        }
        
        private void OnReportStateCompleted(object state) {
            if ((this.ReportStateCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ReportStateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ReportStateAsync(string playbackTicket, string playerState) {
            this.ReportStateAsync(playbackTicket, playerState, null);
        }
        
        public void ReportStateAsync(string playbackTicket, string playerState, object userState) {
            if ((this.onBeginReportStateDelegate == null)) {
                this.onBeginReportStateDelegate = new BeginOperationDelegate(this.OnBeginReportState);
            }
            if ((this.onEndReportStateDelegate == null)) {
                this.onEndReportStateDelegate = new EndOperationDelegate(this.OnEndReportState);
            }
            if ((this.onReportStateCompletedDelegate == null)) {
                this.onReportStateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReportStateCompleted);
            }
            base.InvokeAsync(this.onBeginReportStateDelegate, new object[] {
                        playbackTicket,
                        playerState}, this.onEndReportStateDelegate, this.onReportStateCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginReportMediaView(string playbackTicket, int startTime, int duration, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReportMediaView(playbackTicket, startTime, duration, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndReportMediaView(System.IAsyncResult result) {
            base.Channel.EndReportMediaView(result);
        }
        
        private System.IAsyncResult OnBeginReportMediaView(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicket = ((string)(inValues[0]));
            int startTime = ((int)(inValues[1]));
            int duration = ((int)(inValues[2]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginReportMediaView(playbackTicket, startTime, duration, callback, asyncState);
        }
        
        private object[] OnEndReportMediaView(System.IAsyncResult result) {
            ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndReportMediaView(result);
            return null;
        }
        
        private void OnReportMediaViewCompleted(object state) {
            if ((this.ReportMediaViewCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ReportMediaViewCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ReportMediaViewAsync(string playbackTicket, int startTime, int duration) {
            this.ReportMediaViewAsync(playbackTicket, startTime, duration, null);
        }
        
        public void ReportMediaViewAsync(string playbackTicket, int startTime, int duration, object userState) {
            if ((this.onBeginReportMediaViewDelegate == null)) {
                this.onBeginReportMediaViewDelegate = new BeginOperationDelegate(this.OnBeginReportMediaView);
            }
            if ((this.onEndReportMediaViewDelegate == null)) {
                this.onEndReportMediaViewDelegate = new EndOperationDelegate(this.OnEndReportMediaView);
            }
            if ((this.onReportMediaViewCompletedDelegate == null)) {
                this.onReportMediaViewCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReportMediaViewCompleted);
            }
            base.InvokeAsync(this.onBeginReportMediaViewDelegate, new object[] {
                        playbackTicket,
                        startTime,
                        duration}, this.onEndReportMediaViewDelegate, this.onReportMediaViewCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginGeneratePlaybackTicket(string id, string userTicket, string authTicket, string urlReferrer, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGeneratePlaybackTicket(id, userTicket, authTicket, urlReferrer, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndGeneratePlaybackTicket(System.IAsyncResult result) {
            return base.Channel.EndGeneratePlaybackTicket(result);
        }
        
        private System.IAsyncResult OnBeginGeneratePlaybackTicket(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string id = ((string)(inValues[0]));
            string userTicket = ((string)(inValues[1]));
            string authTicket = ((string)(inValues[2]));
            string urlReferrer = ((string)(inValues[3]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginGeneratePlaybackTicket(id, userTicket, authTicket, urlReferrer, callback, asyncState);
        }
        
        private object[] OnEndGeneratePlaybackTicket(System.IAsyncResult result) {
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndGeneratePlaybackTicket(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGeneratePlaybackTicketCompleted(object state) {
            if ((this.GeneratePlaybackTicketCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GeneratePlaybackTicketCompleted(this, new GeneratePlaybackTicketCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GeneratePlaybackTicketAsync(string id, string userTicket, string authTicket, string urlReferrer) {
            this.GeneratePlaybackTicketAsync(id, userTicket, authTicket, urlReferrer, null);
        }
        
        public void GeneratePlaybackTicketAsync(string id, string userTicket, string authTicket, string urlReferrer, object userState) {
            if ((this.onBeginGeneratePlaybackTicketDelegate == null)) {
                this.onBeginGeneratePlaybackTicketDelegate = new BeginOperationDelegate(this.OnBeginGeneratePlaybackTicket);
            }
            if ((this.onEndGeneratePlaybackTicketDelegate == null)) {
                this.onEndGeneratePlaybackTicketDelegate = new EndOperationDelegate(this.OnEndGeneratePlaybackTicket);
            }
            if ((this.onGeneratePlaybackTicketCompletedDelegate == null)) {
                this.onGeneratePlaybackTicketCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGeneratePlaybackTicketCompleted);
            }
            base.InvokeAsync(this.onBeginGeneratePlaybackTicketDelegate, new object[] {
                        id,
                        userTicket,
                        authTicket,
                        urlReferrer}, this.onEndGeneratePlaybackTicketDelegate, this.onGeneratePlaybackTicketCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginGetPlayerOptions(string id, string commaSeparatedKeys, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPlayerOptions(id, commaSeparatedKeys, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair> ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndGetPlayerOptions(System.IAsyncResult result) {
            return base.Channel.EndGetPlayerOptions(result);
        }
        
        private System.IAsyncResult OnBeginGetPlayerOptions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string id = ((string)(inValues[0]));
            string commaSeparatedKeys = ((string)(inValues[1]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginGetPlayerOptions(id, commaSeparatedKeys, callback, asyncState);
        }
        
        private object[] OnEndGetPlayerOptions(System.IAsyncResult result) {
            System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair> retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndGetPlayerOptions(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetPlayerOptionsCompleted(object state) {
            if ((this.GetPlayerOptionsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetPlayerOptionsCompleted(this, new GetPlayerOptionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetPlayerOptionsAsync(string id, string commaSeparatedKeys) {
            this.GetPlayerOptionsAsync(id, commaSeparatedKeys, null);
        }
        
        public void GetPlayerOptionsAsync(string id, string commaSeparatedKeys, object userState) {
            if ((this.onBeginGetPlayerOptionsDelegate == null)) {
                this.onBeginGetPlayerOptionsDelegate = new BeginOperationDelegate(this.OnBeginGetPlayerOptions);
            }
            if ((this.onEndGetPlayerOptionsDelegate == null)) {
                this.onEndGetPlayerOptionsDelegate = new EndOperationDelegate(this.OnEndGetPlayerOptions);
            }
            if ((this.onGetPlayerOptionsCompletedDelegate == null)) {
                this.onGetPlayerOptionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPlayerOptionsCompleted);
            }
            base.InvokeAsync(this.onBeginGetPlayerOptionsDelegate, new object[] {
                        id,
                        commaSeparatedKeys}, this.onEndGetPlayerOptionsDelegate, this.onGetPlayerOptionsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginGetLiveStatus(string playbackTicket, string presentationId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLiveStatus(playbackTicket, presentationId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndGetLiveStatus(System.IAsyncResult result) {
            return base.Channel.EndGetLiveStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetLiveStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicket = ((string)(inValues[0]));
            string presentationId = ((string)(inValues[1]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginGetLiveStatus(playbackTicket, presentationId, callback, asyncState);
        }
        
        private object[] OnEndGetLiveStatus(System.IAsyncResult result) {
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndGetLiveStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLiveStatusCompleted(object state) {
            if ((this.GetLiveStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetLiveStatusCompleted(this, new GetLiveStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLiveStatusAsync(string playbackTicket, string presentationId) {
            this.GetLiveStatusAsync(playbackTicket, presentationId, null);
        }
        
        public void GetLiveStatusAsync(string playbackTicket, string presentationId, object userState) {
            if ((this.onBeginGetLiveStatusDelegate == null)) {
                this.onBeginGetLiveStatusDelegate = new BeginOperationDelegate(this.OnBeginGetLiveStatus);
            }
            if ((this.onEndGetLiveStatusDelegate == null)) {
                this.onEndGetLiveStatusDelegate = new EndOperationDelegate(this.OnEndGetLiveStatus);
            }
            if ((this.onGetLiveStatusCompletedDelegate == null)) {
                this.onGetLiveStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLiveStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetLiveStatusDelegate, new object[] {
                        playbackTicket,
                        presentationId}, this.onEndGetLiveStatusDelegate, this.onGetLiveStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginGetLiveEvents(string playbackTicket, int sinceTimeInMs, int currentTimeInMs, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLiveEvents(playbackTicket, sinceTimeInMs, currentTimeInMs, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent> ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndGetLiveEvents(System.IAsyncResult result) {
            return base.Channel.EndGetLiveEvents(result);
        }
        
        private System.IAsyncResult OnBeginGetLiveEvents(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicket = ((string)(inValues[0]));
            int sinceTimeInMs = ((int)(inValues[1]));
            int currentTimeInMs = ((int)(inValues[2]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginGetLiveEvents(playbackTicket, sinceTimeInMs, currentTimeInMs, callback, asyncState);
        }
        
        private object[] OnEndGetLiveEvents(System.IAsyncResult result) {
            System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent> retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndGetLiveEvents(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetLiveEventsCompleted(object state) {
            if ((this.GetLiveEventsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetLiveEventsCompleted(this, new GetLiveEventsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLiveEventsAsync(string playbackTicket, int sinceTimeInMs, int currentTimeInMs) {
            this.GetLiveEventsAsync(playbackTicket, sinceTimeInMs, currentTimeInMs, null);
        }
        
        public void GetLiveEventsAsync(string playbackTicket, int sinceTimeInMs, int currentTimeInMs, object userState) {
            if ((this.onBeginGetLiveEventsDelegate == null)) {
                this.onBeginGetLiveEventsDelegate = new BeginOperationDelegate(this.OnBeginGetLiveEvents);
            }
            if ((this.onEndGetLiveEventsDelegate == null)) {
                this.onEndGetLiveEventsDelegate = new EndOperationDelegate(this.OnEndGetLiveEvents);
            }
            if ((this.onGetLiveEventsCompletedDelegate == null)) {
                this.onGetLiveEventsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLiveEventsCompleted);
            }
            base.InvokeAsync(this.onBeginGetLiveEventsDelegate, new object[] {
                        playbackTicket,
                        sinceTimeInMs,
                        currentTimeInMs}, this.onEndGetLiveEventsDelegate, this.onGetLiveEventsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginSendQuestion(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question question, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendQuestion(playbackTicketId, question, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndSendQuestion(System.IAsyncResult result) {
            return base.Channel.EndSendQuestion(result);
        }
        
        private System.IAsyncResult OnBeginSendQuestion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicketId = ((string)(inValues[0]));
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question question = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question)(inValues[1]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginSendQuestion(playbackTicketId, question, callback, asyncState);
        }
        
        private object[] OnEndSendQuestion(System.IAsyncResult result) {
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndSendQuestion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendQuestionCompleted(object state) {
            if ((this.SendQuestionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SendQuestionCompleted(this, new SendQuestionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendQuestionAsync(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question question) {
            this.SendQuestionAsync(playbackTicketId, question, null);
        }
        
        public void SendQuestionAsync(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question question, object userState) {
            if ((this.onBeginSendQuestionDelegate == null)) {
                this.onBeginSendQuestionDelegate = new BeginOperationDelegate(this.OnBeginSendQuestion);
            }
            if ((this.onEndSendQuestionDelegate == null)) {
                this.onEndSendQuestionDelegate = new EndOperationDelegate(this.OnEndSendQuestion);
            }
            if ((this.onSendQuestionCompletedDelegate == null)) {
                this.onSendQuestionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendQuestionCompleted);
            }
            base.InvokeAsync(this.onBeginSendQuestionDelegate, new object[] {
                        playbackTicketId,
                        question}, this.onEndSendQuestionDelegate, this.onSendQuestionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginGetInvite(string playbackTicketId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetInvite(playbackTicketId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndGetInvite(System.IAsyncResult result) {
            return base.Channel.EndGetInvite(result);
        }
        
        private System.IAsyncResult OnBeginGetInvite(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicketId = ((string)(inValues[0]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginGetInvite(playbackTicketId, callback, asyncState);
        }
        
        private object[] OnEndGetInvite(System.IAsyncResult result) {
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndGetInvite(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetInviteCompleted(object state) {
            if ((this.GetInviteCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetInviteCompleted(this, new GetInviteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetInviteAsync(string playbackTicketId) {
            this.GetInviteAsync(playbackTicketId, null);
        }
        
        public void GetInviteAsync(string playbackTicketId, object userState) {
            if ((this.onBeginGetInviteDelegate == null)) {
                this.onBeginGetInviteDelegate = new BeginOperationDelegate(this.OnBeginGetInvite);
            }
            if ((this.onEndGetInviteDelegate == null)) {
                this.onEndGetInviteDelegate = new EndOperationDelegate(this.OnEndGetInvite);
            }
            if ((this.onGetInviteCompletedDelegate == null)) {
                this.onGetInviteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetInviteCompleted);
            }
            base.InvokeAsync(this.onBeginGetInviteDelegate, new object[] {
                        playbackTicketId}, this.onEndGetInviteDelegate, this.onGetInviteCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginSendInvite(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage invite, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendInvite(playbackTicketId, invite, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndSendInvite(System.IAsyncResult result) {
            return base.Channel.EndSendInvite(result);
        }
        
        private System.IAsyncResult OnBeginSendInvite(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicketId = ((string)(inValues[0]));
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage invite = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage)(inValues[1]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginSendInvite(playbackTicketId, invite, callback, asyncState);
        }
        
        private object[] OnEndSendInvite(System.IAsyncResult result) {
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndSendInvite(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendInviteCompleted(object state) {
            if ((this.SendInviteCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SendInviteCompleted(this, new SendInviteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendInviteAsync(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage invite) {
            this.SendInviteAsync(playbackTicketId, invite, null);
        }
        
        public void SendInviteAsync(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage invite, object userState) {
            if ((this.onBeginSendInviteDelegate == null)) {
                this.onBeginSendInviteDelegate = new BeginOperationDelegate(this.OnBeginSendInvite);
            }
            if ((this.onEndSendInviteDelegate == null)) {
                this.onEndSendInviteDelegate = new EndOperationDelegate(this.OnEndSendInvite);
            }
            if ((this.onSendInviteCompletedDelegate == null)) {
                this.onSendInviteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendInviteCompleted);
            }
            base.InvokeAsync(this.onBeginSendInviteDelegate, new object[] {
                        playbackTicketId,
                        invite}, this.onEndSendInviteDelegate, this.onSendInviteCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.BeginSearchSlideText(string playbackTicketId, string searchTerm, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSearchSlideText(playbackTicketId, searchTerm, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService.EndSearchSlideText(System.IAsyncResult result) {
            return base.Channel.EndSearchSlideText(result);
        }
        
        private System.IAsyncResult OnBeginSearchSlideText(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string playbackTicketId = ((string)(inValues[0]));
            string searchTerm = ((string)(inValues[1]));
            return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).BeginSearchSlideText(playbackTicketId, searchTerm, callback, asyncState);
        }
        
        private object[] OnEndSearchSlideText(System.IAsyncResult result) {
            ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse retVal = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService)(this)).EndSearchSlideText(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSearchSlideTextCompleted(object state) {
            if ((this.SearchSlideTextCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SearchSlideTextCompleted(this, new SearchSlideTextCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SearchSlideTextAsync(string playbackTicketId, string searchTerm) {
            this.SearchSlideTextAsync(playbackTicketId, searchTerm, null);
        }
        
        public void SearchSlideTextAsync(string playbackTicketId, string searchTerm, object userState) {
            if ((this.onBeginSearchSlideTextDelegate == null)) {
                this.onBeginSearchSlideTextDelegate = new BeginOperationDelegate(this.OnBeginSearchSlideText);
            }
            if ((this.onEndSearchSlideTextDelegate == null)) {
                this.onEndSearchSlideTextDelegate = new EndOperationDelegate(this.OnEndSearchSlideText);
            }
            if ((this.onSearchSlideTextCompletedDelegate == null)) {
                this.onSearchSlideTextCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSearchSlideTextCompleted);
            }
            base.InvokeAsync(this.onBeginSearchSlideTextDelegate, new object[] {
                        playbackTicketId,
                        searchTerm}, this.onEndSearchSlideTextDelegate, this.onSearchSlideTextCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService CreateChannel() {
            return new TorrotecPlayerServiceClientChannel(this);
        }
        
        private class TorrotecPlayerServiceClientChannel : ChannelBase<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService>, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService {
            
            public TorrotecPlayerServiceClientChannel(System.ServiceModel.ClientBase<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.ITorrotecPlayerService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginTest(string inString, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = inString;
                System.IAsyncResult _result = base.BeginInvoke("Test", _args, callback, asyncState);
                return _result;
            }
            
            public string EndTest(System.IAsyncResult result) {
                object[] _args = new object[0];
                string _result = ((string)(base.EndInvoke("Test", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginReportMediaOpen(string playbackTicket, string playerType, string mediaPlayerType, bool embeddedPlayer, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = playbackTicket;
                _args[1] = playerType;
                _args[2] = mediaPlayerType;
                _args[3] = embeddedPlayer;
                System.IAsyncResult _result = base.BeginInvoke("ReportMediaOpen", _args, callback, asyncState);
                return _result;
            }
            
            public void EndReportMediaOpen(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("ReportMediaOpen", _args, result);
            }
            
            public System.IAsyncResult BeginReportState(string playbackTicket, string playerState, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = playbackTicket;
                _args[1] = playerState;
                System.IAsyncResult _result = base.BeginInvoke("ReportState", _args, callback, asyncState);
                return _result;
            }
            
            public void EndReportState(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("ReportState", _args, result);
            }
            
            public System.IAsyncResult BeginReportMediaView(string playbackTicket, int startTime, int duration, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = playbackTicket;
                _args[1] = startTime;
                _args[2] = duration;
                System.IAsyncResult _result = base.BeginInvoke("ReportMediaView", _args, callback, asyncState);
                return _result;
            }
            
            public void EndReportMediaView(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("ReportMediaView", _args, result);
            }
            
            public System.IAsyncResult BeginGeneratePlaybackTicket(string id, string userTicket, string authTicket, string urlReferrer, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = id;
                _args[1] = userTicket;
                _args[2] = authTicket;
                _args[3] = urlReferrer;
                System.IAsyncResult _result = base.BeginInvoke("GeneratePlaybackTicket", _args, callback, asyncState);
                return _result;
            }
            
            public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult EndGeneratePlaybackTicket(System.IAsyncResult result) {
                object[] _args = new object[0];
                ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult _result = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult)(base.EndInvoke("GeneratePlaybackTicket", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetPlayerOptions(string id, string commaSeparatedKeys, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = id;
                _args[1] = commaSeparatedKeys;
                System.IAsyncResult _result = base.BeginInvoke("GetPlayerOptions", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair> EndGetPlayerOptions(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair> _result = ((System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair>)(base.EndInvoke("GetPlayerOptions", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetLiveStatus(string playbackTicket, string presentationId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = playbackTicket;
                _args[1] = presentationId;
                System.IAsyncResult _result = base.BeginInvoke("GetLiveStatus", _args, callback, asyncState);
                return _result;
            }
            
            public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus EndGetLiveStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus _result = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus)(base.EndInvoke("GetLiveStatus", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetLiveEvents(string playbackTicket, int sinceTimeInMs, int currentTimeInMs, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = playbackTicket;
                _args[1] = sinceTimeInMs;
                _args[2] = currentTimeInMs;
                System.IAsyncResult _result = base.BeginInvoke("GetLiveEvents", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent> EndGetLiveEvents(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent> _result = ((System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent>)(base.EndInvoke("GetLiveEvents", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSendQuestion(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.Question question, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = playbackTicketId;
                _args[1] = question;
                System.IAsyncResult _result = base.BeginInvoke("SendQuestion", _args, callback, asyncState);
                return _result;
            }
            
            public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse EndSendQuestion(System.IAsyncResult result) {
                object[] _args = new object[0];
                ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse _result = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse)(base.EndInvoke("SendQuestion", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetInvite(string playbackTicketId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = playbackTicketId;
                System.IAsyncResult _result = base.BeginInvoke("GetInvite", _args, callback, asyncState);
                return _result;
            }
            
            public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage EndGetInvite(System.IAsyncResult result) {
                object[] _args = new object[0];
                ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage _result = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage)(base.EndInvoke("GetInvite", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSendInvite(string playbackTicketId, ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage invite, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = playbackTicketId;
                _args[1] = invite;
                System.IAsyncResult _result = base.BeginInvoke("SendInvite", _args, callback, asyncState);
                return _result;
            }
            
            public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse EndSendInvite(System.IAsyncResult result) {
                object[] _args = new object[0];
                ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse _result = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse)(base.EndInvoke("SendInvite", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSearchSlideText(string playbackTicketId, string searchTerm, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = playbackTicketId;
                _args[1] = searchTerm;
                System.IAsyncResult _result = base.BeginInvoke("SearchSlideText", _args, callback, asyncState);
                return _result;
            }
            
            public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse EndSearchSlideText(System.IAsyncResult result) {
                object[] _args = new object[0];
                ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse _result = ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse)(base.EndInvoke("SearchSlideText", _args, result)));
                return _result;
            }
        }
    }
}

#pragma warning restore 1591
