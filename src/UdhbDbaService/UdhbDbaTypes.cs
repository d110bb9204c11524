/*
 * Declares the XML data types the DBA contract sends and receives through XmlSerializer. Each
 * public field becomes an element of the same name, base-class fields first and then the derived
 * class's in declaration order, so names, order and inheritance together form the wire format.
 * Every result derives from dbaSonuc, and the measurement inputs build on dbaOlcumBilgileri.
 */
using System;
using System.Xml.Serialization;

namespace KantarWinService.UdhbDbaService
{
    // Data types of the ministry's DBA web service (XmlSerializer, document/literal, namespace
    // UdhbDba.Ns). Lists are repeated elements, as the service sends them.
    public static class UdhbDba
    {
        public const string Ns = "http://udhb.gov.tr/dba";
    }

    /// <summary>
    /// These two fields go in the body of every call in plain text.
    /// </summary>
    public class wsDbaUser { public string kullaniciAdi; public string sifre; }

    /// <summary>
    /// An element absent from a reply leaves its field at the default, so a missing sonucKodu reads
    /// as 0 and a missing sonucMesaji as null.
    /// </summary>
    public class dbaSonuc { public int sonucKodu; public string sonucMesaji; }

    // Fields shared by the insert and the update input.
    public class dbaOlcumBilgileri
    {
        /// <summary>
        /// Decimal fields are always written, as 0 when unset, while a null string field is left
        /// out of the XML.
        /// </summary>
        public decimal arac1BosAgirlik; public string arac1Plaka; public decimal arac2BosAgirlik; public string arac2Plaka;
        public decimal gidecegiLimanId; public string kantarNo; public decimal konteynerDara; public string konteynerNo;
        public decimal konteynerPayLoad; public decimal olcumSonucu; public string operatorAdSoyad; public string operatorNo;
        public string operatorTcNo; public string turu; public string yukletenUnvan; public string yukletenVergiNo;
    }

    /// <summary>
    /// Written as the 16 shared fields followed by dbaBelgeNo, tartimSaati and tartimTarihi;
    /// tartimSaati is a free string, tartimTarihi an xs:dateTime.
    /// </summary>
    public class dbaOlcumBilgileriInput : dbaOlcumBilgileri { public string dbaBelgeNo; public string tartimSaati; public DateTime tartimTarihi; }
    /// <summary>
    /// A null image array is omitted; a set one is sent as base64, which grows it by about a third.
    /// </summary>
    public class dbaOlcumBilgileriInputv2 : dbaOlcumBilgileriInput { public byte[] resimOn; public byte[] resimArka; }
    public class dbaOlcumBilgileriGuncellemeInput : dbaOlcumBilgileri { public int dbaOlcumId; }
    /// <summary>
    /// udhbOlcumSonucId is a long here, whereas dbaIptalBilgileriInput takes it as an int.
    /// </summary>
    public class dbaOlcumBilgileriSonuc : dbaSonuc { public long udhbOlcumSonucId; }

    public class dbaIptalBilgileriInput { public string kantarNo; public string operatorAdSoyad; public string operatorTcNo; public int udhbOlcumSonucId; }
    public class dbaBelgeIptalSonuc : dbaSonuc { public long udhbOlcumSonucId; }
    public class dbaBarkodluBelgeSonuc : dbaSonuc { public byte[] barkodluBelge; }

    public class dbaParam { public string kod; public string aciklama; }
    /// <summary>
    /// [XmlElement] makes each dbaParam a repeated element directly under the result, with no
    /// enclosing array element; without it XmlSerializer would expect dbaParam elements nested
    /// inside one dbaParam wrapper.
    /// </summary>
    public class dbaParametreKodSonuc : dbaSonuc { [XmlElement] public dbaParam[] dbaParam; }

    public class dbaFirmaKantarListesi
    {
        public string adres; public string adresIlce; public string adresIlli; public string firmaTuru; public string firmaUnvan; public string firmaVergiNo;
        public string kantarDurum; public string kantarNo; public string kantarSeriNo; public string kapasite; public string yetkiBelgeNo; public string yetkiBelgeTuru;
    }
    public class dbaFirmaYetkiBelgesiListesi
    {
        public string belgeDurum; public string belgeNo; public string belgeTuru; public string firmaId;
        public string gecerlilikTarihi; public string unvan; public string vergiNo; public string verildigiTarih;
    }
    public class dbaYbKantarBilgileriSonuc : dbaSonuc
    {
        [XmlElement] public dbaFirmaKantarListesi[] kantarListesi;
        [XmlElement] public dbaFirmaYetkiBelgesiListesi[] yetkiBelgesiListesi;
    }

    /// <summary>
    /// limanIdSpecified follows XmlSerializer's Specified rule: it stays false and limanId stays 0
    /// when the reply has no limanId element, and [XmlIgnore] keeps the flag itself out of the XML.
    /// </summary>
    public class limanListesi { public string kisaUnvan; public long limanId; [XmlIgnore] public bool limanIdSpecified; public string unvan; public string vergiNo; }
    public class dbaLimanBilgileriSonuc : dbaSonuc { [XmlElement] public limanListesi[] limanListesi; }

    public class dbaTahakkukSorgu
    {
        /// <summary>
        /// A missing date element leaves DateTime.MinValue rather than null, since these fields are
        /// not nullable.
        /// </summary>
        public int ay; public int dbaBelgeAdedi; public string firmaId; public DateTime odemeBaslangicTarihi; public DateTime odemeBitisTarihi;
        public string odemeDurumu; public string odemeno; public decimal toplamTutar; public int yil;
    }
    /// <summary>
    /// A single tahakkukSorgu element, not a list, so it has no [XmlElement]; it is null when the
    /// reply lacks it.
    /// </summary>
    public class dbaTahakkukSorguSonuc : dbaSonuc { public dbaTahakkukSorgu tahakkukSorgu; }

    public class dbaYbKantarBildirimOzeti { public int gecerliDbaSayi; public int iptalDbaSayi; public string kantarNo; public string operatorNo; }
    public class dbaYbKantarBildirimOzetSonuc : dbaSonuc { [XmlElement] public dbaYbKantarBildirimOzeti[] bildirimOzeti; }

    /// <summary>
    /// Every field here is a string, dates and ids included, so callers parse them themselves.
    /// </summary>
    public class dbaServisYetkiByFirmaId { public string aciklama; public string kayitTarihi; public string servisKullanici; public string sifre; public string unetNo; public string yetkiId; }
    public class dbaServisYetkiSorguSonuc : dbaSonuc { [XmlElement] public dbaServisYetkiByFirmaId[] servisYetkiList; }

    public class dbaServisYetkiIpByYetkiId { public string ipBaslangic; public string ipBitis; public string ipId; public string kayitTarihi; public string yetkiId; }
    public class dbaIpTanimlamaSonuc : dbaSonuc { [XmlElement] public dbaServisYetkiIpByYetkiId[] servisYetkiIpList; }
}
