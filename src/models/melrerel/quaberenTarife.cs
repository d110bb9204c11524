namespace KantarWinService.models.melrerel
{
    using System;

    /// <summary>
    /// No [Table] or [Key]. With Dapper.Contrib the default table name would be quaberenTarifes,
    /// with id as key.
    /// </summary>
    public class quaberenTarife
    {
        public quaberenTarife()
        {
            this.id = decimal.Zero;
            this.tipi = 0;
            this.tarife_yili = 0;
            this.ucret = decimal.Zero;
            this.ack1 = "";
            this.ack2 = "";
            this.durum = 0;
        }

        public decimal id { get; set; }
        public Int16 tipi { get; set; }
        public int tarife_yili { get; set; }
        public decimal ucret { get; set; }
        public string ack1 { get; set; }
        public string ack2 { get; set; }
        public Int16 durum { get; set; }
    }
}
