/*
 * Holds one record as plain settable properties with no mapping attributes and no behaviour; the
 * constructor gives each property a starting value so a new instance never carries null strings or
 * an unset date.
 */
using System;

namespace KantarWinService.models.dba
{
    public class KNT_UDHB_MAKBUZBELGE
    {
        /// <summary>
        /// Without these assignments the strings would start as null and the two DateTime fields as
        /// DateTime.MinValue; here they start empty and at today's date with no time part.
        /// </summary>
        public KNT_UDHB_MAKBUZBELGE()
        {
            anah = 0;
            arac1bosagirlik = 0;
            arac1plaka = "";
            arac2bosagirlik = 0;
            arac2plaka = "";
            belge_no = "";
            dba_durum = "";
            firma_id = "";
            gidecegi_liman_id = 0;
            kantar_no = "";
            konteyner_dara = 0;
            konteyner_no = "";
            konteyner_payload = 0;
            olcum_sonuc_id = 0;
            olcum_sonucu = 0;
            opr_adi_soyadi = "";
            opr_no = "";
            opr_tc = "";
            cikis_saat = "";
            cikis_tarihi = DateTime.Today;
            turu = "";
            yukleten_unvan = "";
            yukleten_vergi_no = "";
            durum = 0;
            tarih = DateTime.Today;

        }
        public int anah { get; set; }
        public decimal arac1bosagirlik { get; set; }
        public string arac1plaka { get; set; }
        public decimal arac2bosagirlik { get; set; }
        public string arac2plaka { get; set; }
        public string belge_no { get; set; }
        public string dba_durum { get; set; }
        public string firma_id { get; set; }
        /// <summary>
        /// Identifiers use different types here: gidecegi_liman_id is decimal, olcum_sonuc_id is
        /// int and firma_id is text, so values passed between them need conversion.
        /// </summary>
        public decimal gidecegi_liman_id { get; set; }
        public string kantar_no { get; set; }
        public decimal konteyner_dara { get; set; }
        public string konteyner_no { get; set; }
        public decimal konteyner_payload { get; set; }
        public int olcum_sonuc_id { get; set; }
        public decimal olcum_sonucu { get; set; }
        public string opr_adi_soyadi { get; set; }
        public string opr_no { get; set; }
        public string opr_tc { get; set; }
        /// <summary>
        /// The exit time is kept as text beside the DateTime cikis_tarihi, so nothing here checks
        /// its format.
        /// </summary>
        public string cikis_saat { get; set; }
        public DateTime cikis_tarihi { get; set; }
        public string turu { get; set; }
        public string yukleten_unvan { get; set; }
        public string yukleten_vergi_no { get; set; }
        public Int16 durum { get; set; }
        public DateTime tarih { get; set; }
    }
}
