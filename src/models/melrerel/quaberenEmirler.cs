/*
 * Holds one row of the quaberenEmirler table for Dapper.Contrib, keyed by id. The row has string
 * identifiers, a timestamp, short status and type codes and a method string, and the class carries
 * data only.
 */
namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// firma_guidstr and serial_id are plain strings. Nothing in this class ties them to
    /// quaberenFirma or quaberenClient rows.
    /// </summary>
    [Table("quaberenEmirler")]
    public class quaberenEmirler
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
        public string firma_guidstr { get; set; } = "";
        public string serial_id { get; set; } = "";
        /// <summary>
        /// Set from DateTime.Now when the object is constructed, so it records construction time,
        /// not save time.
        /// </summary>
        public DateTime tarih { get; set; } = DateTime.Now;
        public string guidstr { get; set; } = "";
        public short durum { get; set; } = 0;
        /// <summary>
        /// durum and tipi are short and both start at 0.
        /// </summary>
        public short tipi { get; set; } = 0;
        public string method { get; set; } = "";
        public string ack1 { get; set; } = "";
        public string ack2 { get; set; } = "";
    }
}
