// Stand-in for the player's web service: the data contracts that ITorrotecPlayerService puts on the
// wire, with the names, namespaces and member names the player's client (the player core's
// TorrotecPlayerService/DataContracts.cs) reads. DataContractSerializer writes and reads them, so the
// XML is the one WCF makes (members in alphabetical order, i:nil for nulls, enum members by name).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PlayerService
{
    internal static class ContractNamespaces
    {
        public const string Service = "http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.PlayerService";
        public const string DataAccess = "http://schemas.datacontract.org/2004/07/ValvaVel.Torrotec.Player.DataAccess";
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public enum PlayerServiceFaultType
    {
        [EnumMember] Unknown = 0,
        [EnumMember] InvalidTicket = 1,
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public enum TicketGenerationError
    {
        [EnumMember] Success = 0,
        [EnumMember] NotAuthorized = 1,
        [EnumMember] ConnectionLimitExceeded = 2,
    }

    [DataContract(Namespace = ContractNamespaces.DataAccess)]
    public enum TimelineEventType
    {
        [EnumMember] Unknown = 0,
        [EnumMember] Slide = 1,
        [EnumMember] PresentationStart = 2,
        [EnumMember] PresentationEnd = 3,
        [EnumMember] PauseStart = 4,
        [EnumMember] PauseEnd = 5,
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public class PlayerServiceFault
    {
        [DataMember] public PlayerServiceFaultType FaultType { get; set; }
        [DataMember] public string Message { get; set; }
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public class PlayBackTicketResult
    {
        [DataMember] public TicketGenerationError ErrorCode { get; set; }
        [DataMember] public string Ticket { get; set; }
    }

    /// <summary>The service's [Serializable] pair: on the wire its members are the compiler-made fields.</summary>
    [DataContract(Namespace = ContractNamespaces.Service)]
    public class SerializableKeyValuePair
    {
        [DataMember(Name = "<Key>k__BackingField", IsRequired = true)] public string Key { get; set; }
        [DataMember(Name = "<Value>k__BackingField", IsRequired = true)] public string Value { get; set; }
    }

    /// <summary>PlayStatus is a PresentationPlayStatus name; the start in milliseconds since 1970-01-01 UTC.</summary>
    [DataContract(Namespace = ContractNamespaces.Service)]
    public class LiveStatus
    {
        [DataMember] public long? LiveStartUnixTimeInMs { get; set; }
        [DataMember] public string PlayStatus { get; set; }
    }

    /// <summary>Time in milliseconds from the start of the presentation; Sequence is a slide's number, from 1.</summary>
    [DataContract(Namespace = ContractNamespaces.DataAccess)]
    public class TimelineEvent
    {
        [DataMember] public TimelineEventType EventType { get; set; }
        [DataMember] public int Sequence { get; set; }
        [DataMember] public int Time { get; set; }
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public class Question
    {
        [DataMember] public string QuestionText { get; set; }
        [DataMember] public string Subject { get; set; }
        [DataMember] public string Submitter { get; set; }
        [DataMember] public string SubmitterEmail { get; set; }
        [DataMember] public int TimeInPresentation { get; set; }
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public class SubmissionResponse
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public bool Success { get; set; }
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public class EmailMessage
    {
        [DataMember] public string FromAddress { get; set; }
        [DataMember] public string MailTo { get; set; }
        [DataMember] public string MessageBody { get; set; }
        [DataMember] public string Subject { get; set; }
        [DataMember] public List<string> ToAddresses { get; set; }
        [DataMember] public bool UseServerForSMTP { get; set; }
    }

    [DataContract(Namespace = ContractNamespaces.Service)]
    public class SearchableTextResponse
    {
        [DataMember] public List<OcrTextEvent> SearchResults { get; set; }
        [DataMember] public string SearchTerm { get; set; }
    }

    /// <summary>A slide's text; Time in milliseconds from the start of the presentation.</summary>
    [DataContract(Namespace = ContractNamespaces.DataAccess)]
    public class OcrTextEvent
    {
        [DataMember] public string Text { get; set; }
        [DataMember] public int Time { get; set; }
    }

    /// <summary>
    /// A refusal: answered as a SOAP fault whose code names the service's exception (the names that
    /// ValvaVel.Silverlight.Core's ServiceExceptionTranslator maps) and whose detail is a PlayerServiceFault.
    /// </summary>
    public class ServiceFaultException : Exception
    {
        public const string TicketNotFound = "ValvaVel.Torrotec.Security.TicketNotFoundException";
        public const string NotAuthenticated = "ValvaVel.Torrotec.Security.TorrotecAuthenticationException";
        public const string ResourceNotFound = "ValvaVel.Torrotec.Security.ResourceNotFoundException";

        public ServiceFaultException(string code, PlayerServiceFaultType faultType, string message)
            : base(message)
        {
            Code = code;
            FaultType = faultType;
        }

        public string Code { get; }
        public PlayerServiceFaultType FaultType { get; }
    }
}
