/*
 * Holds one firm row for Dapper.Contrib, keyed by id, with a guidstr, a decimal bayiref, text
 * fields, username and password strings and an int mobil_accept, and no logic.
 */
namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System.Diagnostics;

    [Table("quaberenFirma")]
    public class quaberenFirma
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
        /// Defaults to an empty string, so an unset guidstr is inserted as empty rather than NULL.
        /// </summary>
        public string guidstr { get; set; } = "";

        /// <summary>
        /// bayiref is decimal, the same type as quaberenBayi.id, so the two compare without
        /// conversion.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _bayiref = default(decimal);
        public decimal bayiref
        {
            get
            {
                return _bayiref;
            }
            set
            {
                _bayiref = value;
            }
        }
        public string ack1 { get; set; } = "";
        public string ack2 { get; set; } = "";
        public string ack3 { get; set; } = "";
        public string username { get; set; } = "";
        public string password { get; set; } = "";
        /// <summary>
        /// An int that starts at 0. Nothing here limits it to 0 or 1.
        /// </summary>
        public int mobil_accept { get; set; } = 0;
    }

}
