namespace ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService {
    using System.Runtime.Serialization;
    
    // The data contracts of ITorrotecPlayerService (Reference.cs), in the data-contract namespaces
    // the service speaks: its own types under ValvaVel.Torrotec.PlayerService, the timeline and OCR
    // events of its data layer under ValvaVel.Torrotec.Player.DataAccess (beside TimelineEventType).
    // Members go on the wire in alphabetical order, as DataContractSerializer orders them.
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PlayerServiceFault", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class PlayerServiceFault {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayerServiceFaultType FaultType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PlayBackTicketResult", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class PlayBackTicketResult {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TicketGenerationError ErrorCode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Ticket { get; set; }
    }
    
    /// <summary>
    /// A key and value of the service's [Serializable] pair type; the member names are those of
    /// its compiler-made fields.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SerializableKeyValuePair", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class SerializableKeyValuePair {
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<Key>k__BackingField", IsRequired=true)]
        public string Keyk__BackingField { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<Value>k__BackingField", IsRequired=true)]
        public string Valuek__BackingField { get; set; }
    }
    
    /// <summary>
    /// PlayStatus is a PresentationPlayStatus name; the live start is in milliseconds since
    /// 1970-01-01.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LiveStatus", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class LiveStatus {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> LiveStartUnixTimeInMs { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PlayStatus { get; set; }
    }
    
    /// <summary>
    /// Time is in milliseconds from the start of the presentation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TimelineEvent", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.Player.DataAccess")]
    public partial class TimelineEvent {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.TimelineEventType EventType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Sequence { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Time { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Question", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class Question {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string QuestionText { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Subject { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Submitter { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SubmitterEmail { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TimeInPresentation { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubmissionResponse", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class SubmissionResponse {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Success { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmailMessage", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class EmailMessage {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FromAddress { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MailTo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MessageBody { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Subject { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<string> ToAddresses { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseServerForSMTP { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchableTextResponse", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService")]
    public partial class SearchableTextResponse {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.OcrTextEvent> SearchResults { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SearchTerm { get; set; }
    }
    
    /// <summary>
    /// Text read from a slide; Time is in milliseconds from the start of the presentation.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OcrTextEvent", Namespace="http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.Player.DataAccess")]
    public partial class OcrTextEvent {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Text { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Time { get; set; }
    }
}
