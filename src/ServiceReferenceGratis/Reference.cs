// Client of the SAP web service ZKANTAR_WS_MAIN (run code monisap_gratis), in the form svcutil
// gives for an SAP RFC SOAP service: document/literal, XmlSerializer, unqualified child elements.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace KantarWinService.ServiceReferenceGratis
{
    [ServiceContract(Namespace = Sap.Ns, ConfigurationName = "ServiceReferenceGratis.ZKANTAR_WS_MAIN")]
    public interface ZKANTAR_WS_MAIN
    {
        [OperationContract(Action = Sap.Ns + ":ZKANTAR_WS_MAIN:ZkantarFmCreateDeliveryRequest", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        ZkantarFmCreateDeliveryResponse1 ZkantarFmCreateDelivery(ZkantarFmCreateDeliveryRequest request);

        [OperationContract(Action = Sap.Ns + ":ZKANTAR_WS_MAIN:ZkantarFmGetOrdersRequest", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        ZkantarFmGetOrdersResponse1 ZkantarFmGetOrders(ZkantarFmGetOrdersRequest request);
    }

    static class Sap { public const string Ns = "urn:sap-com:document:sap:rfc:functions"; }

    [XmlType(Namespace = Sap.Ns)]
    public partial class ZkantarSCreateDelivery
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)] public string Kantarfisno { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)] public string Ddate { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)] public string Dtime { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)] public string Customer { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)] public string Customerno { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)] public string Id { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 6)] public string Product { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 7)] public string Productno { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 8)] public string Trucknumber { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 9)] public string Ordernumber { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 10)] public decimal Kg1 { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 11)] public decimal Kg2 { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 12)] public decimal Netagirlik { get; set; }
    }

    // Same structure in SAP, one row of the order table.
    [XmlType(Namespace = Sap.Ns)]
    public partial class ZkantarSGetOrders : ZkantarSCreateDelivery { }

    [XmlType(Namespace = Sap.Ns)]
    public partial class Bapiret2
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)] public string Type { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)] public string Message { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Sap.Ns)]
    public partial class ZkantarFmCreateDelivery
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)] public ZkantarSCreateDelivery IsOrder { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Sap.Ns)]
    public partial class ZkantarFmCreateDeliveryResponse
    {
        [XmlArray(Form = XmlSchemaForm.Unqualified, Order = 0)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public Bapiret2[] EtMessages { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)] public string EvVbeln { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Sap.Ns)]
    public partial class ZkantarFmGetOrders
    {
        [XmlArray(Form = XmlSchemaForm.Unqualified, Order = 0)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public ZkantarSGetOrders[] EtOut { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)] public string IvBastar { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)] public string IvBtstar { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)] public string IvKunnr { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)] public string IvName { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Sap.Ns)]
    public partial class ZkantarFmGetOrdersResponse
    {
        [XmlArray(Form = XmlSchemaForm.Unqualified, Order = 0)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public ZkantarSGetOrders[] EtOut { get; set; }
    }

    [MessageContract(IsWrapped = false)]
    public partial class ZkantarFmCreateDeliveryRequest
    {
        [MessageBodyMember(Namespace = Sap.Ns, Order = 0), XmlElement(Namespace = Sap.Ns)] public ZkantarFmCreateDelivery ZkantarFmCreateDelivery;
        public ZkantarFmCreateDeliveryRequest() { }
        public ZkantarFmCreateDeliveryRequest(ZkantarFmCreateDelivery ZkantarFmCreateDelivery) { this.ZkantarFmCreateDelivery = ZkantarFmCreateDelivery; }
    }

    [MessageContract(IsWrapped = false)]
    public partial class ZkantarFmCreateDeliveryResponse1
    {
        [MessageBodyMember(Namespace = Sap.Ns, Order = 0), XmlElement(Namespace = Sap.Ns)] public ZkantarFmCreateDeliveryResponse ZkantarFmCreateDeliveryResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class ZkantarFmGetOrdersRequest
    {
        [MessageBodyMember(Namespace = Sap.Ns, Order = 0), XmlElement(Namespace = Sap.Ns)] public ZkantarFmGetOrders ZkantarFmGetOrders;
        public ZkantarFmGetOrdersRequest() { }
        public ZkantarFmGetOrdersRequest(ZkantarFmGetOrders ZkantarFmGetOrders) { this.ZkantarFmGetOrders = ZkantarFmGetOrders; }
    }

    [MessageContract(IsWrapped = false)]
    public partial class ZkantarFmGetOrdersResponse1
    {
        [MessageBodyMember(Namespace = Sap.Ns, Order = 0), XmlElement(Namespace = Sap.Ns)] public ZkantarFmGetOrdersResponse ZkantarFmGetOrdersResponse;
    }

    public partial class ZKANTAR_WS_MAINClient : ClientBase<ZKANTAR_WS_MAIN>, ZKANTAR_WS_MAIN
    {
        public ZKANTAR_WS_MAINClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public ZKANTAR_WS_MAINClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public ZKANTAR_WS_MAINClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public ZKANTAR_WS_MAINClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        ZkantarFmCreateDeliveryResponse1 ZKANTAR_WS_MAIN.ZkantarFmCreateDelivery(ZkantarFmCreateDeliveryRequest request) { return Channel.ZkantarFmCreateDelivery(request); }

        public ZkantarFmCreateDeliveryResponse ZkantarFmCreateDelivery(ZkantarFmCreateDelivery ZkantarFmCreateDelivery1)
        {
            return ((ZKANTAR_WS_MAIN)this).ZkantarFmCreateDelivery(new ZkantarFmCreateDeliveryRequest(ZkantarFmCreateDelivery1)).ZkantarFmCreateDeliveryResponse;
        }

        ZkantarFmGetOrdersResponse1 ZKANTAR_WS_MAIN.ZkantarFmGetOrders(ZkantarFmGetOrdersRequest request) { return Channel.ZkantarFmGetOrders(request); }

        public ZkantarFmGetOrdersResponse ZkantarFmGetOrders(ZkantarFmGetOrders ZkantarFmGetOrders1)
        {
            return ((ZKANTAR_WS_MAIN)this).ZkantarFmGetOrders(new ZkantarFmGetOrdersRequest(ZkantarFmGetOrders1)).ZkantarFmGetOrdersResponse;
        }
    }
}
