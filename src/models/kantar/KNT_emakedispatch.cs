/*
 * Maps the KNT_eMakeDispatch table. A row holds sender and customer tax data, customer,
 * shipment-site and production-site addresses, product and quantity, the carrying vehicle and
 * driver, the carrier firm, the operator, free notes and a file name. The class has no [Key]
 * attribute, so Dapper.Contrib falls back to the property named id as the key. Every string starts
 * empty, and both dates start at midnight of the current day.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_eMakeDispatch")]
    public class knt_emakedispatch
    {
        /// <summary>
        /// Because id is the conventional key, Dapper.Contrib inserts leave it out and expect the
        /// database to generate it, and updates match rows on it.
        /// </summary>
        public int id { get; set; } = 0;
        public DateTime tarih { get; set; } = DateTime.Today;
        public string gonderici_vergi_numarasi { get; set; } = "";
        public string eirsaliye_numarasi { get; set; } = "";
        public string eirsaliye_uuid { get; set; } = "";
        public string musteri_adi { get; set; } = "";
        public string musteri_vergi_numarasi { get; set; } = "";
        public string musteri_eposta { get; set; } = "";
        public string musteri_vergi_dairesi { get; set; } = "";
        public string musteri_adres1 { get; set; } = "";
        public string musteri_adres2 { get; set; } = "";
        public string musteri_semt { get; set; } = "";
        public string musteri_postakodu { get; set; } = "";
        public string musteri_kent { get; set; } = "";
        public string musteri_sokak { get; set; } = "";
        public string sevk_yeri_adi { get; set; } = "";
        public string sevk_yeri_adres1 { get; set; } = "";
        public string sevk_yeri_adres2 { get; set; } = "";
        public string sevk_yeri_ilce { get; set; } = "";
        public string sevk_yeri_postakodu { get; set; } = "";
        public string sevk_yeri_il { get; set; } = "";
        public DateTime sevk_tarihi { get; set; } = DateTime.Today;
        public string uretim_yeri_adi { get; set; } = "";
        public string uretim_yeri_adres1 { get; set; } = "";
        public string uretim_yeri_adres2 { get; set; } = "";
        public string uretim_yeri_ilce { get; set; } = "";
        public string uretim_yeri_il { get; set; } = "";
        public string urun_kodu { get; set; } = "";
        public string urun_adi { get; set; } = "";
        /// <summary>
        /// miktar, vekon_kayit_id and cikis_anah use explicit backing fields with no checks; each
        /// starts at 0.
        /// </summary>
        private decimal _miktar = 0;
        public decimal miktar
        {
            get
            {
                return _miktar;
            }
            set
            {
                _miktar = value;
            }
        }
        public string birim { get; set; } = "";
        /// <summary>
        /// tasimayi_yapan_arac is a short code rather than text, and it starts at 0.
        /// </summary>
        public short tasimayi_yapan_arac { get; set; } = 0;
        public string transmikser_plaka { get; set; } = "";
        public string transmikser_sofor_adi { get; set; } = "";
        public string transmikser_sofor_tckn { get; set; } = "";
        public string nakliyeci_firma_adi { get; set; } = "";
        public string nakliyeci_firma_vergi_numarasi { get; set; } = "";
        public string operator_adi { get; set; } = "";
        public string aciklama_1 { get; set; } = "";
        public string aciklama_2 { get; set; } = "";
        public string aciklama_3 { get; set; } = "";
        /// <summary>
        /// numune_qr_code and irsaliye_ek_bilgiler are plain strings with no length limit in this
        /// class.
        /// </summary>
        public string numune_qr_code { get; set; } = "";
        public string irsaliye_ek_bilgiler { get; set; } = "";
        public string dosyadi { get; set; } = "";
        /// <summary>
        /// These backing fields are declared in a different order from their properties. That has
        /// no effect on column mapping, which goes by property name.
        /// </summary>
        private decimal _cikis_anah = 0;
        private decimal _vekon_kayit_id = 0;
        public decimal vekon_kayit_id
        {
            get
            {
                return _vekon_kayit_id;
            }
            set
            {
                _vekon_kayit_id = value;
            }
        }
        public decimal cikis_anah
        {
            get
            {
                return _cikis_anah;
            }
            set
            {
                _cikis_anah = value;
            }
        }
        public string makbuzno { get; set; } = "";
    }

}
