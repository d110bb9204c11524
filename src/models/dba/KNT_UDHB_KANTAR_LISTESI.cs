/*
 * Maps the KNT_UDHB_KANTAR_LISTESI table through Dapper.Contrib. Each row is one scale entry with
 * address, firm, authorisation and tax fields, all held as text, plus short status and active
 * codes and a date.
 */
using System;

using Dapper.Contrib.Extensions;

namespace KantarWinService.models.dba
{
    [Table("KNT_UDHB_KANTAR_LISTESI")]
    public class KNT_UDHB_KANTAR_LISTESI
    {
        /// <summary>
        /// Dapper.Contrib treats anah as the generated key: inserts leave it out, and updates and
        /// deletes find the row by it.
        /// </summary>
        [Key]
        public int anah { get; set; }
        public string adres { get; set; }
        public string adres_ilce { get; set; }
        public string adres_il { get; set; }
        public string firma_turu { get; set; }
        public string firma_unvan { get; set; }
        public string kantar_durum { get; set; }
        public string kantar_no { get; set; }
        public string kantar_serino { get; set; }
        public string kapasite { get; set; }
        public string yetki_belge_no { get; set; }
        public string yetki_belge_turu { get; set; }
        public string vergi_no { get; set; }
        public short durum { get; set; }
        public DateTime tarih { get; set; }
        public short aktif { get; set; }


        /// <summary>
        /// Every string starts empty rather than null, and the date starts at midnight of the
        /// current day.
        /// </summary>
        public KNT_UDHB_KANTAR_LISTESI()
        {
            anah = 0;
            adres = "";
            adres_ilce = "";
            adres_il = "";
            firma_turu = "";
            firma_unvan = "";
            kantar_durum = "";
            kantar_no = "";
            kantar_serino = "";
            kapasite = "";
            yetki_belge_no = "";
            yetki_belge_turu = "";
            vergi_no = "";
            durum = 0;
            tarih = DateTime.Today;
            aktif = 0;
        }


    }

}
