/*
 * Holds one client record for Dapper.Contrib, keyed by id, with serial, date range, credential and
 * status fields and no logic.
 */
namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System;
    using System.Diagnostics;

    [Table("quaberenClient")]
    public class quaberenClient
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
        public string serial_id { get; set; } = "";
        /// <summary>
        /// tarih and bitis_tarih both start at DateTime.Today, so a new instance has a zero-length
        /// range until bitis_tarih is set.
        /// </summary>
        public DateTime tarih { get; set; } = DateTime.Today;
        public DateTime bitis_tarih { get; set; } = DateTime.Today;
        public string ack1 { get; set; } = "";
        public string ack2 { get; set; } = "";
        public string sqlversion { get; set; } = "";
        public string username { get; set; } = "";
        public string password { get; set; } = "";
        public short durum { get; set; } = 0;
        /// <summary>
        /// An int that stays 0 unless assigned.
        /// </summary>
        public int paket_yili { get; set; } = 0;
    }
}
