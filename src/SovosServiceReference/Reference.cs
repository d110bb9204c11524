/*
 * Declares the WCF contract and client for a despatch web service with two operations,
 * SendDespatch and GetRegisteredUser. Each request and response is a wrapped message contract
 * whose body members sit in the namespace held by DespatchNs.Value, in the sequence their Order
 * values give. DespatchServiceClient forwards each call to the channel that ClientBase builds from
 * a named endpoint configuration and an address. A refusal declared by the fault contract reaches
 * the caller as a FaultException<ProcessingFault> whose detail carries Message.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;

namespace KantarWinService.SovosServiceReference
{
    /// <summary>
    /// Client of the e-despatch web service: document/literal SOAP 1.1, two operations, the user name
    /// and password travel in the request body. The stand-in is stubs/SovosService.
    /// </summary>
    internal static class DespatchNs
    {
        /// <summary>
        /// Every contract, wrapper, body member, SOAP action and fault below derives from this
        /// value, so changing it changes the XML names the service must accept, e.g. the send
        /// action becomes Value + "/SendDespatch".
        /// </summary>
        internal const string Value = "urn:edespatch:v1";
    }

    /// <summary>
    /// Fault detail of every refusal (bad credentials, a document the service cannot accept).
    /// Read with DataContractSerializer, as WCF (and Mono) do for faults of XmlSerializer contracts.
    /// </summary>
    [DataContract(Name = "ProcessingFault", Namespace = DespatchNs.Value)]
    public class ProcessingFault
    {
        /// <summary>
        /// With no Name given, the member keeps its property name, so the detail must hold a
        /// Message element in the fault namespace.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    /// Both serializer attributes: Mono reads message-contract bodies with DataContractSerializer
    /// even under [XmlSerializerFormat]; .NET Framework uses XmlSerializer. Both expect the same XML.
    /// </summary>
    [XmlType(Namespace = DespatchNs.Value), DataContract(Namespace = DespatchNs.Value)]
    public class RegisteredUser
    {
        /// <summary>
        /// Without Order, DataContractSerializer would expect Alias, Identifier, Title
        /// (alphabetical); Order 0..2 makes it expect Identifier, Title, Alias, the declaration
        /// order XmlSerializer uses, so both read the same XML.
        /// </summary>
        [DataMember(Order = 0)] public string Identifier { get; set; }
        [DataMember(Order = 1)] public string Title { get; set; }
        [DataMember(Order = 2)] public string Alias { get; set; }
    }

    /// <summary>
    /// IsWrapped puts all six members inside one SendDespatch element, written in Order 0 to 5;
    /// renumbering Order changes the element sequence on the wire.
    /// </summary>
    [MessageContract(WrapperName = "SendDespatch", WrapperNamespace = DespatchNs.Value, IsWrapped = true)]
    public class SendDespatchRequest
    {
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 0)] public string Username;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 1)] public string Password;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 2)] public string VKN;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 3)] public string SenderLabel;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 4)] public string ReceiverLabel;
        /// <summary>
        /// A byte array travels as base64 text inside the Content element.
        /// </summary>
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 5)] public byte[] Content;
    }

    [MessageContract(WrapperName = "SendDespatchResponse", WrapperNamespace = DespatchNs.Value, IsWrapped = true)]
    public class SendDespatchResponse
    {
        /// <summary>
        /// Read back by element name and position inside the SendDespatchResponse wrapper; an
        /// element the reply lacks leaves its field null.
        /// </summary>
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 0)] public string ID;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 1)] public string UUID;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 2)] public string EnvUUID;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 3)] public string CustDesID;
        /// <summary>
        /// Pdf arrives as base64 text and is decoded into the byte array.
        /// </summary>
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 4)] public byte[] Pdf;
    }

    /// <summary>
    /// Credentials travel in the body of this request too, ahead of the lookup fields.
    /// </summary>
    [MessageContract(WrapperName = "GetRegisteredUser", WrapperNamespace = DespatchNs.Value, IsWrapped = true)]
    public class GetRegisteredUserRequest
    {
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 0)] public string Username;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 1)] public string Password;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 2)] public string Identifier;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 3)] public string DocType;
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 4)] public string DespatchType;
    }

    [MessageContract(WrapperName = "GetRegisteredUserResponse", WrapperNamespace = DespatchNs.Value, IsWrapped = true)]
    public class GetRegisteredUserResponse
    {
        /// <summary>Null when the identifier is not registered.</summary>
        [MessageBodyMember(Namespace = DespatchNs.Value, Order = 0)] public RegisteredUser User;
    }

    /// <summary>
    /// ConfigurationName is the contract value an App.config endpoint must carry for the
    /// endpointConfigurationName given to DespatchServiceClient to resolve.
    /// </summary>
    [ServiceContract(Namespace = DespatchNs.Value, ConfigurationName = "SovosServiceReference.DespatchService")]
    [XmlSerializerFormat]
    public interface DespatchService
    {
        /// <summary>
        /// ReplyAction "*" accepts a reply with any action; the FaultContract turns a fault with
        /// the /Fault action and a ProcessingFault detail into the typed FaultException.
        /// </summary>
        [OperationContract(Action = DespatchNs.Value + "/SendDespatch", ReplyAction = "*")]
        [FaultContract(typeof(ProcessingFault), Action = DespatchNs.Value + "/Fault", Name = "ProcessingFault", Namespace = DespatchNs.Value)]
        SendDespatchResponse SendDespatch(SendDespatchRequest request);

        [OperationContract(Action = DespatchNs.Value + "/GetRegisteredUser", ReplyAction = "*")]
        [FaultContract(typeof(ProcessingFault), Action = DespatchNs.Value + "/Fault", Name = "ProcessingFault", Namespace = DespatchNs.Value)]
        GetRegisteredUserResponse GetRegisteredUser(GetRegisteredUserRequest request);
    }

    public class DespatchServiceClient : ClientBase<DespatchService>, DespatchService
    {
        /// <summary>
        /// endpointConfigurationName selects the endpoint element in configuration, and
        /// remoteAddress replaces the address written there.
        /// </summary>
        public DespatchServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }

        /// <summary>
        /// ClientBase opens the channel on first use; faults and communication errors from the call
        /// pass through unchanged.
        /// </summary>
        public SendDespatchResponse SendDespatch(SendDespatchRequest request) => Channel.SendDespatch(request);

        public GetRegisteredUserResponse GetRegisteredUser(GetRegisteredUserRequest request) => Channel.GetRegisteredUser(request);
    }
}
