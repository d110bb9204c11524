/*
 * Holds a party's name, address, contact and tax fields as plain strings with no logic. Most start
 * as empty strings, but _unvan, _vergi_daire and _vergi_no have no initializer and stay null until
 * assigned, so any code reading those three must handle null where the others would give an empty
 * string.
 */
namespace KantarWinService.Entegre_eirsaliyeler.SovosModel
{
    public class SovosCustModel
    {
        public string _id { get; set; } = "";
        public string _kodu { get; set; } = "";
        public string _unvan { get; set; }
        public string _adres { get; set; } = "";
        public string _sube { get; set; } = "";
        public string _websiteUri { get; set; } = "";
        public string _eposta { get; set; } = "";
        public string _telefon { get; set; } = "";
        public string _fax { get; set; } = "";
        public string _ilkodu { get; set; } = "";
        public string _postakodu { get; set; } = "";
        public string _ulke { get; set; } = "";
        public string _sehiradi { get; set; } = "";
        public string _caddesokak { get; set; } = "";
        public string _binaadi { get; set; } = "";
        public string _kapino { get; set; } = "";
        public string _mahalle { get; set; } = "";
        public string _ilcesemtadi { get; set; } = "";
        public string _vergi_daire { get; set; }
        public string _vergi_no { get; set; }
        public string _yetkili_adi { get; set; } = "";
        public string _yetkili_soyadi { get; set; } = "";
    }
}
