using System;

namespace KantarWinService.Entegre_eirsaliyeler.SovosModel
{
    /// <summary>
    /// One despatch note as the callers fill it: connection settings, the weighing and the three
    /// parties (_firma sends, _musteri receives, _sevkiyat is the delivery place).
    /// </summary>
    public class SovosTextModel
    {
        public string _fileAndPath { get; set; } = "";
        public string _clientURL { get; set; } = "";
        public string _vknTckn { get; set; } = "";
        public string _kullanici { get; set; } = "";
        public string _sifre { get; set; } = "";
        public string _gbEtiketi { get; set; } = "";
        public string _pkEtiketi { get; set; } = "";
        public DateTime _baslangicDate { get; set; }
        public DateTime _bitisDate { get; set; }
        public string _faturaID { get; set; } = "";
        public string _newGuid { get; set; } = "";
        public string _urun_kodu { get; set; } = "";
        public string _urun_adi { get; set; } = "";
        public decimal _miktar { get; set; }
        public string _birim { get; set; } = "";
        public string _sofor_adi { get; set; } = "";
        public string _sofor_soyadi { get; set; } = "";
        public string _sofor_gsm { get; set; } = "";
        public string _sofor_tckn { get; set; } = "";
        public string _plaka_no { get; set; } = "";
        public string _dorse_no { get; set; } = "";
        public string _anah { get; set; } = "";
        public string _makbuzno { get; set; } = "";
        public SovosCustModel _firma { get; set; } = new SovosCustModel();
        public SovosCustModel _musteri { get; set; } = new SovosCustModel();
        public SovosCustModel _sevkiyat { get; set; } = new SovosCustModel();
    }
}
