/*
 * Maps the KNT_LOGO_HATA_LOG table: each row ties an integer CIKIS_ANAH to an error text and a JSN
 * string, keyed on ANAH.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_LOGO_HATA_LOG")]
    public class KNT_LOGO_HATA_LOG
    {
        [Key]
        public int ANAH { get; set; }
        public int CIKIS_ANAH { get; set; }
        public string HATA { get; set; }
        public string JSN { get; set; }
        public DateTime TARIH { get; set; }

        public KNT_LOGO_HATA_LOG()
        {
            ANAH = 0;
            CIKIS_ANAH = 0;
            HATA = "";
            JSN = "";
            // TARIH takes DateTime.Now, so it records the construction time, not midnight.
            TARIH = DateTime.Now;
        }
    }
}
