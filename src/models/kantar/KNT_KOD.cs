/*
 * Maps the KNT_KOD table with Dapper.Contrib. anah, not REF, is the [Key], so inserts skip anah
 * while REF is written like any other column. With no constructor, the strings start null and the
 * numbers start at zero.
 */
using Dapper.Contrib.Extensions;

namespace KantarWinService.models.kantar
{
    [Table("KNT_KOD")]
    public class KNT_KOD
    {
        public decimal REF { get; set; }
        public short grup { get; set; }
        public string ack { get; set; }
        public decimal ucret { get; set; }
        [Key]
        public int anah { get; set; }
        public string kodu { get; set; }
        public string ozelkod1 { get; set; }
        public float para1 { get; set; }
        public string ozelkod2 { get; set; }
        public string ozelkod3 { get; set; }
        public decimal para2 { get; set; }
        public decimal para3 { get; set; }
        public string guidstr { get; set; }

    }
}
