/*
 * Holds a code with its description plus a status and a date, all started by the constructor at
 * zero, empty text or today's date.
 */
using System;

namespace KantarWinService.models.dba
{
    public class KNT_UDHB_YONTEM_TUR_KOD
    {
        public KNT_UDHB_YONTEM_TUR_KOD()
        {
            anah = 0;
            kodu = "";
            aciklama = "";
            durum = 0;
            tarih = DateTime.Today;

        }
        public int anah { get; set; }
        public string kodu { get; set; }
        public string aciklama { get; set; }
        public Int16 durum { get; set; }
        public DateTime tarih { get; set; }
    }
}
