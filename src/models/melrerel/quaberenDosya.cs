/*
 * Holds one row of the quaberenDosya table for Dapper.Contrib, keyed by id, with a timestamp,
 * short tipi, dosya_tipi, guidstr and a string column named base64.
 */
namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System;
    using System.Diagnostics;

    [Table("quaberenDosya")]
    public class quaberenDosya
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _id = default(decimal);
        [Key]
        public decimal id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// DateTime.Now includes the time of day, unlike the Today defaults in quaberenClient.
        /// </summary>
        public DateTime tarih { get; set; } = DateTime.Now;
        public short tipi { get; set; } = 0;
        public string dosya_tipi { get; set; } = "";
        public string guidstr { get; set; } = "";
        public string base64 { get; set; } = "";
    }
}
