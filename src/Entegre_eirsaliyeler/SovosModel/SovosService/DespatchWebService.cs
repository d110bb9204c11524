using KantarWinService.SovosServiceReference;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.ServiceModel;
using System.Xml.Linq;

namespace KantarWinService.Entegre_eirsaliyeler.SovosModel.SovosService
{
    /// <summary>
    /// The project's wrapper around the e-despatch service client (endpoint "DespatchServicePort"
    /// of App.config, address taken from _clientURL).
    /// </summary>
    public class DespatchWebService
    {
        static readonly XNamespace da = "urn:oasis:names:specification:ubl:schema:xsd:DespatchAdvice-2";
        static readonly XNamespace cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        static readonly XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

        /// <summary>
        /// Sends the model as a zipped UBL-TR despatch advice and writes the returned PDF to
        /// _fileAndPath. A refusal of the service comes out as FaultException&lt;ProcessingFault&gt;.
        /// conn is the caller's open connection; the caller itself records the result, so it is
        /// not used here.
        /// </summary>
        public SovosForiba.ResponseModel IrsaliyeGonder(SovosTextModel model, ArrayList protocols, SqlConnection conn)
        {
            Hazirla(model, protocols);
            var res = Cagir(model, c => c.SendDespatch(new SendDespatchRequest
            {
                Username = model._kullanici,
                Password = model._sifre,
                VKN = model._vknTckn,
                SenderLabel = model._gbEtiketi,
                ReceiverLabel = model._pkEtiketi,
                Content = Zip(model._newGuid + ".xml", Ubl(model))
            }));
            var ret = new SovosForiba.ResponseModel { ID = res.ID, UUID = res.UUID, EnvUUID = res.EnvUUID, CustDesID = res.CustDesID };
            if (string.IsNullOrEmpty(res.ID))
            {
                ret.status = "error";
                ret.message = "Servis irsaliye numarası döndürmedi";
                return ret;
            }
            ret.status = "ok";
            // The document is already accepted: a PDF that cannot be written is only reported.
            try
            {
                if (res.Pdf == null || res.Pdf.Length == 0) throw new InvalidDataException("servis PDF döndürmedi");
                string path = Path.DirectorySeparatorChar == '\\' ? model._fileAndPath : model._fileAndPath.Replace('\\', Path.DirectorySeparatorChar);
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, res.Pdf);
            }
            catch (Exception ex)
            {
                ret.message = "PDF kaydedilemedi: " + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Asks whether the customer's VKN (_musteri._vergi_no) is registered for e-despatch.
        /// Returns the registered user, or null when it is not registered.
        /// </summary>
        public RegisteredUser MukellefSorgula(SovosTextModel model, ArrayList protocols)
        {
            Hazirla(model, protocols);
            var req = new RequestModel { Identifier = model._musteri._vergi_no ?? "", DocType = "DESPATCHADVICE", DespatchType = "PK" };
            return Cagir(model, c => c.GetRegisteredUser(new GetRegisteredUserRequest
            {
                Username = model._kullanici,
                Password = model._sifre,
                Identifier = req.Identifier,
                DocType = req.DocType,
                DespatchType = req.DespatchType
            })).User;
        }

        /// <summary>
        /// Sets the TLS versions named in the list ("TLS v1.2", ...) and checks the connection
        /// settings.
        /// </summary>
        static void Hazirla(SovosTextModel m, ArrayList protocols)
        {
            SecurityProtocolType p = 0;
            foreach (var o in protocols ?? new ArrayList())
            {
                switch ((o + "").Replace(" ", "").ToUpperInvariant())
                {
                    case "TLSV1": case "TLSV1.0": p |= SecurityProtocolType.Tls; break;
                    case "TLSV1.1": p |= SecurityProtocolType.Tls11; break;
                    case "TLSV1.2": p |= SecurityProtocolType.Tls12; break;
                    case "TLSV1.3": p |= SecurityProtocolType.Tls13; break;
                }
            }
            if (p != 0) ServicePointManager.SecurityProtocol = p;

            var eksik = new List<string>();
            if (string.IsNullOrWhiteSpace(m._clientURL)) eksik.Add("URL");
            if (string.IsNullOrWhiteSpace(m._kullanici)) eksik.Add("kullanıcı");
            if (string.IsNullOrWhiteSpace(m._sifre)) eksik.Add("şifre");
            if (string.IsNullOrWhiteSpace(m._vknTckn)) eksik.Add("VKN");
            if (eksik.Count > 0) throw new SovosForiba.CheckConnParamException("E-irsaliye bağlantı bilgisi eksik: " + string.Join(", ", eksik));
        }

        static T Cagir<T>(SovosTextModel m, Func<DespatchServiceClient, T> f)
        {
            var client = new DespatchServiceClient("DespatchServicePort", m._clientURL.Trim());
            if (m._clientURL.Trim().StartsWith("https:", StringComparison.OrdinalIgnoreCase) && client.Endpoint.Binding is BasicHttpBinding b)
                b.Security.Mode = BasicHttpSecurityMode.Transport;
            // Called on the form's thread (tray menu) the blocking call must not capture its
            // SynchronizationContext: Mono's HTTP client would post its completion to that blocked
            // thread and the reply would go unread until the timeout.
            var context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var r = f(client);
                client.Close();
                return r;
            }
            catch
            {
                client.Abort();
                throw;
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        static byte[] Zip(string name, XDocument doc)
        {
            using (var ms = new MemoryStream())
            {
                using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (var s = za.CreateEntry(name).Open())
                    doc.Save(s);
                return ms.ToArray();
            }
        }

        static XElement A(string name, params object[] content) => new XElement(cac + name, content);
        static XElement B(string name, object value) => new XElement(cbc + name, value ?? "");
        static XElement Id(string scheme, string value) => new XElement(cbc + "ID", new XAttribute("schemeID", scheme), value ?? "");

        static XElement Adres(string name, SovosCustModel p) => A(name,
            B("StreetName", p._adres), B("AdditionalStreetName", p._caddesokak), B("BuildingName", p._binaadi),
            B("BuildingNumber", p._kapino), B("CitySubdivisionName", p._ilcesemtadi), B("CityName", p._sehiradi),
            B("PostalZone", p._postakodu), A("Country", B("Name", p._ulke)));

        static XElement Taraf(SovosCustModel p) => A("Party",
            B("WebsiteURI", p._websiteUri),
            A("PartyIdentification", Id((p._vergi_no ?? "").Length == 11 ? "TCKN" : "VKN", p._vergi_no)),
            A("PartyName", B("Name", p._unvan)),
            Adres("PostalAddress", p),
            A("PartyTaxScheme", A("TaxScheme", B("Name", p._vergi_daire))),
            A("Contact", B("Telephone", p._telefon), B("Telefax", p._fax), B("ElectronicMail", p._eposta)),
            A("Person", B("FirstName", p._yetkili_adi), B("FamilyName", p._yetkili_soyadi)));

        /// <summary>UBL-TR 1.2 DespatchAdvice (TEMELIRSALIYE, SEVK) with one line; the service numbers it.</summary>
        static XDocument Ubl(SovosTextModel m)
        {
            var now = DateTime.Now;
            var inv = CultureInfo.InvariantCulture;
            return new XDocument(new XElement(da + "DespatchAdvice",
                new XAttribute(XNamespace.Xmlns + "cac", cac), new XAttribute(XNamespace.Xmlns + "cbc", cbc),
                B("UBLVersionID", "2.1"), B("CustomizationID", "TR1.2.1"), B("ProfileID", "TEMELIRSALIYE"),
                B("ID", ""), B("CopyIndicator", "false"), B("UUID", m._newGuid),
                B("IssueDate", now.ToString("yyyy-MM-dd", inv)), B("IssueTime", now.ToString("HH:mm:ss", inv)),
                B("DespatchAdviceTypeCode", "SEVK"), B("Note", "Kantar fiş no: " + m._makbuzno + " / " + m._anah),
                B("LineCountNumeric", 1),
                A("DespatchSupplierParty", Taraf(m._firma)),
                A("DeliveryCustomerParty", Taraf(m._musteri)),
                A("Shipment", B("ID", "1"),
                    A("ShipmentStage",
                        A("TransportMeans", A("RoadTransport", new XElement(cbc + "LicensePlateID", new XAttribute("schemeID", "PLAKA"), m._plaka_no ?? ""))),
                        A("DriverPerson", B("FirstName", m._sofor_adi), B("FamilyName", m._sofor_soyadi), B("Title", "Şoför"), B("NationalityID", m._sofor_tckn))),
                    A("Delivery", Adres("DeliveryAddress", m._sevkiyat),
                        A("Despatch", B("ActualDespatchDate", m._baslangicDate.ToString("yyyy-MM-dd", inv)), B("ActualDespatchTime", now.ToString("HH:mm:ss", inv)))),
                    string.IsNullOrEmpty(m._dorse_no) ? null : A("TransportHandlingUnit", A("TransportEquipment", Id("DORSEPLAKA", m._dorse_no)))),
                A("DespatchLine", B("ID", "1"),
                    new XElement(cbc + "DeliveredQuantity", new XAttribute("unitCode", m._birim ?? ""), m._miktar.ToString(inv)),
                    A("OrderLineReference", B("LineID", "1")),
                    A("Item", B("Name", m._urun_adi), A("SellersItemIdentification", B("ID", m._urun_kodu))))));
        }
    }
}
