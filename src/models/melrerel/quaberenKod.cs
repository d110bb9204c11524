/*
 * Holds one code entry for Dapper.Contrib, keyed by id. The entry has a short grup, the kod text
 * with its ack, a decimal kantar_ref, an int anah, a guidstr and an int durum.
 */
namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System.Diagnostics;

    [Table("quaberenKod")]
    public class quaberenKod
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
        /// A short, so grup values must lie within -32768 to 32767.
        /// </summary>
        public short grup { get; set; } = 0;
        public string kod { get; set; } = "";
        public string ack { get; set; } = "";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kantar_ref = default(decimal);
        public decimal kantar_ref
        {
            get
            {
                return _kantar_ref;
            }
            set
            {
                _kantar_ref = value;
            }
        }
        /// <summary>
        /// anah is int here, narrower than the decimal anah in quaberenArac. Converting a decimal
        /// outside int range throws an OverflowException.
        /// </summary>
        public int anah { get; set; } = 0;
        public string guidstr { get; set; } = "";
        /// <summary>
        /// An int here, whereas durum is short in quaberenArac and quaberenEmirler, so copying it
        /// across needs a cast.
        /// </summary>
        public int durum { get; set; } = 0;
    }

}
