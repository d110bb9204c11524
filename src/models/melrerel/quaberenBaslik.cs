namespace KantarWinService.models.melrerel
{
    using Dapper.Contrib.Extensions;
    using System.Diagnostics;

    /// <summary>
    /// Uses the same field names as quaberenArac, but every field is a string, including trh1, trh2,
    /// kg1, kg2 and net. Moving a value into quaberenArac needs parsing, and the default empty
    /// string parses as neither a date nor a number.
    /// </summary>
    [Table("quaberenBaslik")]
    public class quaberenBaslik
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
        public string anah { get; set; } = "";
        public string plk { get; set; } = "";
        public string mak { get; set; } = "";
        public string trh1 { get; set; } = "";
        public string trh2 { get; set; } = "";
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
        public string kg1 { get; set; } = "";
        public string kg2 { get; set; } = "";
        public string net { get; set; } = "";
        public string diskg { get; set; } = "";
        public string dorse { get; set; } = "";
    }

}
