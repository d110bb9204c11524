/*
 * Declares the WCF contract of the DBA web service and a client that forwards each call unchanged
 * to the ClientBase channel. Every operation takes a wsDbaUser holding kullaniciAdi and sifre as
 * its first parameter, then its own arguments, and returns a type from UdhbDbaTypes that derives
 * from dbaSonuc and so carries sonucKodu and sonucMesaji. The XML shape of each call follows from
 * the parameter names and the types' field names, so renaming a parameter changes what the service
 * receives.
 */
using System;
using System.ServiceModel;

namespace KantarWinService.UdhbDbaService
{
    // Contract of the ministry's DBA web service (SOAP 1.1, wrapped document/literal).
    [ServiceContract(Namespace = UdhbDba.Ns, ConfigurationName = "UdhbDbaService.UdhbDbaService")]
    // [XmlSerializerFormat] stands on each operation: Mono reads it only there.
    public interface UdhbDbaService
    {
        /// <summary>
        /// An empty Action sends an empty SOAPAction, so the service must tell operations apart by
        /// the wrapper element, which is named after the method; "return" names the child element
        /// the reply wrapper must hold.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaOlcumBilgileriSonuc dbaEkle(wsDbaUser wsDbaUser, dbaOlcumBilgileriInput input);

        /// <summary>
        /// Takes the same arguments as dbaEkle, except that the input type also carries resimOn and
        /// resimArka as base64 byte arrays.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaOlcumBilgileriSonuc dbaEklev2(wsDbaUser wsDbaUser, dbaOlcumBilgileriInputv2 input);

        /// <summary>
        /// dbaOlcumId travels as its own element after input, separate from the dbaOlcumId field of
        /// the input type.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaOlcumBilgileriSonuc dbaGuncelle(wsDbaUser wsDbaUser, dbaOlcumBilgileriGuncellemeInput input, int dbaOlcumId);

        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaBelgeIptalSonuc dbaBelgeIptal(wsDbaUser wsDbaUser, dbaIptalBilgileriInput input);

        /// <summary>
        /// The document comes back as bytes in barkodluBelge of the result.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaBarkodluBelgeSonuc edkBarkodluDbaBelgeRaporIndir(wsDbaUser wsDbaUser, string dbaBelgeNo);

        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaParametreKodSonuc yontemTurKoduGetir(wsDbaUser wsDbaUser);

        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaYbKantarBilgileriSonuc yetkiBelgesiKantarSorgula(wsDbaUser wsDbaUser);

        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaLimanBilgileriSonuc limanSorgula(wsDbaUser wsDbaUser);

        /// <summary>
        /// yil and ay are written as integer elements, e.g. 2024 and 3 for a March query.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaTahakkukSorguSonuc tahakkukSorgula(wsDbaUser wsDbaUser, int yil, int ay);

        /// <summary>
        /// XmlSerializer writes tarih as an xs:dateTime, time of day included, not as a bare date.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaYbKantarBildirimOzetSonuc bildirimOzet(wsDbaUser wsDbaUser, DateTime tarih);

        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaServisYetkiSorguSonuc dbaServisYetkiSorgula(wsDbaUser wsDbaUser);

        /// <summary>
        /// All four values go as strings; the service, not this contract, checks their format.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        [return: MessageParameter(Name = "return")]
        dbaIpTanimlamaSonuc dbaIpTanimlama(wsDbaUser wsDbaUser, string yetkiId, string ipId, string ipBaslangic, string ipBitis);
    }

    // Uses the endpoint of App.config whose contract is UdhbDbaService.UdhbDbaService.
    public class UdhbDbaServiceClient : ClientBase<UdhbDbaService>, UdhbDbaService
    {
        /// <summary>
        /// No constructor is declared, so only the parameterless one exists; with two endpoints for
        /// this contract in configuration, constructing the client throws
        /// InvalidOperationException.
        /// </summary>
        public dbaOlcumBilgileriSonuc dbaEkle(wsDbaUser u, dbaOlcumBilgileriInput i) => Channel.dbaEkle(u, i);
        public dbaOlcumBilgileriSonuc dbaEklev2(wsDbaUser u, dbaOlcumBilgileriInputv2 i) => Channel.dbaEklev2(u, i);
        public dbaOlcumBilgileriSonuc dbaGuncelle(wsDbaUser u, dbaOlcumBilgileriGuncellemeInput i, int id) => Channel.dbaGuncelle(u, i, id);
        public dbaBelgeIptalSonuc dbaBelgeIptal(wsDbaUser u, dbaIptalBilgileriInput i) => Channel.dbaBelgeIptal(u, i);
        public dbaBarkodluBelgeSonuc edkBarkodluDbaBelgeRaporIndir(wsDbaUser u, string belgeNo) => Channel.edkBarkodluDbaBelgeRaporIndir(u, belgeNo);
        public dbaParametreKodSonuc yontemTurKoduGetir(wsDbaUser u) => Channel.yontemTurKoduGetir(u);
        public dbaYbKantarBilgileriSonuc yetkiBelgesiKantarSorgula(wsDbaUser u) => Channel.yetkiBelgesiKantarSorgula(u);
        public dbaLimanBilgileriSonuc limanSorgula(wsDbaUser u) => Channel.limanSorgula(u);
        public dbaTahakkukSorguSonuc tahakkukSorgula(wsDbaUser u, int yil, int ay) => Channel.tahakkukSorgula(u, yil, ay);
        public dbaYbKantarBildirimOzetSonuc bildirimOzet(wsDbaUser u, DateTime tarih) => Channel.bildirimOzet(u, tarih);
        public dbaServisYetkiSorguSonuc dbaServisYetkiSorgula(wsDbaUser u) => Channel.dbaServisYetkiSorgula(u);
        public dbaIpTanimlamaSonuc dbaIpTanimlama(wsDbaUser u, string yetkiId, string ipId, string ipBaslangic, string ipBitis) => Channel.dbaIpTanimlama(u, yetkiId, ipId, ipBaslangic, ipBitis);
    }
}
