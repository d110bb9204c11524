/*
 * Maps the KNT_DBA_PDF table: a stored PDF as raw bytes, together with plate, date, an anah link,
 * document numbers and two pairs of error code and error text, keyed on the integer REF.
 */
using System;
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_DBA_PDF")]
    public class KNT_DBA_PDF 
    {
        [Key]
        public int REF { get; set; }
        public string plk { get; set; }
        public DateTime tarIh { get; set; }
        public int anah { get; set; }
        /// <summary>
        /// pdf is the only member that starts null, so a row saved before bytes are assigned writes
        /// a null document column.
        /// </summary>
        public byte[] pdf { get; set; }
        public string belge_no { get; set; }
        public string uhdb_Id { get; set; }
        public string hata_kod { get; set; }
        public string hata_acIklama { get; set; }
        public string rapor_hata_kod { get; set; }
        public string rapor_hata_acIklama { get; set; }

        public KNT_DBA_PDF()
        {
            REF = 0;
            plk = "";
            tarIh = DateTime.Now;
            anah = 0;
            pdf = null;
            belge_no = "";
            uhdb_Id = "";
            hata_kod = "";
            hata_acIklama = "";
            rapor_hata_kod = "";
            rapor_hata_acIklama = "";
        }
    }
}
