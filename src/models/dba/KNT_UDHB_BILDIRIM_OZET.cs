/*
 * Plain holder for one summary row: valid and cancelled counts, scale and operator numbers, a
 * weighing date, a status code and a record date. Unlike the mapped models beside it, it carries
 * no Dapper table or key attributes.
 */
using System;

namespace KantarWinService.models.dba
{
    public class KNT_UDHB_BILDIRIM_OZET
    {
        public int anah { get; set; }
        public int gecerli_dba_sayi { get; set; }
        public int iptal_dba_sayi { get; set; }
        public string kantar_no { get; set; }
        public string operator_no { get; set; }
        public DateTime tartim_tarih { get; set; }
        public short durum { get; set; }
        public DateTime tarih { get; set; }

        public KNT_UDHB_BILDIRIM_OZET()
        {
            anah = 0;
            gecerli_dba_sayi = 0;
            iptal_dba_sayi = 0;
            kantar_no = "";
            operator_no = "";
            tartim_tarih = DateTime.Today;
            durum = 0;
            tarih = DateTime.Today;
        }
    }
}
