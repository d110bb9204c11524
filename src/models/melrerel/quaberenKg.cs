/*
 * Holds one timestamped weight reading for Dapper.Contrib: a decimal kg, the time of construction
 * and a guidstr, keyed by id.
 */
namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System;
    using System.Diagnostics;

    [Table("quaberenKg")]
    public class quaberenKg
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
        public DateTime tarih { get; set; } = DateTime.Now;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kg = default(decimal);
        /// <summary>
        /// Decimal, like kg1 and kg2 in quaberenArac, so values copy between them without
        /// conversion.
        /// </summary>
        public decimal kg
        {
            get
            {
                return _kg;
            }
            set
            {
                _kg = value;
            }
        }
        /// <summary>
        /// Empty by default, not null.
        /// </summary>
        public string guidstr { get; set; } = "";
    }
}
