namespace ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService {
    using System;
    using System.ComponentModel;
    
    // The completion arguments of TorrotecPlayerServiceClient's *Async operations. Result throws
    // (TargetInvocationException around Error) when the call failed or was cancelled.
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class TestCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public TestCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GeneratePlaybackTicketCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GeneratePlaybackTicketCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetPlayerOptionsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetPlayerOptionsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair> Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SerializableKeyValuePair>)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetLiveStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetLiveStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.LiveStatus)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetLiveEventsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetLiveEventsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent> Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEvent>)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SendQuestionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public SendQuestionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetInviteCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetInviteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.EmailMessage)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SendInviteCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public SendInviteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SubmissionResponse)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SearchSlideTextCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public SearchSlideTextCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.SearchableTextResponse)(this.results[0]));
            }
        }
    }
}
