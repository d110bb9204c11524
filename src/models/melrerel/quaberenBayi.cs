namespace KantarWinService.models.melrerel
{
    using System;

    /// <summary>
    /// Has no [Table] or [Key]. Passed to Dapper.Contrib, it would target the pluralised name
    /// quaberenBayis and take the property named id as key.
    /// </summary>
    public class quaberenBayi
    {
        public quaberenBayi()
        {
            this.id = decimal.Zero;
            this.bayiref = decimal.Zero;
            this.ack1 = "";
            this.ack2 = "";
            this.durum = 0;
            this.logo = "";
            this.username = "";
            this.password = "";
            this.tarih = "";
        }

        public decimal id { get; set; }
        public decimal bayiref { get; set; }
        public string ack1 { get; set; }
        public string ack2 { get; set; }
        public string logo { get; set; }
        /// <summary>
        /// tarih is a string here, not a DateTime, so it needs parsing before any date comparison.
        /// </summary>
        public string tarih { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public Int16 durum { get; set; }
    }
}
