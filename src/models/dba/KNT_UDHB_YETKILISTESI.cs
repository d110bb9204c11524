/*
 * Holds one record as settable properties with no behaviour; the constructor starts each at zero,
 * empty text or today's date.
 */
using System;

namespace KantarWinService.models.dba
{
    public class KNT_UDHB_YETKILISTESI
    {
        public KNT_UDHB_YETKILISTESI()
        {
            anah = 0;
            unvan = "";
            vergi_no = "";
            firma_id = 0;
            belge_no = "";
            belge_durum = "";
            belge_turu = "";
            gecerlilik_tarih = "";
            verildigi_tarih = "";
            durum = 0;
            tarih = DateTime.Today;

        }
        public int anah { get; set; }
        public string unvan { get; set; }
        public string vergi_no { get; set; }
        /// <summary>
        /// firma_id is decimal here but text in KNT_UDHB_MAKBUZBELGE and KNT_UDHB_TAHAKKUK, so
        /// matching records across them needs a conversion.
        /// </summary>
        public decimal firma_id { get; set; }
        public string belge_no { get; set; }
        public string belge_durum { get; set; }
        public string belge_turu { get; set; }
        /// <summary>
        /// Both dates are plain strings, unlike tarih, so they are neither parsed nor checked for
        /// format here.
        /// </summary>
        public string gecerlilik_tarih { get; set; }
        public string verildigi_tarih { get; set; }
        public Int16 durum { get; set; }
        public DateTime tarih { get; set; }
    }
}
