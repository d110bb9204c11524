/*
 * Describes one weighing record: identifiers, plate and vehicle text, two timestamps, descriptive
 * and coded text fields, and the kg1, kg2, net and diskg weights. It only stores values, and no
 * property is derived from another. By default strings are empty, numbers are zero and both
 * timestamps hold the moment of construction.
 */
namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Maps to the quaberenArac table through Dapper.Contrib. Every public property is a column in
    /// the generated INSERT and UPDATE statements.
    /// </summary>
    [Table("quaberenArac")]
    public class quaberenArac
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _id = default(decimal);
        /// <summary>
        /// Dapper.Contrib treats this decimal id as the key: it leaves id out of the INSERT columns
        /// and uses it to find the row on Update and Delete.
        /// </summary>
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
        /// anah is decimal here, string in quaberenBaslik and int in quaberenKod, so copying it
        /// between these models needs a conversion each way.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _anah = default(decimal);
        public decimal anah
        {
            get
            {
                return _anah;
            }
            set
            {
                _anah = value;
            }
        }
        /// <summary>
        /// plk and the other text fields start as empty strings rather than null.
        /// </summary>
        public string plk { get; set; } = "";
        public string mak { get; set; } = "";
        /// <summary>
        /// trh1 and trh2 each call DateTime.Now during construction. On a new instance they include
        /// the time of day and can differ by a few ticks rather than being equal.
        /// </summary>
        public DateTime trh1 { get; set; } = DateTime.Now;
        public DateTime trh2 { get; set; } = DateTime.Now;
        public string mus { get; set; } = "";
        public string cins { get; set; } = "";
        public string kasa { get; set; } = "";
        public string rut { get; set; } = "";
        public string gel { get; set; } = "";
        public string git { get; set; } = "";
        public string kodu { get; set; } = "";
        public string ack { get; set; } = "";
        public string ack1 { get; set; } = "";
        public string ack2 { get; set; } = "";
        public string ack3 { get; set; } = "";
        public string ack4 { get; set; } = "";
        public string kodmus { get; set; } = "";
        public string kodcins { get; set; } = "";
        public string kodkasa { get; set; } = "";
        public string kodrut { get; set; } = "";
        public string kodgel { get; set; } = "";
        public string kodgit { get; set; } = "";
        public string kodack { get; set; } = "";
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kg1 = default(decimal);
        /// <summary>
        /// kg1, kg2, net and diskg are independent. Setting the two weights does not compute net,
        /// so callers must assign it themselves.
        /// </summary>
        public decimal kg1
        {
            get
            {
                return _kg1;
            }
            set
            {
                _kg1 = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _kg2 = default(decimal);
        public decimal kg2
        {
            get
            {
                return _kg2;
            }
            set
            {
                _kg2 = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _net = default(decimal);
        public decimal net
        {
            get
            {
                return _net;
            }
            set
            {
                _net = value;
            }
        }
        public string tipi { get; set; } = "";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _diskg = default(decimal);
        public decimal diskg
        {
            get
            {
                return _diskg;
            }
            set
            {
                _diskg = value;
            }
        }
        public string dorse { get; set; } = "";
        /// <summary>
        /// Empty by default, so every record never given a guidstr shares the same empty value.
        /// </summary>
        public string guidstr { get; set; } = "";
        /// <summary>
        /// A short here, unlike the int durum in quaberenKod.
        /// </summary>
        public short durum { get; set; } = 0;
    }

}
