/*
 * Maps the KNT_UDHB_LIMANSORGU table: a port identifier with its status code, titles, tax number
 * and note, plus status and date columns, keyed on an integer anah.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.dba
{
    [Table("KNT_UDHB_LIMANSORGU")]
    public class KNT_UDHB_LIMANSORGU
    {
        [Key]
        public int anah { get; set; }
        public decimal liman_id { get; set; }
        public string kisa_unvan { get; set; }
        public short limanid_status { get; set; }
        public string unvan { get; set; }
        public string vergi_no { get; set; }
        public string ack { get; set; }
        public short durum { get; set; }
        public DateTime tarih { get; set; }

        /// <summary>
        /// Strings start empty, numbers start at zero and tarih starts at midnight of the current
        /// day, so an unfilled row never writes nulls.
        /// </summary>
        public KNT_UDHB_LIMANSORGU()
        {
            anah = 0;
            liman_id = 0;
            kisa_unvan = "";
            limanid_status = 0;
            unvan = "";
            vergi_no = "";
            ack = "";
            durum = 0;
            tarih = DateTime.Today;
        }
    }

}
