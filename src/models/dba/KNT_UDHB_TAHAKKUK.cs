/*
 * Holds one record as settable properties with no behaviour, all started by the constructor at
 * zero, empty text or today's date.
 */
using System;

namespace KantarWinService.models.dba
{
    public class KNT_UDHB_TAHAKKUK
    {
        public KNT_UDHB_TAHAKKUK()
        {
            anah = 0;
            yil = 0;
            ay = 0;
            belge_adeti = 0;
            firma_id = "";
            odeme_baslangic_tarih = DateTime.Today;
            odeme_bitis_tarih = DateTime.Today;
            odeme_durum = "";
            odeme_no = "";
            toplam_tutar = 0;
            donem = 0;
            durum = 0;
            tarih = DateTime.Today;

        }
        public int anah { get; set; }
        /// <summary>
        /// yil, ay and donem are separate ints with no check between them, so an out-of-range month
        /// such as 13 is accepted.
        /// </summary>
        public int yil { get; set; }
        public int ay { get; set; }
        public int belge_adeti { get; set; }
        public string firma_id { get; set; }
        /// <summary>
        /// Both payment dates start at today, so a new instance holds a zero-length range until
        /// they are set.
        /// </summary>
        public DateTime odeme_baslangic_tarih { get; set; }
        public DateTime odeme_bitis_tarih { get; set; }
        public string odeme_durum { get; set; }
        public string odeme_no { get; set; }
        public decimal toplam_tutar { get; set; }
        public int donem { get; set; }
        public Int16 durum { get; set; }
        public DateTime tarih { get; set; }
    }
}
